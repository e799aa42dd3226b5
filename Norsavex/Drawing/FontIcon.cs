using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Norsavex.Drawing
{
    /// <summary>
    /// An icon drawn from icon-font glyphs laid over each other; a glyph's own scale and color
    /// override the icon's.
    /// </summary>
    public sealed class FontIcon : IEnumerable<FontIconGlyph>
    {
        private readonly FontIconGlyph[] glyphs;

        public FontIcon(Color foreColor, float scale, params FontIconGlyph[] glyphs)
        {
            ForeColor = foreColor;
            Scale = scale;
            this.glyphs = glyphs ?? new FontIconGlyph[0];
        }

        public Color ForeColor { get; }

        public float Scale { get; }

        public IEnumerator<FontIconGlyph> GetEnumerator()
        {
            return ((IEnumerable<FontIconGlyph>)glyphs).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class FontIconGlyph
    {
        public FontIconGlyph(string value, float? scale = null, Color? foreColor = null)
        {
            Value = value;
            Scale = scale;
            ForeColor = foreColor;
        }

        public string Value { get; }

        public float? Scale { get; }

        public Color? ForeColor { get; }
    }
}
