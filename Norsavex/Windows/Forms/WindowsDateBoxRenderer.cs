/*
 * Draws a date box that looks like a drop-down combo box, in one of three looks: classic 3D
 * borders, XP theme parts from the EDIT and COMBOBOX classes, or Vista parts from the DATEPICKER
 * class. Each look is an IPartRenderer wrapped by one of three shared WindowsDateBoxRenderer
 * instances, and the static members forward to whichever instance Current picks at the moment of
 * the call. Render paints the background over the whole context first. It then derives the button
 * rectangle from the context's Rect, opens a child context on that rectangle, and paints the
 * button only if that child context can draw. The button is therefore always painted over the
 * background.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Contains date box renderer that mimics <see cref="ComboBox"/> look.
    /// </summary>
    internal class WindowsDateBoxRenderer: IDateBoxRenderer {
        /// <summary>
        /// Per-look strategy: RenderBackground paints the whole box, RenderButton paints into a
        /// context already narrowed to the button, CalculateButtonBounds maps box bounds to button
        /// bounds, and ShouldInvalidate decides whether a state change needs a repaint.
        /// </summary>
        private interface IPartRenderer {
            bool ShouldInvalidate(DateBoxState changed);
            void RenderBackground(Drawing.DrawingContext drawingContext, IDateBox box);
            void RenderButton(Drawing.DrawingContext drawingContext, IDateBox box);
            Rectangle CalculateButtonBounds(Rectangle rect);
        }

        private class ClassicPartRenderer: IPartRenderer {
            /// <summary>
            /// Returns true only when the changed state includes the pressed or opened flag; any
            /// other change, such as hover or focus alone, requests no repaint in the classic look.
            /// </summary>
            bool IPartRenderer.ShouldInvalidate(DateBoxState changed) {
                return changed.IsPressed || changed.IsOpened;
            }

            /// <summary>
            /// The background ignores box state: it fills with the window brush and then draws a
            /// sunken 3D border on all four sides.
            /// </summary>
            public void RenderBackground(Drawing.DrawingContext drawingContext, IDateBox box) {
                drawingContext.FillRectangle(SystemBrushes.Window, null);
                drawingContext.DrawBorder3D(null, Border3DStyle.Sunken, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
            }

            public void RenderButton(Drawing.DrawingContext drawingContext, IDateBox box) {
                var state = box.State;

                // A disabled box gets its arrow in ControlBase.DisabledColor; otherwise the arrow
                // uses the window text colour.
                var foreColor = state.IsDisabled ? ControlBase.DisabledColor : SystemColors.WindowText;
                var rect = drawingContext.Rect;

                // The face is drawn first and the arrow glyph second, so the glyph stays visible
                // on top of the face; the button look follows the state's ToWinFormsButtonState
                // conversion.
                drawingContext.DrawButton(state.ToWinFormsButtonState());
                // Moves the local copy of the rectangle up one pixel, so the centred Marlett arrow
                // sits one pixel above the button's vertical middle.
                rect.Y -= 1;
                drawingContext.RenderText(Marlett.DownArrow, Marlett.Font, System.Drawing.ContentAlignment.MiddleCenter, foreColor, null, rect, true,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
            }

            Rectangle IPartRenderer.CalculateButtonBounds(Rectangle rect) {
                return calculateButtonBoundsImpl(rect);
            }

            /// <summary>
            /// Builds a square at the right edge as tall as the box, then shrinks it by 2 on each
            /// side; for example, box (0,0,100,20) gives X 80 and width 20, and after Inflate the
            /// result is (82,2,16,16).
            /// </summary>
            private static Rectangle calculateButtonBoundsImpl(Rectangle rect) {
                rect.X = rect.Right - rect.Height;
                rect.Width = rect.Height;

                rect.Inflate(-2, -2);

                return rect;
            }
        }

        /// <summary>
        /// Base for the themed looks: it gets GetRenderer from WindowsVisualStyleRenderer and
        /// forwards every explicit interface member to an abstract Impl method, so subclasses
        /// supply only bounds and painting.
        /// </summary>
        private abstract class StyledPartRenderer: WindowsVisualStyleRenderer, IPartRenderer {
            protected abstract Rectangle CalculateButtonBoundsImpl(Rectangle rect);
            protected abstract void RenderBackgroundImpl(Drawing.DrawingContext drawingContext, IDateBox box);

            protected abstract void RenderButtonImpl(Drawing.DrawingContext drawingContext, IDateBox box);

            /// <summary>
            /// Always repaints, because the themed parts choose different elements for hot,
            /// focused, pressed, opened and disabled states.
            /// </summary>
            bool IPartRenderer.ShouldInvalidate(DateBoxState changed) {
                return true;
            }

            void IPartRenderer.RenderBackground(Drawing.DrawingContext drawingContext, IDateBox box) {
                RenderBackgroundImpl(drawingContext, box);
            }

            void IPartRenderer.RenderButton(Drawing.DrawingContext drawingContext, IDateBox box) {
                RenderButtonImpl(drawingContext, box);
            }

            Rectangle IPartRenderer.CalculateButtonBounds(Rectangle rect) {
                return CalculateButtonBoundsImpl(rect);
            }
        }

        private class XpPartRenderer: StyledPartRenderer {
            private static class Theme {
                private static class Background {
                    private const string Class = "EDIT";
                    private const int Part = 1;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(Class, Part, 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(Class, Part, 2);
                    private static readonly VisualStyleElement Focused = VisualStyleElement.CreateElement(Class, Part, 5);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(Class, Part, 6);

                    /// <summary>
                    /// The checks run in priority order: disabled beats focused, and focused beats
                    /// hot. A focused box under the mouse therefore draws the Focused element, and
                    /// hovering only the button still counts as hot.
                    /// </summary>
                    public static VisualStyleElement Get(DateBoxState state) {
                        if(state.IsDisabled)
                            return Disabled;
                        if(state.IsFocused)
                            return Focused;
                        if(state.IsHot || state.IsButtonHot)
                            return Hot;
                        return Normal;
                    }
                }

                private static class Button {
                    private const string Class = "COMBOBOX";
                    private const int Part = 1;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(Class, Part, 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(Class, Part, 2);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(Class, Part, 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(Class, Part, 4);

                    /// <summary>
                    /// Disabled beats pressed, and pressed beats hot; an open drop-down keeps the
                    /// button drawn as pressed even after the mouse button is released.
                    /// </summary>
                    public static VisualStyleElement Get(DateBoxState state) {
                        if(state.IsDisabled)
                            return Disabled;
                        if(state.IsPressed || state.IsOpened)
                            return Pressed;
                        if(state.IsButtonHot)
                            return Hot;
                        return Normal;
                    }
                }

                public static VisualStyleElement GetBackground(DateBoxState state) {
                    return Background.Get(state);
                }

                public static VisualStyleElement GetButton(DateBoxState state) {
                    return Button.Get(state);
                }
            }

            /// <summary>
            /// Returns a square as tall as the box at its right edge, with no inset; box
            /// (0,0,100,20) gives (80,0,20,20).
            /// </summary>
            protected override Rectangle CalculateButtonBoundsImpl(Rectangle rect) {
                var height = rect.Height;
                rect.X = rect.Right - height;
                rect.Width = height;

                return rect;
            }

            protected override void RenderBackgroundImpl(Drawing.DrawingContext drawingContext, IDateBox box) {
                var element = Theme.GetBackground(box.State);
                var renderer = GetRenderer(element);
                // The parent background is drawn only for boxes that are Controls, because
                // DrawParentBackground needs the control; other IDateBox implementations get only
                // the themed edit element.
                if(box is Control)
                    drawingContext.DrawParentBackground(renderer, (Control) box);
                drawingContext.DrawBackground(renderer, null);
            }

            protected override void RenderButtonImpl(Drawing.DrawingContext drawingContext, IDateBox box) {
                var element = Theme.GetButton(box.State);
                var renderer = GetRenderer(element);
                var rect = drawingContext.Rect;
                // Shrinks the button by one pixel on each side inside its own context; a 20x20
                // button context at X 80 becomes (81,1,18,18).
                rect.Inflate(-1, -1);
                drawingContext.DrawBackground(renderer, rect);
            }
        }

        private class VistaPartRenderer: StyledPartRenderer {
            private static class Theme {
                private const string Class = "DATEPICKER";

                private static class Background {
                    private const int Part = 2;

                    private const int NormalState = 1;
                    private const int HotState = 2;
                    private const int FocusedState = 3;
                    private const int DisabledState = 4;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(Class, Part, NormalState);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(Class, Part, HotState);
                    private static readonly VisualStyleElement Focused = VisualStyleElement.CreateElement(Class, Part, FocusedState);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(Class, Part, DisabledState);

                    /// <summary>
                    /// Uses the same priority as the XP edit element: disabled, then focused, then
                    /// hot, with button hover counting as hot.
                    /// </summary>
                    public static VisualStyleElement Get(DateBoxState state) {
                        if(state.IsDisabled)
                            return Disabled;
                        if(state.IsFocused)
                            return Focused;
                        if(state.IsHot || state.IsButtonHot)
                            return Hot;
                        return Normal;
                    }
                }

                private static class Button {
                    private const int Part = 3;

                    private const int NormalState = 1;
                    private const int HotState = 2;
                    private const int PressedState = 3;
                    private const int DisabledState = 4;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(Class, Part, NormalState);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(Class, Part, HotState);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(Class, Part, PressedState);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(Class, Part, DisabledState);

                    public static VisualStyleElement Get(DateBoxState state) {
                        if(state.IsDisabled)
                            return Disabled;
                        if(state.IsPressed || state.IsOpened)
                            return Pressed;
                        // The inverted test gives the same result as the XP button: Hot only when
                        // the button itself is hovered.
                        if(!state.IsButtonHot)
                            return Normal;
                        return Hot;
                    }
                }

                public static VisualStyleElement GetBackground(DateBoxState state) {
                    return Background.Get(state);
                }

                public static VisualStyleElement GetButton(DateBoxState state) {
                    return Button.Get(state);
                }
            }

            /// <summary>
            /// The button is 32 pixels wide whatever the box height; box (0,0,100,20) gives
            /// (68,0,32,20), and a box narrower than 32 gets a button starting left of the box's
            /// own X.
            /// </summary>
            protected override Rectangle CalculateButtonBoundsImpl(Rectangle rect) {
                rect.X = rect.Right - 32;
                rect.Width = 32;

                return rect;
            }

            protected override void RenderBackgroundImpl(Drawing.DrawingContext drawingContext, IDateBox box) {
                var element = Theme.GetBackground(box.State);
                var renderer = GetRenderer(element);
                if(box is Control)
                    drawingContext.DrawParentBackground(renderer, (Control) box);
                drawingContext.DrawBackground(renderer, null);
            }

            protected override void RenderButtonImpl(Drawing.DrawingContext drawingContext, IDateBox box) {
                var element = Theme.GetButton(box.State);
                var renderer = GetRenderer(element);
                // Fills the whole button context with no inset, unlike the XP button.
                drawingContext.DrawBackground(renderer, null);
            }
        }

        /// <summary>
        /// Three instances are built once; callers reach them through Vista, Xp, Classic or
        /// Current, and no other instance can be made.
        /// </summary>
        private static readonly IDateBoxRenderer VistaImpl = new WindowsDateBoxRenderer(new VistaPartRenderer());
        private static readonly IDateBoxRenderer XpImpl = new WindowsDateBoxRenderer(new XpPartRenderer());
        private static readonly IDateBoxRenderer ClassicImpl = new WindowsDateBoxRenderer(new ClassicPartRenderer());

        /// <summary>
        /// The part strategy is fixed at construction; every interface member delegates to it.
        /// </summary>
        private readonly IPartRenderer renderer;

        private WindowsDateBoxRenderer(IPartRenderer renderer) {
            this.renderer = renderer;
        }

        bool IDateBoxRenderer.ShouldInvalidate(DateBoxState changed) {
            return renderer.ShouldInvalidate(changed);
        }

        void IDateBoxRenderer.RenderBackground(Drawing.DrawingContext drawingContext, IDateBox box) {
            renderer.RenderBackground(drawingContext, box);
        }

        void IDateBoxRenderer.RenderButton(Drawing.DrawingContext drawingContext, IDateBox box) {
            renderer.RenderButton(drawingContext, box);
        }

        /// <summary>
        /// The background is painted before the button, so the button is painted over it.
        /// </summary>
        void IDateBoxRenderer.Render(Drawing.DrawingContext drawingContext, IDateBox box) {
            renderer.RenderBackground(drawingContext, box);

            // The button rectangle comes from the current context's Rect, so the part renderer's
            // own Rect is the button rectangle. The XP inset and the classic arrow centring both
            // rely on this.
            var buttonBounds = renderer.CalculateButtonBounds(drawingContext.Rect);
            var buttonDrawingContext = drawingContext.Create(buttonBounds, null);
            // When the child context reports that it cannot draw, the button is skipped and only
            // the background is painted.
            if(buttonDrawingContext.CanDraw)
                renderer.RenderButton(buttonDrawingContext, box);
        }

        Rectangle IDateBoxRenderer.CalculateButtonBounds(Rectangle rect) {
            return renderer.CalculateButtonBounds(rect);
        }

        /// <summary>
        /// Returns the Vista styled date box.
        /// </summary>
        public static IDateBoxRenderer Vista {
            get { return VistaImpl; }
        }

        /// <summary>
        /// Returns the XP styled date box.
        /// </summary>
        public static IDateBoxRenderer Xp {
            get { return XpImpl; }
        }

        /// <summary>
        /// Returns the classic styled date box.
        /// </summary>
        public static IDateBoxRenderer Classic {
            get { return ClassicImpl; }
        }

        /// <summary>
        /// Returns the renderer for the current system.
        /// </summary>
        public static IDateBoxRenderer Current {
            get {
                // Re-evaluated on every access: with visual styles on, Vista or later gets the
                // Vista look and older systems the XP look; without visual styles the classic look
                // is used.
                if(Application.RenderWithVisualStyles)
                    return OsHelper.IsVistaOrLater ? Vista : Xp;
                return Classic;
            }
        }

        /// <summary>
        /// Indicates whether the control should be redrawn in according to partial state.
        /// </summary>
        /// <param name="changed">The partial state.</param>
        /// <returns>Returns <b>true</b> if the control should be redrawn; otherwise returns <b>false</b>.</returns>
        public static bool ShouldInvalidate(DateBoxState changed) {
            // Each static helper resolves Current at call time, so a change of visual styles
            // affects the next call without recreating anything.
            return Current.ShouldInvalidate(changed);
        }

        /// <summary>
        /// Renders the background of the date box.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="box">The date box for rendering.</param>
        public static void RenderBackground(Drawing.DrawingContext drawingContext, IDateBox box) {
            Current.RenderBackground(drawingContext, box);
        }

        /// <summary>
        /// Renders the button of the date box.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="box">The date box for rendering.</param>
        public static void RenderButton(Drawing.DrawingContext drawingContext, IDateBox box) {
            Current.RenderButton(drawingContext, box);
        }

        /// <summary>
        /// Renders the date box.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="box">The date box for rendering.</param>
        public static void Render(Drawing.DrawingContext drawingContext, IDateBox box) {
            Current.Render(drawingContext, box);
        }

        /// <summary>
        /// Calculates the button bounds in according to specified rectangle.
        /// </summary>
        /// <param name="rect">The date box bounds.</param>
        public static Rectangle CalculateButtonBounds(Rectangle rect) {
            return Current.CalculateButtonBounds(rect);
        }
    }
}
