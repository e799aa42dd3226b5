/*
 * Draws a check box as a glyph at the left edge followed by its text, in either the classic or the
 * themed style, with Current choosing between them from Application.RenderWithVisualStyles. Each
 * instance wraps a private part renderer that measures and draws the glyph and decides which state
 * changes need a repaint. The shared code places the glyph and the text, and RenderText is also
 * available to other types in the assembly for boxes laid out the same way.
 */
namespace Norsavex.Windows.Forms;

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex;
using Norsavex.Drawing;

using WinFormsButtonState = System.Windows.Forms.ButtonState;
using WinFormsCheckBoxRenderer = System.Windows.Forms.CheckBoxRenderer;

public sealed class WindowsCheckBoxRenderer : ICheckBoxRenderer
{
    private static readonly ICheckBoxRenderer StyledImpl = new WindowsCheckBoxRenderer(new StyledPartRenderer());
    private static readonly ICheckBoxRenderer ClassicImpl = new WindowsCheckBoxRenderer(new ClassicPartRenderer());

    /// <summary>
    /// Filled on the first GlyphSizeCore access and reused afterward, so each instance measures its
    /// glyph only once.
    /// </summary>
    private Size? glyphSize;
    private readonly IPartRenderer partRenderer;

    private WindowsCheckBoxRenderer(IPartRenderer partRenderer)
    {
        this.partRenderer = partRenderer;
    }

    private Size GlyphSizeCore
    {
        get { return (glyphSize ?? (glyphSize = partRenderer.CalculateGlyphSize())).Value; }
    }

    Size ICheckBoxRenderer.GlyphSize
    {
        get { return GlyphSizeCore; }
    }

    bool ICheckBoxRenderer.ShouldInvalidate(ButtonState changed)
    {
        return partRenderer.ShouldInvalidate(changed);
    }

    /// <summary>
    /// GlyphSize here resolves to the static property, so the text offset uses the glyph size of
    /// the renderer that Current returns.
    /// </summary>
    void ICheckBoxRenderer.Render(DrawingContext drawingContext, ICheckBox box)
    {
        RenderGlyphImpl(drawingContext, box);

        RenderText(drawingContext, box, GlyphSize, box.Spacing);
    }

    /// <summary>
    /// Draws the text of a box whose glyph of the given size sits at its left edge, and the focus
    /// rectangle around that text.
    /// </summary>
    internal static void RenderText(DrawingContext drawingContext, IButton box, Size glyph, int spacing)
    {
        // The text keeps its measured TextSize and starts after the glyph width plus spacing,
        // vertically centered. For example, with bounds X 2, Y 0 and height 20, a glyph width of
        // 13, spacing 3 and text of 40x14, it starts at (18, 3).
        Rectangle textBounds = CalculateTextBounds(drawingContext.Rect.Exclude(box.Padding), box.TextSize, glyph, spacing);
        string text = box.Text;
        bool hasText = !string.IsNullOrEmpty(text);
        ButtonState state = box.State;

        // Drawing is skipped when the text rectangle misses the clip region.
        if (hasText && drawingContext.IsIntersectWithClip(textBounds)) {
            Font font = box.Font ?? SystemFonts.MessageBoxFont;
            Color foreColor = state.IsDisabled ? SystemColors.GrayText : box.ForeColor;
            const System.Drawing.ContentAlignment textAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            const TextFormatFlags textRectangleFormatFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding;
            drawingContext.RenderText(text, font, textAlignment, foreColor, null, textBounds, null, textRectangleFormatFlags, null);
        }

        // Focus is shown only when there is text, and it surrounds the text bounds rather than the
        // whole box.
        if (hasText && state.IsFocused) {
            drawingContext.RenderFocusRect(textBounds, 1, 1);
        }
    }

    void ICheckBoxRenderer.RenderGlyph(DrawingContext drawingContext, ICheckBox box)
    {
        RenderGlyphImpl(drawingContext, box);
    }

    private void RenderGlyphImpl(DrawingContext drawingContext, ICheckBox box)
    {
        Rectangle parentBounds = drawingContext.Rect.Exclude(box.Padding);
        // The glyph is drawn through a context created for the glyph bounds; if that context
        // cannot draw, the part renderer is not called.
        Rectangle bounds = CalculateGlyphBounds(parentBounds, GlyphSize);
        DrawingContext drawingContextTemp = drawingContext.Create(bounds);
        if (drawingContextTemp.CanDraw) {
            partRenderer.RenderGlyph(drawingContextTemp, box);
        }
    }

    public static ICheckBoxRenderer Current
    {
        get
        {
            if (!Application.RenderWithVisualStyles) {
                return Classic;
            }

            return Styled;
        }
    }

    public static ICheckBoxRenderer Classic
    {
        get { return ClassicImpl; }
    }

    public static ICheckBoxRenderer Styled
    {
        get { return StyledImpl; }
    }

    public static Size GlyphSize
    {
        get { return Current.GlyphSize; }
    }

    public static bool ShouldInvalidate(ButtonState changed)
    {
        return Current.ShouldInvalidate(changed);
    }

    public static void Render(DrawingContext drawingContext, ICheckBox box)
    {
        Current.Render(drawingContext, box);
    }

    public static void RenderGlyph(DrawingContext drawingContext, ICheckBox box)
    {
        Current.RenderGlyph(drawingContext, box);
    }

    /// <summary>
    /// The glyph sits at the left edge and is vertically centered. For example, bounds at Y 10 with
    /// height 24 and a glyph height of 13 give Y 10 + (11 &gt;&gt; 1) = 15.
    /// </summary>
    internal static Rectangle CalculateGlyphBounds(Rectangle bounds, Size glyph)
    {
        var origin = new Point(bounds.X, bounds.Y + ((bounds.Height - glyph.Height) >> 1));
        return new Rectangle(origin, glyph);
    }

    private static Rectangle CalculateTextBounds(Rectangle bounds, Size text, Size glyph, int spacing)
    {
        var origin = new Point(bounds.X + glyph.Width + spacing, bounds.Y + ((bounds.Height - text.Height) >> 1));
        return new Rectangle(origin, text);
    }

    private interface IPartRenderer
    {
        bool ShouldInvalidate(ButtonState changed);

        Size CalculateGlyphSize();

        void RenderGlyph(DrawingContext drawingContext, ICheckBox box);
    }

    private class ClassicPartRenderer : IPartRenderer
    {
        bool IPartRenderer.ShouldInvalidate(ButtonState changed)
        {
            // Repaints only when focus or the disabled flag changes.
            return changed.IsFocused || changed.IsDisabled;
        }

        Size IPartRenderer.CalculateGlyphSize()
        {
            // The classic glyph takes its size from the system menu check mark.
            return SystemInformation.MenuCheckSize;
        }

        void IPartRenderer.RenderGlyph(DrawingContext drawingContext, ICheckBox box)
        {
            WinFormsButtonState winFormsButtonState = box.State.ToWinFormsButtonState(false);

            ThreeState checkState = box.CheckState;
            // Third is drawn as a mixed box with the Checked flag added, First as a checked box,
            // and Second as a plain box.
            if (checkState == ThreeState.Third) {
                drawingContext.DrawMixedCheckBox(null, winFormsButtonState | WinFormsButtonState.Checked);
            } else {
                if (checkState == ThreeState.First) {
                    winFormsButtonState |= WinFormsButtonState.Checked;
                }

                drawingContext.DrawCheckBox(null, winFormsButtonState);
            }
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
            return WinFormsCheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.CheckedHot);
        }

        void IPartRenderer.RenderGlyph(DrawingContext drawingContext, ICheckBox box)
        {
            VisualStyleElement element = Theme.GetGlyph(box.CheckState, box.State);
            VisualStyleRenderer renderer = GetRenderer(element);

            var control = box as Control;
            if (control != null) {
                drawingContext.DrawParentBackground(renderer, control);
            }

            drawingContext.DrawBackground(renderer);
        }

        private static class Theme
        {
            public static VisualStyleElement GetGlyph(ThreeState checkState, ButtonState state)
            {
                return Glyph.Get(checkState, state);
            }

            private static class Glyph
            {
                /// <summary>
                /// The check state picks the family: First gives Checked, Third gives Mixed, and
                /// anything else gives Unchecked. Within a family, disabled wins, then pressed,
                /// then hot, then normal. Because &amp;&amp; binds tighter than ||, pressed means
                /// hot with the mouse held down, or a key press.
                /// </summary>
                public static VisualStyleElement Get(ThreeState checkState, ButtonState state)
                {
                    if (checkState == ThreeState.First) {
                        if (!state.IsDisabled) {
                            if (state.IsHot && state.IsMousePressed || state.IsKeyPressed) {
                                return VisualStyleElement.Button.CheckBox.CheckedPressed;
                            }

                            if (state.IsHot || state.IsMousePressed) {
                                return VisualStyleElement.Button.CheckBox.CheckedHot;
                            }

                            return VisualStyleElement.Button.CheckBox.CheckedNormal;
                        }

                        return VisualStyleElement.Button.CheckBox.CheckedDisabled;
                    }

                    if (checkState == ThreeState.Third) {
                        if (!state.IsDisabled) {
                            if (state.IsHot && state.IsMousePressed || state.IsKeyPressed) {
                                return VisualStyleElement.Button.CheckBox.MixedPressed;
                            }

                            if (state.IsHot || state.IsMousePressed) {
                                return VisualStyleElement.Button.CheckBox.MixedHot;
                            }

                            return VisualStyleElement.Button.CheckBox.MixedNormal;
                        }

                        return VisualStyleElement.Button.CheckBox.MixedDisabled;
                    }

                    if (!state.IsDisabled) {
                        if (state.IsHot && state.IsMousePressed || state.IsKeyPressed) {
                            return VisualStyleElement.Button.CheckBox.UncheckedPressed;
                        }

                        if (state.IsHot || state.IsMousePressed) {
                            return VisualStyleElement.Button.CheckBox.UncheckedHot;
                        }

                        return VisualStyleElement.Button.CheckBox.UncheckedNormal;
                    }

                    return VisualStyleElement.Button.CheckBox.UncheckedDisabled;
                }
            }
        }
    }
}
