using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;

namespace Norsavex.Drawing
{
    /// <summary>
    /// The icon font. Where it is not installed, a system font is used instead and the symbols
    /// given here are plain Unicode characters of that font.
    /// </summary>
    public static class Awesome
    {
        private const string FamilyName = "FontAwesome";

        private static readonly FontFamily IconFamily = FindFamily();

        private static bool IsInstalled => IconFamily != null;

        /// <summary>
        /// A check mark.
        /// </summary>
        public static string CheckString => IsInstalled ? "\uf00c" : "\u2713";

        public static Font CreateFont(float size, FontStyle style)
        {
            return new Font(IconFamily ?? SystemFonts.MessageBoxFont.FontFamily, size, style, GraphicsUnit.Point);
        }

        /// <summary>
        /// The icon font at the size of the given font, regular style.
        /// </summary>
        public static Font CreateFont(Font font)
        {
            return CreateFont(font.SizeInPoints, FontStyle.Regular);
        }

        private static FontFamily FindFamily()
        {
            using (var fonts = new InstalledFontCollection()) {
                return fonts.Families.FirstOrDefault(f => string.Equals(f.Name, FamilyName, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
