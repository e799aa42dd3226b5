using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Renders <see cref="ICheckBox"/> objects using <see cref="WindowsButtonRenderer"/>.
    /// </summary>
    public sealed class WindowsCheckBoxButtonRenderer : ICheckBoxRenderer
    {
        #region Fields

        /// <summary>
        /// Zero glyph size plus this spacing is the gap the button renderer leaves; there is no
        /// separate check mark to place.
        /// </summary>
        private const int SpacingValue = 4;
        private readonly ButtonProxy buttonProxy;

        /// <summary>
        /// Allows each thread to have its own ICheckBoxRenderer instance.
        /// </summary>
        [System.ThreadStatic]
        private static ICheckBoxRenderer RendererImpl;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Private so callers go through Renderer, which keeps one instance per thread.
        /// </summary>
        private WindowsCheckBoxButtonRenderer()
        {
            // One proxy is reused for every Render call, so a renderer instance must not be shared
            // across threads; the ThreadStatic field guarantees that.
            buttonProxy = new ButtonProxy();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets the size of the check box glyph.
        /// </summary>
        public System.Drawing.Size GlyphSize => System.Drawing.Size.Empty;

        /// <summary>
        /// Gets the distance between the glyph and the text.
        /// </summary>
        public int Spacing => SpacingValue;
        #endregion Properties

        #region Methods

        /// <summary>
        /// Determines whether the given <see cref="ButtonState"/> warrants an invalidation of the rendered output.
        /// </summary>
        public bool ShouldInvalidate(ButtonState changed)
        {
            // Invalidation rules are taken from the ordinary check box renderer, so both renderers
            // repaint on the same state changes.
            return WindowsCheckBoxRenderer.ShouldInvalidate(changed);
        }

        /// <summary>
        /// Renders the give <see cref="ICheckBox"/> on a given <see cref="DrawingContext"/>.
        /// </summary>
        public void Render(DrawingContext drawingContext, ICheckBox box)
        {
            // The proxy must point at the box only for the duration of the draw.
            buttonProxy.Assign(box);
            try
            {
                WindowsButtonRenderer.Render(drawingContext, buttonProxy);
            }
            finally
            {
                // Cleared in finally so the proxy never keeps the last box alive or leaks it into
                // the next render, even if drawing throws.
                buttonProxy.Assign(null);
            }
        }

        /// <summary>
        /// Renders the check box glyph of the given <see cref="ICheckBox"/>.
        /// </summary>
        public void RenderGlyph(DrawingContext drawingContext, ICheckBox box)
        {
            // does nothing since there is no box.
        }

        /// <summary>
        /// Gets the single instance of the renderer.
        /// </summary>
        public static ICheckBoxRenderer Renderer
        {
            get
            {
                // Lazily created per thread; each thread sees a null field on first access and
                // builds its own instance.
                return RendererImpl ?? (RendererImpl = new WindowsCheckBoxButtonRenderer());
            }
        }

        #endregion Methods

        #region Private Members

        /// <summary>
        /// Presents an <see cref="ICheckBox"/> as an <see cref="IButton"/>.
        /// </summary>
        private class ButtonProxy : IButton
        {
            #region Fields

            private ICheckBox box;
            #endregion Fields

            #region Methods
            public void Assign(ICheckBox innerBox)
            {
                box = innerBox;
            }
            #endregion Methods

            #region IButton Members

            /// <summary>
            /// Null-tolerant defaults let the proxy answer while unassigned; only State
            /// dereferences box without a check.
            /// </summary>
            public System.Windows.Forms.Padding Padding => box?.Padding ?? System.Windows.Forms.Padding.Empty;

            public System.Drawing.Font Font => box?.Font;

            public System.Drawing.Color ForeColor => box?.ForeColor ?? System.Drawing.Color.Black;

            public ButtonState State
            {
                get
                {
                    // A checked or indeterminate box is drawn as a pressed button by adding both pressed
                    // flags to its real state.
                    if (box.CheckState == ThreeState.First || box.CheckState == ThreeState.Indeterminate)
                    {
                        // Visualize using MousePressed and KeyPressed states, which look like a pressed in (right) state.
                        return box.State | ButtonState.KeyPressed | ButtonState.MousePressed;
                    }
                    else
                    {
                        return box.State;
                    }
                }
            }

            /// <summary>
            /// Always null: the button face shows text only, no image.
            /// </summary>
            public System.Drawing.Image Image => null;

            public string Text
            {
                get
                {
                    return box?.Text ?? string.Empty;
                }
            }

            public System.Drawing.Size TextSize
            {
                get
                {
                    return box?.TextSize ?? System.Drawing.Size.Empty;
                }
            }
            #endregion IButton Members
        }

        #endregion Private Members
    }
}
