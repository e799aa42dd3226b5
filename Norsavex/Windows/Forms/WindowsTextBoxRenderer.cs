/*
 * Paints text box backgrounds by delegating to one of three part renderers: a classic sunken 3D
 * border, the XP edit-text theme part, or the Vista background-with-border part. The static
 * ShouldInvalidate and RenderBackground choose the renderer on every call from the visual-style
 * setting and the OS version, so no choice is cached. Each themed renderer maps TextBoxState to a
 * VisualStyleElement in priority order and paints the parent background before its own part.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public sealed class WindowsTextBoxRenderer : ITextBoxRenderer
    {
        #region Fields

        /// <summary>
        /// One shared instance per style, created once in static fields; the private constructor
        /// means no other instances are made outside this class.
        /// </summary>
        private static readonly ITextBoxRenderer ClassicImpl = new WindowsTextBoxRenderer(new ClassicRenderer());
        private static readonly ITextBoxRenderer XpImpl = new WindowsTextBoxRenderer(new XpRenderer());
        private static readonly ITextBoxRenderer VistaImpl = new WindowsTextBoxRenderer(new VistaRenderer());

        #endregion

        #region Constructors

        private WindowsTextBoxRenderer(IPartRenderer partRenderer)
        {
            this.partRenderer = partRenderer;
        }

        #endregion

        #region ITextBoxRenderer Members

        bool ITextBoxRenderer.ShouldInvalidate(TextBoxState state)
        {
            // The explicit interface members forward to the part renderer.
            return this.partRenderer.ShouldInvalidate(state);
        }

        void ITextBoxRenderer.RenderBackground(DrawingContext drawingContext, ITextBox box)
        {
            // Nothing is painted when the context cannot draw.
            if (drawingContext.CanDraw)
            {
                this.partRenderer.RenderBackground(drawingContext, box);
            }
        }

        #endregion

        #region Interface

        private interface IPartRenderer
        {
            #region Methods

            bool ShouldInvalidate(TextBoxState state);

            void RenderBackground(DrawingContext drawingContext, ITextBox box);

            #endregion
        }

        #endregion

        #region Implementation

        private static ITextBoxRenderer Current
        {
            get
            {
                // With visual styles off the classic renderer is used whatever the OS. With them
                // on, Vista or later gets the Vista renderer and older systems the XP one. This is
                // evaluated on every access.
                if (Application.RenderWithVisualStyles)
                {
                    return OsHelper.IsVistaOrLater ? VistaImpl : XpImpl;
                }
                return ClassicImpl;
            }
        }

        public static bool ShouldInvalidate(TextBoxState state)
        {
            // Each static entry point resolves Current afresh.
            return Current.ShouldInvalidate(state);
        }

        public static void RenderBackground(DrawingContext drawingContext, ITextBox box)
        {
            Current.RenderBackground(drawingContext, box);
        }

        /// <summary>
        /// Set once by the constructor; every interface call goes through it.
        /// </summary>
        private readonly IPartRenderer partRenderer;

        #region ClassicRenderer Class

        private class ClassicRenderer : IPartRenderer
        {
            #region IPartRenderer Members

            bool IPartRenderer.ShouldInvalidate(TextBoxState state)
            {
                // True only when the box is neither hot nor focused, so a focused box gives false;
                // both themed renderers return true for every state.
                return (!(state.IsHot || state.IsFocused));
            }

            void IPartRenderer.RenderBackground(DrawingContext drawingContext, ITextBox box)
            {
                // The window colour fills only the part of the rectangle inside the clip. The
                // sunken border is drawn in every case, even when the fill is skipped.
                Rectangle rect = Rectangle.Intersect(drawingContext.Rect, drawingContext.Clip);
                if (drawingContext.IsIntersectWithClip(rect))
                {
                    drawingContext.FillRectangle(SystemBrushes.Window, rect);
                }

                drawingContext.DrawBorder3D(border3DStyle: Border3DStyle.Sunken);
            }
            #endregion
        }

        #endregion

        #region XpRenderer Class

        private class XpRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            #region IPartRenderer Members

            bool IPartRenderer.ShouldInvalidate(TextBoxState state)
            {
                return true;
            }

            void IPartRenderer.RenderBackground(DrawingContext drawingContext, ITextBox box)
            {
                // When the box is a Control the parent background is drawn first, so the themed
                // part appears over the parent; other boxes get only the themed part.
                var element = Theme.GetBackground(box.State);
                var renderer = GetRenderer(element);

                var control = box as Control;
                if (control != null)
                {
                    drawingContext.DrawParentBackground(renderer, control);
                }

                drawingContext.DrawBackground(renderer);
            }

            #endregion

            private static class Theme
            {
                #region Fields

                private const string Class = "EDIT";

                #endregion

                #region Methods

                public static VisualStyleElement GetBackground(TextBoxState state)
                {
                    return Background.Get(state);
                }

                #endregion

                #region Background Class

                private static class Background
                {
                    #region Fields

                    /// <summary>
                    /// XP draws the EP_EDITTEXT part, whose states include a read-only one.
                    /// </summary>
                    private const int Part = (int)EditPart.EP_EDITTEXT;

                    private static readonly VisualStyleElement Normal =
                        VisualStyleElement.CreateElement(Class, Part, (int)EditState.EPSN_NORMAL);
                    private static readonly VisualStyleElement Hot =
                        VisualStyleElement.CreateElement(Class, Part, (int)EditState.EPSH_HOT);
                    private static readonly VisualStyleElement Focused =
                        VisualStyleElement.CreateElement(Class, Part, (int)EditState.EPSF_FOCUSED);
                    private static readonly VisualStyleElement Disabled =
                        VisualStyleElement.CreateElement(Class, Part, (int)EditState.EPSD_DISABLED);
                    private static readonly VisualStyleElement ReadOnly =
                        VisualStyleElement.CreateElement(Class, Part, (int)EditState.EPSR_READONLY);

                    #endregion

                    #region Methods

                    public static VisualStyleElement Get(TextBoxState state)
                    {
                        // Checks run in priority order: disabled before read-only, read-only
                        // before focused, focused before hot. For example, a focused read-only box
                        // gets ReadOnly.
                        if (state.IsDisabled)
                        {
                            return Disabled;
                        }
                        if (state.IsReadOnly)
                        {
                            return ReadOnly;
                        }
                        if (state.IsFocused)
                        {
                            return Focused;
                        }
                        return state.IsHot ? Hot : Normal;
                    }
                    #endregion
                }
                #endregion
            }
        }
        #endregion

        #region VistaRenderer Class

        private class VistaRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            #region IPartRenderer Members

            bool IPartRenderer.ShouldInvalidate(TextBoxState state)
            {
                return true;
            }

            void IPartRenderer.RenderBackground(DrawingContext drawingContext, ITextBox box)
            {
                // Same drawing sequence as the XP renderer, but with the Vista element mapping.
                var element = Theme.GetBackground(box.State);
                var renderer = GetRenderer(element);

                var control = box as Control;
                if (control != null)
                {
                    drawingContext.DrawParentBackground(renderer, control);
                }

                drawingContext.DrawBackground(renderer);
            }
            #endregion

            private static class Theme
            {
                #region Fields

                private const string Class = "EDIT";

                #endregion

                #region Methods

                public static VisualStyleElement GetBackground(TextBoxState state)
                {
                    return Background.Get(state);
                }

                #endregion

                #region Background Class

                private static class Background
                {
                    #region Fields

                    /// <summary>
                    /// Vista draws EP_BACKGROUNDWITHBORDER, whose states include no read-only
                    /// entry.
                    /// </summary>
                    private const int Part = (int)EditPart.EP_BACKGROUNDWITHBORDER;

                    private static readonly VisualStyleElement Normal =
                        VisualStyleElement.CreateElement(Class, Part, (int)BackgroundWithBorderState.EBWBS_NORMAL);
                    private static readonly VisualStyleElement Hot =
                        VisualStyleElement.CreateElement(Class, Part, (int)BackgroundWithBorderState.EBWBS_HOT);
                    private static readonly VisualStyleElement Focused =
                        VisualStyleElement.CreateElement(Class, Part, (int)BackgroundWithBorderState.EBWBS_FOCUSED);
                    private static readonly VisualStyleElement Disabled =
                        VisualStyleElement.CreateElement(Class, Part, (int)BackgroundWithBorderState.EBWBS_DISABLED);

                    #endregion

                    #region Methods

                    public static VisualStyleElement Get(TextBoxState state)
                    {
                        // Same order as the XP mapping without the read-only step, so a focused
                        // read-only box gets Focused and a disabled box gets Disabled.
                        if (state.IsDisabled)
                        {
                            return Disabled;
                        }
                        if (state.IsFocused)
                        {
                            return Focused;
                        }
                        return state.IsHot ? Hot : Normal;
                    }

                    #endregion
                }

                #endregion
            }
        }
        #endregion

        #endregion
    }
}
