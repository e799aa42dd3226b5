using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using Xunit;
using ListBox = Norsavex.Windows.Forms.ListBox;
using ListView = Norsavex.Windows.Forms.ListView;
using SortOrder = Norsavex.Windows.Forms.SortOrder;

namespace Norsavex.Tests
{
    public class ListTests
    {
        public sealed class Item
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public DateTime Born { get; set; }
            public bool Active { get; set; }
            public bool? Checked { get; set; }
            public string Fixed => "x";
        }

        // Pages of items whose completions the test runs itself, on the UI thread.
        private sealed class Provider : IItemsDataProvider
        {
            public readonly List<Item> Items;
            public readonly Queue<Action> Pending = new Queue<Action>();
            public readonly List<Range> Requests = new List<Range>();

            public Provider(int count) => Items = Enumerable.Range(0, count).Select(i => new Item { Name = "Row " + i, Age = i }).ToList();

            public bool LockScroll => false;

            public void GetItemsAsync(int index, int count, OperationCompletedHandler<GetItemsResult> completed, object userData)
            {
                Requests.Add(new Range(index, index + count - 1));
                var page = Items.Skip(index).Take(count).Cast<object>().ToArray();
                var total = Items.Count;
                Pending.Enqueue(() => completed(new OperationCompletedEventArgs<GetItemsResult>(new GetItemsResult(index, total, page), null, false, userData)));
            }

            public void Cancel() => Pending.Enqueue(() => { });

            public void RaiseReset() => Reset?.Invoke(this, new ItemsDataProviderResetEventArgs(new NoSelection()));

            public event EventHandler<ItemsDataProviderResetEventArgs> Reset;

            private sealed class NoSelection : IItemsDataProviderSelectionStore
            {
                public bool IsItemSelected(object item) => false;
            }
        }

        private sealed class Container : IVirtualItem
        {
            public object Obj { get; set; }
        }

        // Frames of 10 rows, at most two kept.
        private sealed class Frames : VirtualItemsProvider<Container>
        {
            public Frames(IItemsDataProvider provider) : base(provider, 2) { }
            public Container Get(int index, bool load = true) => GetItemCore(index, load);
            protected override int CalculateFrameSize() => 10;
            protected override Container CreateItemContainer(object obj = null) => new Container { Obj = obj };
        }

        private static void Pump(Provider provider = null, int rounds = 20)
        {
            for (int i = 0; i < rounds; i++)
            {
                Application.DoEvents();
                while (provider != null && provider.Pending.Count > 0)
                    provider.Pending.Dequeue()();
            }
        }

        private static T Host<T>(T control, Size size) where T : Control
        {
            var form = new Form { ClientSize = size + new Size(20, 20) };
            control.Bounds = new Rectangle(new Point(10, 10), size);
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return control;
        }

        [Fact]
        public void VirtualItemsLoadAlignedFramesAndKeepOnlyTheNewest()
        {
            var provider = new Provider(35);
            var frames = new Frames(provider);

            Assert.Null(frames.Get(25).Obj);           // placeholder until the page arrives
            Assert.Equal(new Range(20, 29), provider.Requests.Single());
            Assert.True(frames.IsCountIndefinite);
            Pump(provider, 1);
            Assert.Equal(35, frames.Count);            // a new total rebuilds the frames around the page
            Assert.Same(provider.Items[25], frames.Get(25).Obj);

            frames.Get(3);
            frames.Get(12);                            // the third frame pushes out the oldest one
            Pump(provider, 1);
            Assert.Null(frames.Get(25, false));
            Assert.Same(provider.Items[12], frames.Get(12, false).Obj);
            Assert.Equal(new[] { new Range(20, 29), new Range(0, 9), new Range(10, 19) }, provider.Requests);
        }

        [Fact]
        public void VirtualItemsReloadAfterResetAndRetryACancelledPage()
        {
            var provider = new Provider(15);
            var frames = new Frames(provider);
            frames.Get(0);
            Pump(provider, 1);
            provider.Items.Reverse();
            provider.RaiseReset();                      // starts over at offset 0 with the known total
            Assert.Equal(15, frames.Count);
            Pump(provider, 1);
            Assert.Equal("Row 14", ((Item)frames.Get(0).Obj).Name);

            var cancelling = new CancellingProvider();
            var cancelled = new Frames(cancelling);
            cancelled.Get(5);
            cancelled.Get(5);                           // the cancelled frame is loaded again
            Assert.Equal(2, cancelling.Calls);
        }

        private sealed class CancellingProvider : IItemsDataProvider
        {
            public int Calls;
            public bool LockScroll => false;
            public void GetItemsAsync(int index, int count, OperationCompletedHandler<GetItemsResult> completed, object userData)
            {
                Calls++;
                completed(new OperationCompletedEventArgs<GetItemsResult>(default(GetItemsResult), null, true, userData));
            }
            public event EventHandler<ItemsDataProviderResetEventArgs> Reset { add { } remove { } }
        }

        [Fact]
        public void ListViewLoadsSortsAndEditsLabels()
        {
            var provider = new Provider(500);
            var sortable = new Sortable();
            sortable.QueryOrder += (s, e) => e.Order = e.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            sortable.OrderChanged += (s, e) =>
            {
                provider.Items.Sort((a, b) => sortable.Order == SortOrder.Descending ? b.Age.CompareTo(a.Age) : a.Age.CompareTo(b.Age));
                provider.RaiseReset();
            };
            var view = new ListView { SupportLabelEdit = true };
            view.ColumnsSource = new List<ListViewColumnPrototype> { new ListViewColumnPrototype("Name", "Name", sortable: sortable) };
            view.ItemsDataProvider = provider;
            Host(view, new Size(300, 200));
            try
            {
                Pump(provider);
                Assert.Equal(500, view.ItemsCount);

                view.Columns.Single().ApplySort();
                view.Columns.Single().ApplySort();
                Pump(provider);
                view.SelectItems(new Range(0));
                Assert.Equal("Row 499", ((Item)view.SelectedItems.Single()).Name);

                view.ProgressAnimatable = new ImageAnimatable(new Bitmap(16, 16));
                view.ShowProgress();                         // the overlay cycles its frames
                System.Threading.Thread.Sleep(300);
                Pump();
                Assert.Contains(Application.OpenForms.OfType<ProgressWindow>(), w => w.BackgroundImage != null);
                view.HideProgress();
                Assert.False(view.IsProgressVisible);

                AfterLabelEditingEventArgs after = null;
                view.AfterLabelEditing += (s, e) => after = e;
                view.BeginLabelEdit();
                Pump();
                Assert.True(view.LabelEditing);
                view.EndLabelEdit(EndLabelEditContext.Commit);
                Assert.False(view.LabelEditing);
                Assert.Equal(new object[] { view.SelectedItems.Single(), "Name", "Row 499", EndLabelEditContext.Commit },
                    new object[] { after.Item, after.Member, after.Text, after.Context });
            }
            finally
            {
                view.FindForm().Dispose();
            }

            // Deselecting a row leaves the rows below it selected as they were.
            var items = provider.Items.Take(10).ToList();
            var plain = new ListView { ColumnsSource = view.ColumnsSource, ItemsSource = items };
            Host(plain, new Size(300, 200));
            try
            {
                plain.SelectItems(new Range(2));
                plain.SelectedItems.Add(items[5]);
                plain.SelectedItems.Remove(items[2]);
                Assert.Equal(new[] { 5 }, plain.SelectionIndices);
            }
            finally
            {
                plain.FindForm().Dispose();
            }
        }

        [Fact]
        public void ListBoxSelectsThroughItsConnection()
        {
            var box = new ListBox();
            box.Items.Add("a");
            box.Items.Add("b");
            Host(box, new Size(200, 100));
            try
            {
                box.SelectedItem = "b";
                Assert.Equal(1, box.SelectedItemIndex);
                Assert.Equal(box.GetItemBounds(0).Bottom, box.GetItemBounds(1).Top);
                // A row removed above the selected one leaves the same item selected, one row up.
                box.Items.Remove("a");
                Assert.Equal(0, box.SelectedItemIndex);
            }
            finally
            {
                box.FindForm().Dispose();
            }
        }

        [Fact]
        public void ScrollViewKeepsThePositionInsideTheContent()
        {
            var panel = Host(new Panel(), new Size(100, 100));
            var view = new ScrollView();
            try
            {
                view.Attach(panel);
                view.ContentSize = new Size(100, 1000);
                var page = view.ViewSize.Height;
                Assert.True(view.ProcessKey(Keys.End));
                Assert.Equal(1000 - page, ScrollView.GetPositionY(view));
                Assert.False(view.ProcessKey(Keys.Next));   // already at the end
                view.Lock();
                Assert.False(view.ProcessKey(Keys.Home));
                view.Unlock();
                ScrollView.SetPositionY(view, -50);
                Assert.Equal(0, ScrollView.GetPositionY(view));
            }
            finally
            {
                view.Detach();
                panel.FindForm().Dispose();
            }
        }

        [Fact]
        public void GridViewWritesEditedCellsIntoTheItems()
        {
            var items = new List<Item> { new Item { Name = "Ann" } };
            var grid = new GridView { ItemsSource = items };
            grid.Columns.Add(new StringColumn { DataPropertyName = "Name" });
            grid.Columns.Add(new NumberColumn { DataPropertyName = "Age" });
            grid.Columns.Add(new DateColumn { DataPropertyName = "Born" });
            grid.Columns.Add(new BooleanColumn { DataPropertyName = "Active" });
            Host(grid, new Size(400, 100));
            try
            {
                grid.CurrentCell = grid.Rows[0].Cells[0];
                Assert.True(grid.BeginEdit(true));
                grid.EditingControl.Text = "Anna";
                Assert.True(grid.EndEdit());
                grid.Rows[0].Cells[1].Value = 32;
                grid.Rows[0].Cells[2].Value = new DateTime(1990, 5, 6);
                grid.Rows[0].Cells[3].Value = true;
                var item = items[0];
                Assert.Equal(new object[] { "Anna", 32, new DateTime(1990, 5, 6), true }, new object[] { item.Name, item.Age, item.Born, item.Active });
                // Clicks on a nullable check cell go through all three states.
                grid.Columns.Add(new BooleanColumn { DataPropertyName = "Checked", AllowNull = true });
                var glyph = grid.GetCellDisplayRectangle(4, 0, false);
                var click = new MouseEventArgs(MouseButtons.Left, 1, glyph.X + glyph.Width / 2, glyph.Y + glyph.Height / 2, 0);
                var seen = new List<bool?>();
                for (int i = 0; i < 4; i++)
                {
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { click });
                    grid.EndEdit();
                    seen.Add(item.Checked);
                }
                Assert.Equal(new bool?[] { false, true, null, false }, seen);
            }
            finally
            {
                grid.FindForm().Dispose();
            }
        }

        // Types into the first cell's editor, ends the edit with the key through the grid's own key handling and
        // gives the item's value once the grid has left edit mode and hidden the editor, taking its focus back.
        private static string EditCellAndPress(string text, Keys key)
        {
            var items = new List<Item> { new Item { Name = "Ann" } };
            var grid = new GridView { ItemsSource = items };
            grid.Columns.Add(new StringColumn { DataPropertyName = "Name" });
            Host(grid, new Size(200, 100));
            try
            {
                grid.CurrentCell = grid.Rows[0].Cells[0];
                Assert.True(grid.BeginEdit(true));
                var editor = grid.EditingControl;
                editor.Text = text;
                var msg = Message.Create(editor.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
                Assert.True(editor.PreProcessMessage(ref msg));
                Assert.False(grid.IsCurrentCellInEditMode || editor.Visible || editor.ContainsFocus);
                return items[0].Name;
            }
            finally
            {
                grid.FindForm().Dispose();
            }
        }

        [Fact]
        public void GridViewEnterSavesTheEditAndLeavesNoEditor() => Assert.Equal("Anna", EditCellAndPress("Anna", Keys.Return));

        [Fact]
        public void GridViewEscapeGivesTheOldValueBackAndLeavesNoEditor() => Assert.Equal("Ann", EditCellAndPress("Anna", Keys.Escape));

        [Fact]
        public void ObjectAccessorConvertsAndRefusesWhatItCannotWrite()
        {
            var accessor = new ObjectAccessor();
            var item = new Item();
            accessor.Set(item, "Age", "41");
            Assert.Equal(41, accessor.Get(item, "Age"));
            Assert.Same(item, accessor.Get(item, null));
            Assert.True(accessor.IsReadOnly(item, "Fixed"));
            Assert.True(accessor.IsReadOnly(item, "Missing"));
            Assert.False(accessor.IsReadOnly(item, "Name"));
            Assert.Throws<InvalidOperationException>(() => accessor.Set(item, "Fixed", "y"));
            Assert.Throws<ArgumentException>(() => accessor.Get(item, "Missing"));
        }
    }
}
