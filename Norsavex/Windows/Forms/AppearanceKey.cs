/*
 * Named keys that identify appearance properties; four shared instances cover back colour, font,
 * fore colour and padding, and further keys can be made with any name.
 */
namespace Norsavex.Windows.Forms {
   using Norsavex.ComponentModel;

   public sealed class AppearanceKey : NamedObject {
      public static readonly AppearanceKey BackColor = new AppearanceKey(nameof(BackColor));
      public static readonly AppearanceKey Font = new AppearanceKey(nameof(Font));
      public static readonly AppearanceKey ForeColor = new AppearanceKey(nameof(ForeColor));
      public static readonly AppearanceKey Padding = new AppearanceKey(nameof(Padding));

      public AppearanceKey(string name) : base(name) { }
   }
}
