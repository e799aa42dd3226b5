/*
 * Draws toolbar button backgrounds in either a classic pen-drawn style or a themed visual-style
 * style, chosen on every call from Application.RenderWithVisualStyles. The public static methods
 * go through Current, which returns one of two cached instances, and each instance forwards to its
 * own part renderer. The classic renderer draws a one-pixel 3D border only for enabled buttons
 * that are hot or pressed. The styled renderer maps the button state to a TOOLBAR theme element
 * and paints it. Both renderers ask for a repaint on any state change.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public class WindowsToolbarRenderer : IToolbarRenderer
    {
        /// <summary>
        /// Both instances are built once and shared, so a change of the visual-style setting at run
        /// time takes effect on the next call without rebuilding anything.
        /// </summary>
        private static readonly IToolbarRenderer ClassicImpl = new WindowsToolbarRenderer(new ClassicRenderer());
        private static readonly IToolbarRenderer StyledImpl = new WindowsToolbarRenderer(new StyledRenderer());

        private readonly IPartRenderer partRenderer;

        /// <summary>
        /// Private, so the two static instances are the only ones that exist.
        /// </summary>
        private WindowsToolbarRenderer(IPartRenderer partRenderer)
        {
            this.partRenderer = partRenderer;
        }

        bool IToolbarRenderer.ShouldInvalidateButton(ButtonState changed)
        {
            return this.partRenderer.ShouldInvalidateButton(changed);
        }

        void IToolbarRenderer.RenderButtonBackground(DrawingContext drawingContext, IButton button)
        {
            // This CanDraw check covers both part renderers, so neither of them needs its own
            // check.
            if (drawingContext.CanDraw)
            {
                this.partRenderer.RenderButtonBackground(drawingContext, button);
            }
        }

        /// <summary>
        /// Evaluated on each access rather than stored, so it always follows the current
        /// application setting.
        /// </summary>
        private static IToolbarRenderer Current => Application.RenderWithVisualStyles ? StyledImpl : ClassicImpl;

        public static bool ShouldInvalidateButton(ButtonState changed)
        {
            return Current.ShouldInvalidateButton(changed);
        }

        public static void RenderButtonBackground(DrawingContext drawingContext, IButton button)
        {
            Current.RenderButtonBackground(drawingContext, button);
        }

        private class ClassicRenderer : IPartRenderer
        {
            bool IPartRenderer.ShouldInvalidateButton(ButtonState changed)
            {
                // Every state change is reported as needing a repaint, whatever changed.
                return true;
            }

            void IPartRenderer.RenderButtonBackground(DrawingContext drawingContext, IButton button)
            {
                ButtonState state = button.State;

                // Disabled buttons and idle enabled buttons get no border, so the background under
                // them stays as it is.
                if (!state.IsDisabled)
                {
                    if (state.IsHot || state.IsMousePressed)
                    {
                        // Hot draws a raised border (light top-left, dark bottom-right), as does
                        // pressed without hover; pressed while hot swaps the pens to look sunken,
                        // matching the styled renderer.
                        Pen topLeftPen = state.IsMousePressed && state.IsHot ? SystemPens.ButtonShadow : SystemPens.ButtonHighlight;
                        Pen bottomRightPen = state.IsMousePressed && state.IsHot ? SystemPens.ButtonHighlight : SystemPens.ButtonShadow;

                        // Right and Bottom lie one pixel past the rectangle, hence the -1 below;
                        // for a 20x10 rect at the origin the top edge runs from (0,0) to (19,0).
                        Rectangle rect = drawingContext.Rect;

                        drawingContext.DrawLine(topLeftPen, rect.Left,      rect.Top,       rect.Right - 1, rect.Top);
                        drawingContext.DrawLine(topLeftPen, rect.Left,      rect.Top,       rect.Left,      rect.Bottom - 1);

                        // These lines are drawn last, so the shared top-right and bottom-left
                        // corner pixels take the bottom-right pen.
                        drawingContext.DrawLine(bottomRightPen, rect.Right - 1, rect.Top,       rect.Right - 1, rect.Bottom - 1);
                        drawingContext.DrawLine(bottomRightPen, rect.Left,      rect.Bottom - 1, rect.Right - 1, rect.Bottom - 1);
                    }
                }
            }
        }

        private class StyledRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            bool IPartRenderer.ShouldInvalidateButton(ButtonState changed)
            {
                // As in the classic renderer, any state change causes a repaint.
                return true;
            }

            void IPartRenderer.RenderButtonBackground(DrawingContext drawingContext, IButton button)
            {
                var element = Theme.GetButtonBackground(button.State);
                var renderer = GetRenderer(element);

                drawingContext.DrawBackground(renderer, default(Rectangle?));
            }

            private static class Theme
            {
                public static VisualStyleElement GetButtonBackground(ButtonState state)
                {
                    return Button.Get(state);
                }

                private static class Button
                {
                    private const string Class = "TOOLBAR";

                    private const int Part = 1;

                    /// <summary>
                    /// Each element is created once when this class is first used and is then
                    /// reused on every paint.
                    /// </summary>
                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(Class, Part, (int)ToolBarState.Normal);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(Class, Part, (int)ToolBarState.Hot);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(Class, Part, (int)ToolBarState.Pressed);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(Class, Part, (int)ToolBarState.Disabled);

                    /// <summary>
                    /// Order matters: disabled wins over everything, and pressed needs hot as well.
                    /// Pressed without hot gives Hot, so a button held down with the pointer moved
                    /// off it looks raised, as in the classic renderer.
                    /// </summary>
                    public static VisualStyleElement Get(ButtonState state)
                    {
                        if (state.IsDisabled)
                        {
                            return Disabled;
                        }

                        if (state.IsMousePressed && state.IsHot)
                        {
                            return Pressed;
                        }

                        if (state.IsMousePressed || state.IsHot)
                        {
                            return Hot;
                        }

                        return Normal;
                    }
                }
            }
        }

        private interface IPartRenderer
        {
            bool ShouldInvalidateButton(ButtonState changed);

            void RenderButtonBackground(DrawingContext drawingContext, IButton button);
        }
    }
}
