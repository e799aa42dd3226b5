/*
 * Draws a tab control: the strip background, the page background, and each page header, whose
 * drawing also splits into background and foreground; PagePadding gives the page inset.
 */
using Norsavex.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface ITabControlRenderer {
        /// <summary>
        /// Gets the padding of tabpage.
        /// </summary>
        Padding PagePadding { get; }

        /// <summary>
        /// Takes the header as well as the changed state, so the answer can differ per header.
        /// </summary>
        bool ShouldInvalidate(ITabPageHeader header, TabPageHeaderState changed);

        void RenderTabBackground(DrawingContext drawingContext, Control control);

        void RenderTabPageBackground(DrawingContext drawingContext);

        /// <summary>
        /// Measures a header's wanted width with the drawing context and returns it as an int.
        /// </summary>
        int CalculateDesiredTabPageHeaderWidth(DrawingContext drawingContext, ITabPageHeader header);

        void RenderTabPageHeader(DrawingContext drawingContext, ITabPageHeader header);

        void RenderTabPageHeaderBackground(DrawingContext drawingContext, ITabPageHeader header);

        void RenderTabPageHeaderForeground(DrawingContext drawingContext, ITabPageHeader header);
    }
}
