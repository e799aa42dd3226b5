/*
 * Measures and paints link labels with an optional image placed left of the text. A single shared
 * instance is reached through Current. The image takes its own width plus ImageSpacing, and the
 * text area is shifted right by that amount in both measuring and drawing. The text colour and
 * underline follow the state: a disabled link is gray, a pressed link uses ActiveColor, and a hot
 * link is drawn with a temporary underlined font that is disposed after drawing. The focus
 * rectangle surrounds only the text area.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Represents the renderer for Windows link labels.
    /// </summary>
    public sealed class WindowsLinkLabelRenderer: ILinkLabelRenderer {
        private const int FocusSpacing = 1;
        private const int ImageSpacing = 4;

        /// <summary>
        /// The padding the renderer reports is 1 on every side, matching the focus spacing;
        /// measuring uses linkLabel.Padding.
        /// </summary>
        private static readonly Padding PaddingValue = new Padding(FocusSpacing);
        private static readonly ILinkLabelRenderer Renderer = new WindowsLinkLabelRenderer();

        private WindowsLinkLabelRenderer() {
        }

        Padding ILinkLabelRenderer.Padding {
            get { return PaddingValue; }
        }

        Size ILinkLabelRenderer.GetPreferredSize(Graphics graphics, ILinkLabel linkLabel, int? proposedWidth) {
            Padding padding = linkLabel.Padding;

            var image = linkLabel.Image;
            var text = linkLabel.Text;
            Font font = linkLabel.Font??SystemFonts.MessageBoxFont;

            // The image reserves its width plus a 4-pixel gap. For example, a 16x16 image with
            // proposed width 200 and padding 1 leaves 200-2-20 = 178 for the text; the result is
            // text plus (2,2), then 20 wider.
            Size imageSize = image == null ? Size.Empty : new Size(image.Width+ImageSpacing, image.Height);
            Size? textProposedSize = (proposedWidth == null ? (Size?) null : new Size(proposedWidth.Value-padding.Horizontal-imageSize.Width, Int32.MaxValue));
            TextFormatFlags textFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding | (textProposedSize != null ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            Size result = graphics.MeasureText(text, font, null, textFlags, null, textProposedSize)+padding.Size;
            result.Width += imageSize.Width;
            // The height is the larger of padded text height and raw image height; the image
            // height does not include padding.
            result.Height = Math.Max(result.Height, imageSize.Height);
            return result;
        }

        void ILinkLabelRenderer.Render(DrawingContext drawingContext, ILinkLabel linkLabel) {
            var text = linkLabel.Text;
            var state = linkLabel.State;
            var color = SystemColors.GrayText;
            Rectangle clientRectangle = drawingContext.Rect.Exclude(linkLabel.Padding);
            var textClientRectangle = clientRectangle;
            var displayAlignment = linkLabel.Alignment;
            var image = linkLabel.Image;
            if(image != null) {
                var imageSize = image.Size;
                // The text rectangle loses the image width plus the gap, whether or not the image
                // itself is visible in the clip.
                var imageWidth = imageSize.Width+ImageSpacing;
                textClientRectangle.X += imageWidth;
                textClientRectangle.Width -= imageWidth;
                // The image goes in the left column of the same row as the text alignment; for
                // example, MiddleRight text puts the image at MiddleLeft.
                var imageBounds = clientRectangle.Extract(imageSize, AlignImage(displayAlignment), true);
                if(drawingContext.IsIntersectWithClip(imageBounds)) {
                    if(state.IsDisabled)
                        drawingContext.DrawImageDisabled(image, imageBounds);
                    else
                        drawingContext.DrawImage(image, imageBounds);
                }
            }
            var textFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.EndEllipsis | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding | (linkLabel.WordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            if(drawingContext.IsIntersectWithClip(textClientRectangle)) {
                Font underlineFont = null;
                Font font = linkLabel.Font ?? SystemFonts.MessageBoxFont;
                if(!state.IsDisabled) {
                    // The && binds tighter than the ||, so ActiveColor is used when a key is
                    // pressed, or when the mouse is both over the link and pressed; otherwise
                    // ForeColor is used.
                    color = state.IsKeyPressed || state.IsHot && state.IsMousePressed ? linkLabel.ActiveColor : linkLabel.ForeColor;
                    // The underline is added only for a hot link whose font is not underlined
                    // already; the new font is owned here.
                    if((font.Style & FontStyle.Underline) == 0 && state.IsHot)
                        underlineFont = new Font(font, font.Style | FontStyle.Underline);
                }
                // The finally block disposes the temporary underline font even when drawing
                // throws; a font that came from the label is never disposed.
                try {
                    drawingContext.RenderText(text, underlineFont ?? font, displayAlignment, color, null, textClientRectangle, null, textFlags);
                } finally {
                    underlineFont?.Dispose();
                }
            }
            // The focus rectangle is drawn around the text area even when that area lies outside
            // the clip.
            if(state.IsFocused)
                drawingContext.RenderFocusRect(textClientRectangle, FocusSpacing, FocusSpacing);
        }

        /// <summary>
        /// Maps each of the nine ContentAlignment values to the left-hand value of its row; any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        private static ContentAlignment AlignImage(ContentAlignment alignment) {
            switch(alignment) {
            case ContentAlignment.TopLeft:
            case ContentAlignment.TopCenter:
            case ContentAlignment.TopRight:
                return ContentAlignment.TopLeft;
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.MiddleCenter:
            case ContentAlignment.MiddleRight:
                return ContentAlignment.MiddleLeft;
            case ContentAlignment.BottomLeft:
            case ContentAlignment.BottomCenter:
            case ContentAlignment.BottomRight:
                return ContentAlignment.BottomLeft;
            default:
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns a Windows renderer for link labels.
        /// </summary>
        public static ILinkLabelRenderer Current {
            get { return Renderer; }
        }
    }
}
