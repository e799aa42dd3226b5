/*
 * Paints a combo box in one of three looks: a Vista-era theme, an XP theme, or the classic 3D
 * style. The static members forward every call to Current, which picks one of three shared
 * instances on each access, based on whether visual styles are on and on the OS version. Each
 * instance wraps a private part renderer that draws the background, the drop-down button and the
 * text. Render paints the background first, then the button in the bounds from
 * CalculateButtonBounds, and then, for DropDownList only, the text in the bounds from
 * CalculateTextBounds. Each step is skipped when its DrawingContext reports that it cannot draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    public sealed class WindowsComboBoxRenderer : IComboBoxRenderer {
        /// <summary>
        /// The three instances are created once and shared. Each one keeps its own cached button
        /// width, so this cache is per look, not per control.
        /// </summary>
        private static readonly IComboBoxRenderer VistaImpl =
            new WindowsComboBoxRenderer(new VistaPartRenderer());

        private static readonly IComboBoxRenderer XpImpl =
            new WindowsComboBoxRenderer(new XpPartRenderer());

        private static readonly IComboBoxRenderer ClassicImpl =
            new WindowsComboBoxRenderer(new ClassicPartRenderer());

        private readonly IPartRenderer renderer;
        /// <summary>
        /// Stays null until ButtonWidthCore is first read. After that it holds the cached width.
        /// </summary>
        private int? buttonWidth;

        private WindowsComboBoxRenderer(IPartRenderer renderer) {
            this.renderer = renderer;
        }

        /// <summary>
        /// Reads SystemInformation.VerticalScrollBarWidth on first use and stores it through the
        /// assignment expression. Every later read returns that stored value for the life of the
        /// instance.
        /// </summary>
        private int ButtonWidthCore => buttonWidth ?? (int) (buttonWidth = SystemInformation.VerticalScrollBarWidth);

        int IComboBoxRenderer.ButtonWidth => ButtonWidthCore;

        bool IComboBoxRenderer.ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style) {
            return renderer.ShouldInvalidate(changed, style);
        }

        Rectangle IComboBoxRenderer.CalculateButtonBounds(Rectangle rect) {
            // Passes the cached width in, so the part renderer only has to place the button and
            // never reads system metrics itself.
            return renderer.CalculateButtonBounds(rect: rect, width: ButtonWidthCore);
        }

        /// <summary>
        /// Only the background is drawn here. The button and text are left to the other methods.
        /// </summary>
        void IComboBoxRenderer.RenderBackground(DrawingContext drawingContext, IComboBox comboBox) {
            if (drawingContext.CanDraw) {
                renderer.RenderBackground(drawingContext, comboBox);
            }
        }

        /// <summary>
        /// Draws the text only for the DropDownList style. For any other style this method paints
        /// nothing.
        /// </summary>
        void IComboBoxRenderer.RenderForeground(DrawingContext drawingContext, IComboBox comboBox) {
            if (comboBox.Style == ComboBoxStyle.DropDownList) {
                Rectangle rect = drawingContext.Rect;
                // CalculateTextBounds is the static method, so the width it removes comes from
                // Current.ButtonWidth, not from this instance's cache.
                DrawingContext textContext = drawingContext.Create(CalculateTextBounds(rect));
                if (textContext.CanDraw) {
                    renderer.RenderText(textContext, comboBox);
                }
            }
        }

        /// <summary>
        /// The order matters: the background goes down first, and the button and text are painted
        /// over it. Reversing the steps would cover them.
        /// </summary>
        void IComboBoxRenderer.Render(DrawingContext drawingContext, IComboBox comboBox) {
            if (drawingContext.CanDraw) {
                renderer.RenderBackground(drawingContext, comboBox);
            }
            Rectangle rect = drawingContext.Rect;
            // Inside an instance method the simple name resolves to the public static
            // CalculateButtonBounds. The bounds therefore come from Current, not from this
            // instance's part renderer.
            DrawingContext buttonContext = drawingContext.Create(CalculateButtonBounds(rect));
            if (buttonContext.CanDraw) {
                renderer.RenderButton(buttonContext, comboBox);
            }
            if (comboBox.Style == ComboBoxStyle.DropDownList) {
                DrawingContext textContext = drawingContext.Create(CalculateTextBounds(rect));
                if (textContext.CanDraw) {
                    renderer.RenderText(textContext, comboBox);
                }
            }
        }

        public static IComboBoxRenderer Vista => VistaImpl;

        public static IComboBoxRenderer Xp => XpImpl;

        public static IComboBoxRenderer Classic => ClassicImpl;

        /// <summary>
        /// Evaluated on every access, so toggling visual styles at run time switches looks. Styles
        /// on picks Vista or Xp by OsHelper.IsVistaOrLater; styles off picks Classic.
        /// </summary>
        public static IComboBoxRenderer Current => Application.RenderWithVisualStyles
            ? (OsHelper.IsVistaOrLater ? Vista : Xp)
            : Classic;

        /// <summary>
        /// Also goes through Current, so the width follows whichever look is active at the moment
        /// of the call.
        /// </summary>
        public static int ButtonWidth => Current.ButtonWidth;

        public static bool ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style) {
            return Current.ShouldInvalidate(changed, style);
        }

        public static void RenderBackground(DrawingContext drawingContext, IComboBox comboBox) {
            Current.RenderBackground(drawingContext, comboBox);
        }

        public static void RenderForeground(DrawingContext drawingContext, IComboBox comboBox) {
            Current.RenderForeground(drawingContext, comboBox);
        }

        public static void Render(DrawingContext drawingContext, IComboBox comboBox) {
            Current.Render(drawingContext, comboBox);
        }

        public static Rectangle CalculateButtonBounds(Rectangle rect) {
            return Current.CalculateButtonBounds(rect);
        }

        /// <summary>
        /// Removes the border first and then takes the button width off the right side, leaving X
        /// unchanged so the text stays left-aligned. For example, if Exclude trimmed 2 pixels per
        /// side, a 120-pixel rectangle would become 116 and then, with a 17-pixel button, 99.
        /// </summary>
        public static Rectangle CalculateTextBounds(Rectangle rect) {
            BorderHelper.Exclude(ref rect);
            rect.Width -= ButtonWidth;
            return rect;
        }

        /// <summary>
        /// Shared by all three looks. fillBackGround decides whether a focused box gets the
        /// Highlight fill, which in turn decides the text colour.
        /// </summary>
        private static void RenderComboBoxText(DrawingContext drawingContext, IComboBox comboBox, bool fillBackGround) {
            ComboBoxState state = comboBox.State;
            // Focus cues appear only while the list is closed. An open list drops them even though
            // the box still has focus.
            if (state.IsFocused && !state.IsOpened) {
                if (fillBackGround) {
                    drawingContext.FillRectangle(SystemBrushes.Highlight);
                }
                drawingContext.RenderFocusRect();
            }
            string text = comboBox.Text;
            if (!string.IsNullOrEmpty(text)) {
                // Falls back to the system message box font when the control has no font.
                var font = comboBox.Font ?? SystemFonts.MessageBoxFont;
                // Disabled takes precedence over everything. HighlightText is used only under the
                // same condition that painted the Highlight fill, so text keeps its contrast;
                // otherwise the control's ForeColor applies.
                var foreColor = state.IsDisabled
                    ? ControlBase.DisabledColor
                    : state.IsFocused && !state.IsOpened && fillBackGround
                        ? SystemColors.HighlightText
                        : comboBox.ForeColor;
                var rect = drawingContext.Rect;
                // Insets 2 pixels on the left and right only, so a 99-pixel area leaves 95 for
                // text.
                rect.Inflate(-2, 0);
                // Draws a single line ending in an ellipsis when cut off. It keeps the graphics
                // clipping and translation already set on the context, so the text lands inside
                // the area the caller prepared.
                drawingContext.RenderText(
                    text, font, System.Drawing.ContentAlignment.MiddleLeft, foreColor,
                    rect: rect,
                    formatFlags: TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl |
                                 TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform |
                                 TextFormatFlags.NoPadding);
            }
        }

        private class VistaPartRenderer : WindowsVisualStyleRenderer, IPartRenderer {
            /// <summary>
            /// Always true, so every state change repaints under this theme.
            /// </summary>
            bool IPartRenderer.ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style) {
                return true;
            }

            /// <summary>
            /// When the box is a Control, the parent's background is drawn first, so anything the
            /// theme part leaves unpainted shows the parent rather than stale pixels.
            /// </summary>
            void IPartRenderer.RenderBackground(DrawingContext drawingContext, IComboBox comboBox) {
                var element = Theme.GetBackground(comboBox);
                var renderer = GetRenderer(element);
                var customControl = comboBox as Control;
                if (customControl != null) {
                    drawingContext.DrawParentBackground(renderer, customControl);
                }
                drawingContext.DrawBackground(renderer);
            }

            /// <summary>
            /// Places the button flush against the right edge at the full height of rect. For
            /// example, X 0 and width 120 with a width of 17 gives X 103 and width 17.
            /// </summary>
            Rectangle IPartRenderer.CalculateButtonBounds(Rectangle rect, int width) {
                rect.X = rect.Right - width;
                rect.Width = width;
                return rect;
            }

            void IPartRenderer.RenderButton(DrawingContext drawingContext, IComboBox comboBox) {
                var element = Theme.GetButton(comboBox);
                var renderer = GetRenderer(element);
                drawingContext.DrawBackground(renderer);
            }

            void IPartRenderer.RenderText(DrawingContext drawingContext, IComboBox comboBox) {
                // Passes false, so a focused box gets a focus rectangle but no Highlight fill, and
                // its text keeps the normal colour.
                RenderComboBoxText(drawingContext, comboBox, false);
            }

            private static class Theme {
                private const string Class = "COMBOBOX";

                public static VisualStyleElement GetBackground(IComboBox box) {
                    var state = box.State;
                    // DropDownList uses the filled background part and DropDown uses the border
                    // part. Any other style, such as Simple, throws, so Render and
                    // RenderBackground fail for it under this look.
                    switch (box.Style) {
                        case ComboBoxStyle.DropDownList:
                            return Background.Get(state);
                        case ComboBoxStyle.DropDown:
                            return Border.Get(state);
                        default:
                            throw new global::System.ArgumentOutOfRangeException();
                    }
                }

                public static VisualStyleElement GetButton(IComboBox box) {
                    return Button.Get(box);
                }

                private static class Background {
                    private const int Part = 5;

                    /// <summary>
                    /// Checks run in priority order: disabled, then pressed or opened, then hot,
                    /// then normal. A box that is open and hovered shows as pressed.
                    /// </summary>
                    public static VisualStyleElement Get(ComboBoxState state) {
                        if (state.IsDisabled) {
                            return Disabled;
                        }
                        if (state.IsPressed || state.IsOpened) {
                            return Pressed;
                        }
                        if (state.IsHot) {
                            return Hot;
                        }
                        return Normal;
                    }

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(className: Class, part: Part, state: 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(className: Class, part: Part, state: 2);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(className: Class, part: Part, state: 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(className: Class, part: Part, state: 4);
                }

                private static class Border {
                    private const int Part = 4;

                    /// <summary>
                    /// Same order as Background, except that focus or an open list selects the
                    /// focused element in place of pressed.
                    /// </summary>
                    public static VisualStyleElement Get(ComboBoxState state) {
                        if (state.IsDisabled) {
                            return Disabled;
                        }
                        if (state.IsFocused || state.IsOpened) {
                            return Focused;
                        }
                        if (state.IsHot) {
                            return Hot;
                        }
                        return Normal;
                    }

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(className: Class, part: Part, state: 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(className: Class, part: Part, state: 2);
                    private static readonly VisualStyleElement Focused = VisualStyleElement.CreateElement(className: Class, part: Part, state: 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(className: Class, part: Part, state: 4);
                }

                private static class Button {
                    private const int Part = 6;

                    /// <summary>
                    /// For DropDownList the button stays in its normal state unless disabled,
                    /// because the whole-box background already shows hover and press. Only
                    /// DropDown reacts, using IsButtonHot, so hover counts only over the button
                    /// itself.
                    /// </summary>
                    public static VisualStyleElement Get(IComboBox box) {
                        var state = box.State;
                        if (state.IsDisabled) {
                            return Disabled;
                        }
                        if (box.Style == ComboBoxStyle.DropDownList) {
                            return Normal;
                        }
                        if (state.IsPressed || state.IsOpened) {
                            return Pressed;
                        }
                        if (state.IsButtonHot) {
                            return Hot;
                        }
                        return Normal;
                    }

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(className: Class, part: Part, state: 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(className: Class, part: Part, state: 2);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(className: Class, part: Part, state: 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(className: Class, part: Part, state: 4);
                }
            }
        }

        private class XpPartRenderer : WindowsVisualStyleRenderer, IPartRenderer {
            bool IPartRenderer.ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style) {
                // Returns false only when the change includes hover on a non-DropDownList box,
                // even if other flags changed too. DropDownList always repaints because Button.Get
                // lights its button when any part of the box is hovered.
                return !changed.IsHot || style == ComboBoxStyle.DropDownList;
            }

            void IPartRenderer.RenderBackground(DrawingContext drawingContext, IComboBox comboBox) {
                // The background is always the text box edit element, normal or disabled, whatever
                // the style and hover state.
                var element = Theme.GetBackground(comboBox.State);
                var renderer = GetRenderer(element);
                var customControl = comboBox as Control;
                if (customControl != null) {
                    drawingContext.DrawParentBackground(renderer, customControl);
                }
                drawingContext.DrawBackground(renderer);
            }

            Rectangle IPartRenderer.CalculateButtonBounds(Rectangle rect, int width) {
                // Insets 1 pixel on every side before placing the button at the right. For
                // example, 0,0,120,21 becomes 1,1,118,19; Right is 119, so with a width of 17 the
                // button is at X 102, Y 1, 17 by 19.
                rect.Inflate(-1, -1);
                rect.X = rect.Right - width;
                rect.Width = width;
                return rect;
            }

            void IPartRenderer.RenderButton(DrawingContext drawingContext, IComboBox comboBox) {
                var element = Theme.GetButton(comboBox);
                var renderer = GetRenderer(element);
                drawingContext.DrawBackground(renderer);
            }

            void IPartRenderer.RenderText(DrawingContext drawingContext, IComboBox comboBox) {
                RenderComboBoxText(drawingContext, comboBox, true);
            }

            private static class Theme {
                public static VisualStyleElement GetBackground(ComboBoxState state) {
                    return Background.Get(state);
                }

                public static VisualStyleElement GetButton(IComboBox box) {
                    return Button.Get(box);
                }

                private static class Background {
                    /// <summary>
                    /// Only disabled changes this element, which is why hover alone on a DropDown
                    /// box needs no background repaint.
                    /// </summary>
                    public static VisualStyleElement Get(ComboBoxState state) {
                        if (state.IsDisabled) {
                            return global::System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Disabled;
                        }
                        return global::System.Windows.Forms.VisualStyles.VisualStyleElement.TextBox.TextEdit.Normal;
                    }
                }

                private static class Button {
                    public static VisualStyleElement Get(IComboBox box) {
                        var state = box.State;
                        if (state.IsDisabled) {
                            return global::System.Windows.Forms.VisualStyles.VisualStyleElement.ComboBox.DropDownButton.Disabled;
                        }
                        // Unlike the Vista look, an open list alone does not show the button
                        // pressed; only IsPressed does.
                        if (state.IsPressed) {
                            return global::System.Windows.Forms.VisualStyles.VisualStyleElement.ComboBox.DropDownButton.Pressed;
                        }
                        var style = box.Style;
                        // && binds tighter than ||. The button is hot when the pointer is over the
                        // button itself, or over any part of a DropDownList box.
                        if (state.IsButtonHot || state.IsHot && style == ComboBoxStyle.DropDownList) {
                            return global::System.Windows.Forms.VisualStyles.VisualStyleElement.ComboBox.DropDownButton.Hot;
                        }
                        return global::System.Windows.Forms.VisualStyles.VisualStyleElement.ComboBox.DropDownButton.Normal;
                    }
                }
            }
        }

        private class ClassicPartRenderer : IPartRenderer {
            bool IPartRenderer.ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style) {
                // Hover never changes the classic look, so only press, open, focus and disabled
                // changes repaint.
                return changed.IsPressed || changed.IsOpened || changed.IsFocused || changed.IsDisabled;
            }

            void IPartRenderer.RenderBackground(DrawingContext drawingContext, IComboBox comboBox) {
                // Fills the window colour and then draws a sunken 3D border on all four sides over
                // it.
                drawingContext.FillRectangle(SystemBrushes.Window);
                drawingContext.DrawBorder3D(null, Border3DStyle.Sunken, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
            }

            Rectangle IPartRenderer.CalculateButtonBounds(Rectangle rect, int width) {
                // Insets by BorderHelper.BorderSize on each side, so the button sits inside the 3D
                // border drawn by RenderBackground.
                var size = BorderHelper.BorderSize;
                rect.Inflate(-size.Width, -size.Height);
                rect.X = rect.Right - width;
                rect.Width = width;
                return rect;
            }

            void IPartRenderer.RenderButton(DrawingContext drawingContext, IComboBox comboBox) {
                // The combo state is converted by ToWinFormsButtonState and passed to
                // DrawComboButton, which draws the classic button face.
                drawingContext.DrawComboButton(comboBox.State.ToWinFormsButtonState());
            }

            void IPartRenderer.RenderText(DrawingContext drawingContext, IComboBox comboBox) {
                RenderComboBoxText(drawingContext, comboBox, true);
            }
        }

        /// <summary>
        /// The operations each look supplies. The button width arrives as a parameter, so
        /// implementations do not read system metrics themselves.
        /// </summary>
        private interface IPartRenderer {
            bool ShouldInvalidate(ComboBoxState changed, ComboBoxStyle style);
            void RenderBackground(DrawingContext drawingContext, IComboBox comboBox);
            Rectangle CalculateButtonBounds(Rectangle rect, int width);
            void RenderButton(DrawingContext drawingContext, IComboBox comboBox);
            void RenderText(DrawingContext drawingContext, IComboBox comboBox);
        }
    }
}
