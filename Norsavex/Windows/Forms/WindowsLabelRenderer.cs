/*
 * Measures and paints plain label text through a single shared instance reached via Current.
 * Preferred size is the measured text plus the label's own padding. Rendering draws the text
 * inside the padded area and then a focus rectangle when the label is focused.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    internal class WindowsLabelRenderer: ILabelRenderer {
        private const int FocusSpacing = 2;

        /// <summary>
        /// The padding the renderer reports is 2 on every side, matching the focus spacing;
        /// measuring and drawing use label.Padding instead.
        /// </summary>
        private static readonly Padding PaddingValue = new Padding(FocusSpacing);
        private static readonly ILabelRenderer RendererImpl = new WindowsLabelRenderer();

        private WindowsLabelRenderer() {
        }

        Padding ILabelRenderer.Padding {
            get { return PaddingValue; }
        }

        Size ILabelRenderer.GetPreferredSize(Graphics graphics, ILabel label, int? proposedWidth) {
            Padding padding = label.Padding;
            // With a proposed width, the text gets that width minus horizontal padding and
            // unbounded height. For example, width 100 with padding 2 on each side measures the
            // text at 96 wide, and the result grows by (4,4).
            Size? proposedSize = (proposedWidth == null ? (Size?)null : new Size(proposedWidth.Value-padding.Horizontal, Int32.MaxValue));
            TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
            // Without a proposed width, a non-wrapping label is measured on a single line. With a
            // proposed width, word breaking is used whatever WordWrap says. A wrapping label with
            // no width gets neither flag.
            if(!label.WordWrap && proposedWidth == null)
                flags |= TextFormatFlags.SingleLine;
            else if(proposedWidth != null)
                flags |= TextFormatFlags.WordBreak;
            return graphics.MeasureText(label.Text, label.Font ?? SystemFonts.MessageBoxFont, label.UseGdiPlus, flags, null, proposedSize)+padding.Size;
        }

        void ILabelRenderer.Render(DrawingContext drawingContext, ILabel label) {
            var text = label.Text;
            if(String.IsNullOrEmpty(text))
                return;
            // Returns without drawing for null or empty text, or when the padded text area lies
            // wholly outside the clip.
            Rectangle bounds = drawingContext.Rect.Exclude(label.Padding);
            if(!drawingContext.IsIntersectWithClip(bounds))
                return;
            var state = label.State;
            // An explicit ForegroundColor wins even when the label is disabled; otherwise disabled
            // text is gray and enabled text uses the window text colour.
            var foreColor = label.ForegroundColor??(state.IsDisabled ? SystemColors.GrayText : SystemColors.WindowText);
            var flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.EndEllipsis | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding | (label.WordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            drawingContext.RenderText(text, label.Font ?? SystemFonts.MessageBoxFont, label.Alignment, foreColor, null, bounds, label.UseGdiPlus, flags);
            // The focus rectangle uses the same padded bounds as the text and is drawn after it.
            if(state.IsFocused)
                drawingContext.RenderFocusRect(bounds, FocusSpacing, FocusSpacing);
        }

        public static ILabelRenderer Current {
            get { return RendererImpl; }
        }
    }
}
