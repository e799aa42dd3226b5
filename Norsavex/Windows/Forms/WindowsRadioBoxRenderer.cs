namespace Norsavex.Windows.Forms;

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex;
using Norsavex.Drawing;

using WinFormsButtonState = System.Windows.Forms.ButtonState;
using WinFormsRadioButtonRenderer = System.Windows.Forms.RadioButtonRenderer;

/// <summary>
/// Draws a radio button glyph followed by its text, in classic or themed style; the text is laid
/// out and drawn by the check box renderer.
/// </summary>
public sealed class WindowsRadioBoxRenderer : IRadioBoxRenderer
{
    private static readonly IRadioBoxRenderer StyledImpl = new WindowsRadioBoxRenderer(new StyledPartRenderer());
    private static readonly IRadioBoxRenderer ClassicImpl = new WindowsRadioBoxRenderer(new ClassicPartRenderer());

    private Size? glyphSize;
    private readonly IPartRenderer partRenderer;

    private WindowsRadioBoxRenderer(IPartRenderer partRenderer)
    {
        this.partRenderer = partRenderer;
    }

    Size IRadioBoxRenderer.GlyphSize
    {
        get { return (glyphSize ?? (glyphSize = partRenderer.CalculateGlyphSize())).Value; }
    }

    bool IRadioBoxRenderer.ShouldInvalidate(ButtonState changed)
    {
        return partRenderer.ShouldInvalidate(changed);
    }

    void IRadioBoxRenderer.Render(DrawingContext drawingContext, IRadioBox box)
    {
        RenderGlyphImpl(drawingContext, box);
        WindowsCheckBoxRenderer.RenderText(drawingContext, box, ((IRadioBoxRenderer) this).GlyphSize, box.Spacing);
    }

    void IRadioBoxRenderer.RenderGlyph(DrawingContext drawingContext, IRadioBox box)
    {
        RenderGlyphImpl(drawingContext, box);
    }

    private void RenderGlyphImpl(DrawingContext drawingContext, IRadioBox box)
    {
        Rectangle bounds = WindowsCheckBoxRenderer.CalculateGlyphBounds(drawingContext.Rect.Exclude(box.Padding), ((IRadioBoxRenderer) this).GlyphSize);
        DrawingContext glyphContext = drawingContext.Create(bounds);
        if (glyphContext.CanDraw) {
            partRenderer.RenderGlyph(glyphContext, box);
        }
    }

    public static IRadioBoxRenderer Current
    {
        get { return Application.RenderWithVisualStyles ? StyledImpl : ClassicImpl; }
    }

    private interface IPartRenderer
    {
        bool ShouldInvalidate(ButtonState changed);

        Size CalculateGlyphSize();

        void RenderGlyph(DrawingContext drawingContext, IRadioBox box);
    }

    private class ClassicPartRenderer : IPartRenderer
    {
        bool IPartRenderer.ShouldInvalidate(ButtonState changed)
        {
            // Classic glyphs do not show hover or press, only focus and the enabled state.
            return changed.IsFocused || changed.IsDisabled;
        }

        Size IPartRenderer.CalculateGlyphSize()
        {
            return SystemInformation.MenuCheckSize;
        }

        void IPartRenderer.RenderGlyph(DrawingContext drawingContext, IRadioBox box)
        {
            WinFormsButtonState state = box.State.ToWinFormsButtonState(false);
            if (box.IsChecked) {
                state |= WinFormsButtonState.Checked;
            }
            drawingContext.DrawRadioButton(null, state);
        }
    }

    private class StyledPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
    {
        bool IPartRenderer.ShouldInvalidate(ButtonState changed)
        {
            return true;
        }

        Size IPartRenderer.CalculateGlyphSize()
        {
            using Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            return WinFormsRadioButtonRenderer.GetGlyphSize(graphics, RadioButtonState.CheckedHot);
        }

        void IPartRenderer.RenderGlyph(DrawingContext drawingContext, IRadioBox box)
        {
            VisualStyleRenderer renderer = GetRenderer(GetGlyph(box.IsChecked, box.State));

            var control = box as Control;
            if (control != null) {
                drawingContext.DrawParentBackground(renderer, control);
            }

            drawingContext.DrawBackground(renderer);
        }

        /// <summary>
        /// Disabled takes priority, then pressed (a mouse press only while hot), then hot.
        /// </summary>
        private static VisualStyleElement GetGlyph(bool isChecked, ButtonState state)
        {
            if (state.IsDisabled) {
                return isChecked ? VisualStyleElement.Button.RadioButton.CheckedDisabled : VisualStyleElement.Button.RadioButton.UncheckedDisabled;
            }
            if (state.IsHot && state.IsMousePressed || state.IsKeyPressed) {
                return isChecked ? VisualStyleElement.Button.RadioButton.CheckedPressed : VisualStyleElement.Button.RadioButton.UncheckedPressed;
            }
            if (state.IsHot || state.IsMousePressed) {
                return isChecked ? VisualStyleElement.Button.RadioButton.CheckedHot : VisualStyleElement.Button.RadioButton.UncheckedHot;
            }
            return isChecked ? VisualStyleElement.Button.RadioButton.CheckedNormal : VisualStyleElement.Button.RadioButton.UncheckedNormal;
        }
    }
}
