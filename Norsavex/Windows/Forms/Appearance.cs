/*
 * Immutable bundle of a font plus optional fore and back colours; a null colour leaves that colour
 * unset for the consumer to choose.
 */
namespace Norsavex.Windows.Forms {
   using System.Drawing;

   public sealed class Appearance {
      public Appearance(Font font, Color? foreColor = null, Color? backColor = null) {
         Font = font;
         ForeColor = foreColor;
         BackColor = backColor;
      }

      public Font Font { get; private set; }
      public Color? ForeColor { get; private set; }
      public Color? BackColor { get; private set; }
   }
}
