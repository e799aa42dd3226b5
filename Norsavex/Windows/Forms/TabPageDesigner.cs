/*
 * Designer for tab pages that permits no moving or resizing.
 */
namespace Norsavex.Windows.Forms {
   using System.Windows.Forms.Design;

   internal sealed class TabPageDesigner : ParentControlDesigner {
      public override SelectionRules SelectionRules => SelectionRules.None;
   }
}
