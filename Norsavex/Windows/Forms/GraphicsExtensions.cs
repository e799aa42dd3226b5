using System;
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Text and focus drawing on a Graphics: GDI text through TextRenderer by default, GDI+ text
    /// through DrawString when useGdiPlus is true (or, when it is null, a StringFormat is given).
    /// </summary>
    public static class GraphicsExtensions
    {
        internal const TextFormatFlags DefaultFlags = TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;

        public static Size MeasureText(this Graphics graphics, string text, Font font, bool? useGdiPlus = null, TextFormatFlags flags = DefaultFlags,
            StringFormat stringFormat = null, Size? proposedSize = null)
        {
            if (!(useGdiPlus ?? stringFormat != null)) {
                return TextRenderer.MeasureText(graphics, text, font, proposedSize ?? new Size(int.MaxValue, int.MaxValue), flags);
            }
            using (var format = CreateStringFormat(stringFormat, flags)) {
                var size = proposedSize.HasValue
                    ? graphics.MeasureString(text, font, proposedSize.Value, format)
                    : graphics.MeasureString(text, font, PointF.Empty, format);
                return Size.Ceiling(size);
            }
        }

        /// <summary>
        /// Text is never drawn embossed here, so useDisableGlyphTextColor leaves the given color as is.
        /// </summary>
        public static void RenderText(this Graphics graphics, string text, Font font, Rectangle rect, ContentAlignment alignment, Color color,
            Color? backColor = null, bool? useGdiPlus = null, TextFormatFlags flags = DefaultFlags, bool useDisableGlyphTextColor = false,
            StringFormat stringFormat = null)
        {
            if (string.IsNullOrEmpty(text)) {
                return;
            }
            if (!(useGdiPlus ?? stringFormat != null)) {
                flags |= alignment.ToTextFormatFlags();
                if (backColor.HasValue) {
                    TextRenderer.DrawText(graphics, text, font, rect, color, backColor.Value, flags);
                } else {
                    TextRenderer.DrawText(graphics, text, font, rect, color, flags);
                }
                return;
            }
            if (backColor.HasValue) {
                using (var back = new SolidBrush(backColor.Value)) {
                    graphics.FillRectangle(back, rect);
                }
            }
            using (var brush = new SolidBrush(color))
            using (var format = CreateStringFormat(stringFormat, flags)) {
                format.Alignment = alignment.ToStringAlignment(false);
                format.LineAlignment = alignment.ToStringAlignment(true);
                graphics.DrawString(MapMissingSymbols(text, font), font, brush, rect, format);
            }
        }

        public static void RenderFocusRect(this Graphics graphics, Rectangle rect)
        {
            ControlPaint.DrawFocusRectangle(graphics, rect);
        }

        /// <summary>
        /// LineLimit (part of GenericTypographic) is cleared: with it a line taller than the
        /// rectangle, such as a large symbol glyph, is not drawn at all.
        /// </summary>
        private static StringFormat CreateStringFormat(StringFormat stringFormat, TextFormatFlags flags)
        {
            var format = new StringFormat(stringFormat ?? StringFormat.GenericTypographic);
            format.FormatFlags &= ~StringFormatFlags.LineLimit;
            if ((flags & TextFormatFlags.SingleLine) != 0) {
                format.FormatFlags |= StringFormatFlags.NoWrap;
            }
            if ((flags & (TextFormatFlags.EndEllipsis | TextFormatFlags.WordEllipsis | TextFormatFlags.PathEllipsis)) != 0) {
                format.Trimming = StringTrimming.EllipsisCharacter;
            }
            return format;
        }

        /// <summary>
        /// Where the Marlett symbol font is not installed, the font falls back to a text font and its
        /// letter codes would show as letters; they are drawn as the matching Unicode symbols.
        /// </summary>
        private static string MapMissingSymbols(string text, Font font)
        {
            if (font.OriginalFontName != "Marlett" || font.Name == "Marlett") {
                return text;
            }
            if (text == Marlett.UpArrow) { return "\u25B4"; }
            if (text == Marlett.DownArrow) { return "\u25BE"; }
            if (text == Marlett.Mark) { return "\u2713"; }
            if (text == Marlett.Cross) { return "\u2715"; }
            return text;
        }
    }
}

namespace Norsavex.Windows.Forms.Rendering
{
}
