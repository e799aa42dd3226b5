using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing.Printing;
using Norsavex.Windows.Forms;
using Xunit;
using CheckBox = Norsavex.Windows.Forms.CheckBox;

namespace Norsavex.Tests
{
    public sealed class DialogTestEditor : OptionEditor
    {
        public DialogTestEditor() : base(new LayoutDataProvider(typeof(DialogTestEditor))) { }
    }

    public class DialogTests
    {
        public sealed class PageOption : Option
        {
            readonly BooleanProperty flag;
            public PageOption() : this(new StableObject(new Guid("0d5d0c1e-6a52-4d3e-9f55-2f3f6f0a7b11"))) { }
            PageOption(StableObject store) : base(store, "Page", storable: true, editorType: typeof(DialogTestEditor))
            {
                store.Properties.Add(flag = new BooleanProperty(new Guid("8b0f5a44-1c0e-4f43-8d3c-54a1b7c2e901"), false));
            }
            public bool Flag { get { return flag.Value; } set { flag.Value = value; } }
            protected override Option Create() { return new PageOption(); }
            public override void Assign(object item) { Flag = ((PageOption)item).Flag; }
        }

        sealed class RootOption : Option
        {
            public RootOption() : base(new StableObject(new Guid("3f6a2b9e-0c1d-4e2f-8a3b-4c5d6e7f8091")), "Options") { AddChild(new PageOption()); }
            public PageOption Page { get { return (PageOption)Children.First(); } }
            protected override Option Create() { return new RootOption(); }
            public override void Assign(object item) { Page.Assign(((RootOption)item).Page); }
        }

        [Fact]
        public void OptionChangedInTheDialogRoundTripsThroughTheStore()
        {
            var root = new RootOption();
            RciClient.OnDialog<FormBase>(form =>
            {
                // The page's editor is shown after a short delay; the selection settles meanwhile.
                CheckBox box = null;
                var ticks = 0;
                RciClient.Pump(() => (box = form.Controls.Find("flag", true).OfType<CheckBox>().FirstOrDefault()) != null && ++ticks > 40);
                box.IsChecked = true;
                form.DialogResult = DialogResult.OK;
            });
            Assert.True(OptionManager.Edit(null, root));
            Assert.True(root.Page.Flag);

            var storage = new CoreTests.MemoryStorage();
            StableObjectStoreImpl.Create(storage).Save(root.StableObject);
            var restored = new RootOption();
            StableObjectStoreImpl.Create(storage).Load(restored.StableObject);
            Assert.True(restored.Page.Flag);
        }

        [Fact]
        public void PrintDialogOffersOnlyThePageRangesItsSettingsAllow()
        {
            var enabled = new Dictionary<string, bool>();
            RciClient.OnDialog<PrintDialogForm>(form =>
            {
                foreach (var name in new[] { "all", "current", "selection", "range", "pages" })
                {
                    enabled[name] = form.Controls.Find(name, true).Single().Enabled;
                }
                form.DialogResult = DialogResult.Cancel;
            });
            PrintQueue queue;
            Assert.False(PrintDialogForm.TryGetPrintQueue(null, new PrintDialogSettings(false, allowPrintCurrent: true), out queue));
            Assert.Null(queue);
            Assert.Equal(new[] { true, true, false, false, false }, new[] { "all", "current", "selection", "range", "pages" }.Select(n => enabled[n]));
        }
    }
}
