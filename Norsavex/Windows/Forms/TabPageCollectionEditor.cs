/*
 * Design-time collection editor whose add command creates TabPage items for an IList-typed
 * collection.
 */
namespace Norsavex.Windows.Forms {
   using System;
   using System.Collections;
   using System.ComponentModel.Design;

   internal sealed class TabPageCollectionEditor : CollectionEditor {
      public TabPageCollectionEditor() : base(typeof(IList)) { }
      protected override Type CreateCollectionItemType() => typeof(TabPage);
   }
}
