/*
 * Draws a push button in one of two styles: the classic control style, or the visual-style theme.
 * Current chooses between them on every call from Application.RenderWithVisualStyles. A private
 * part renderer supplies the background, the focus inset and the repaint rule. The shared Render
 * method then lays out the image, the text and the focus rectangle on top.
 */
namespace Norsavex.Windows.Forms;

using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex;
using Norsavex.Drawing;

using WinFormsButtonState = System.Windows.Forms.ButtonState;

public sealed class WindowsButtonRenderer : IButtonRenderer
{
    /// <summary>
    /// Two shared instances, one for each part renderer; the static members route through Current,
    /// so a change of the visual-style setting takes effect on the next call.
    /// </summary>
    private static readonly IButtonRenderer ClassicImpl = new WindowsButtonRenderer(new ClassicPartRenderer());
    private static readonly IButtonRenderer StyledImpl = new WindowsButtonRenderer(new StyledPartRenderer());

    private readonly IPartRenderer partRenderer;

    private WindowsButtonRenderer(IPartRenderer partRenderer)
    {
        this.partRenderer = partRenderer;
    }

    bool IButtonRenderer.ShouldInvalidate(ButtonState changed)
    {
        return partRenderer.ShouldInvalidate(changed);
    }

    /// <summary>
    /// Draws in this order: background, then the image on the left, then the text in the remaining
    /// width, then the focus rectangle.
    /// </summary>
    void IButtonRenderer.Render(DrawingContext drawingContext, IButton button)
    {
        if (!drawingContext.CanDraw) {
            return;
        }

        partRenderer.RenderBackground(drawingContext, button);

        ButtonState buttonState = button.State;
        string text = button.Text;
        Image image = button.Image;
        // Image and text are placed inside the drawing rectangle minus the button's Padding.
        var bounds = drawingContext.Rect.Exclude(button.Padding);

        var textBounds = bounds;
        Rectangle imageBounds;
        if (image != null) {
            // The image is vertically centered, with the shift halving the spare height. For
            // example, a bounds height of 30 and an image height of 16 give Y + 7.
            imageBounds = new Rectangle(bounds.X, bounds.Y + ((bounds.Height - image.Height) >> 1), image.Width, image.Height);
            if (buttonState.IsDisabled) {
                drawingContext.DrawImageDisabled(image, imageBounds);
            } else {
                drawingContext.DrawImage(image, imageBounds);
            }

            // The text area starts just after the image and loses its width, so centered text
            // stays clear of the image.
            textBounds.X += image.Width;
            textBounds.Width -= image.Width;
        }

        if (!string.IsNullOrEmpty(text)) {
            // A null button font falls back to the system message-box font.
            Font font = button.Font ?? SystemFonts.MessageBoxFont;
            Color foreColor = buttonState.IsDisabled ? DefaultColors.DisabledText : button.ForeColor;
            const System.Drawing.ContentAlignment textAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            // Draws single-line text with an end ellipsis and no padding; the Preserve flags keep
            // the Graphics clip and translation in effect.
            const TextFormatFlags textRectangleFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding;

            drawingContext.RenderText(text, font, textAlignment, foreColor, null, textBounds, null, textRectangleFormatFlags, null);
        }

        // Passes a null rectangle and the part renderer's FocusInflate: -4 on each axis for
        // classic, -3 for styled.
        if (buttonState.IsFocused) {
            Size focusInflate = partRenderer.FocusInflate;
            drawingContext.RenderFocusRect(null, focusInflate.Width, focusInflate.Height);
        }
    }

    public static IButtonRenderer Current
    {
        get
        {
            if (!Application.RenderWithVisualStyles) {
                return Classic;
            }

            return Styled;
        }
    }

    public static IButtonRenderer Classic
    {
        get { return ClassicImpl; }
    }

    public static IButtonRenderer Styled
    {
        get { return StyledImpl; }
    }

    public static bool ShouldInvalidate(ButtonState changed)
    {
        return Current.ShouldInvalidate(changed);
    }

    public static void Render(DrawingContext drawingContext, IButton button)
    {
        Current.Render(drawingContext, button);
    }

    /// <summary>
    /// Holds the part of drawing that differs between the classic and themed styles.
    /// </summary>
    private interface IPartRenderer
    {
        Size FocusInflate { get; }

        bool ShouldInvalidate(ButtonState changed);

        void RenderBackground(DrawingContext drawingContext, IButton button);
    }

    private class ClassicPartRenderer : IPartRenderer
    {
        private static readonly Size FocusInflateValue = new(-4, -4);

        Size IPartRenderer.FocusInflate
        {
            get { return FocusInflateValue; }
        }

        bool IPartRenderer.ShouldInvalidate(ButtonState changed)
        {
            // Returns false whenever the changed flags include hot, even when other flags change
            // together with it; any other change repaints.
            return !changed.IsHot;
        }

        void IPartRenderer.RenderBackground(DrawingContext drawingContext, IButton button)
        {
            ButtonState state = button.State;

            Rectangle bounds = drawingContext.Rect;
            // A default button gets a one-pixel solid border in ForeColor, and its face is then
            // drawn one pixel inside that border on every side.
            if (state.IsDefault) {
                drawingContext.DrawBorder(bounds, button.ForeColor, ButtonBorderStyle.Solid);
                bounds.Inflate(-1, -1);
            }

            drawingContext.DrawButton(state.ToWinFormsButtonState(true), bounds);
        }
    }

    private class StyledPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
    {
        private static readonly Size FocusInflateValue = new(-3, -3);

        Size IPartRenderer.FocusInflate
        {
            get { return FocusInflateValue; }
        }

        bool IPartRenderer.ShouldInvalidate(ButtonState changed)
        {
            // The themed look can differ for any state, so every change repaints.
            return true;
        }

        void IPartRenderer.RenderBackground(DrawingContext drawingContext, IButton button)
        {
            VisualStyleElement element = Theme.GetBackground(button.State);
            VisualStyleRenderer renderer = GetRenderer(element);

            // The parent background is drawn only when the button is a real Control, so that areas
            // the theme part leaves transparent show the parent.
            var control = button as Control;
            if (control != null) {
                drawingContext.DrawParentBackground(renderer, control);
            }

            drawingContext.DrawBackground(renderer);
        }

        private static class Theme
        {
            public static VisualStyleElement GetBackground(ButtonState state)
            {
                return Background.Get(state);
            }

            private static class Background
            {
                /// <summary>
                /// Checks run in priority order: disabled, then pressed, then hot, then normal
                /// versus default. Pressed means a key press, or the mouse held down while over the
                /// button. A mouse held down after the pointer has moved off shows Hot rather than
                /// Pressed.
                /// </summary>
                public static VisualStyleElement Get(ButtonState state)
                {
                    if (state.IsDisabled) {
                        return VisualStyleElement.Button.PushButton.Disabled;
                    }

                    if (state.IsKeyPressed || state.IsHot && state.IsMousePressed) {
                        return VisualStyleElement.Button.PushButton.Pressed;
                    }

                    if (state.IsHot || state.IsMousePressed) {
                        return VisualStyleElement.Button.PushButton.Hot;
                    }

                    if (!state.IsDefault) {
                        return VisualStyleElement.Button.PushButton.Normal;
                    }

                    return VisualStyleElement.Button.PushButton.Default;
                }
            }
        }
    }
}
