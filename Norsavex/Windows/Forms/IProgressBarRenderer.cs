using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public interface IProgressBarRenderer {
        /// <summary>
        /// Gets a value indicating whether the renderer supports animating.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the renderer supports animating; otherwise, <c>false</c>.
        /// </value>
        bool SupportAnimating { get; }

        /// <summary>
        /// Gets height of the desired progress bar.
        /// </summary>
        int DesiredHeight { get; }

        /// <summary>
        /// Draws bar; animation is used only when SupportAnimating is true.
        /// </summary>
        void Render(DrawingContext drawingContext, IProgressBar bar);
    }
}
