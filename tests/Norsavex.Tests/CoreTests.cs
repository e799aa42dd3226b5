using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using Norsavex.Xaml;
using Xunit;
using BindingContext = Norsavex.ComponentModel.BindingContext;
using NButtonState = Norsavex.Windows.Forms.ButtonState;
using ChangeType = Norsavex.ComponentModel.ObservableEnumerableChangedType;

namespace Norsavex.Tests
{
    // A form host with the services FormBase offers to its layout, built from CoreTestForm.xml.
    public sealed class CoreTestForm : Form, IServiceProvider, IAddChild
    {
        public static CommandKey Go { get; } = new CommandKey("Go");
        private readonly ServiceProviderImpl services = new ServiceProviderImpl();

        public CoreTestForm()
        {
            var bindings = new BindingContextProviderImpl(null);
            services.AddService(bindings, typeof(IBindingContextProvider));
            services.AddService(new EventBindingContextProviderImpl(null), typeof(IEventBindingContextProvider));
            services.AddService(new CommandControllerManager(key => key is DialogCommandKey dk
                ? new DialogCommandController(dk, this, bindings.BindingContext)
                : new CommandController(key, bindings.BindingContext)), typeof(ICommandControllerManager));
            using (var reader = new StreamReader(new LayoutDataProvider(GetType()).GetLayoutData()))
                XamlSerializer.Deserialize(reader, this, null);
        }

        public ICommandControllerManager Commands => (ICommandControllerManager)services.GetService(typeof(ICommandControllerManager));

        public void AssignContext(object context)
        {
            ((IBindingContextProvider)services.GetService(typeof(IBindingContextProvider))).BindingContext.AssignDefaultSource(context);
            ((IEventBindingContextProvider)services.GetService(typeof(IEventBindingContextProvider))).EventBindingContext.AssignSource(context);
        }

        object IServiceProvider.GetService(Type type) => services.GetService(type);

        public void AddChild(object child) => Controls.Add((Control)child);
    }

    public sealed class CommandButton : System.Windows.Forms.Button
    {
        private ICommandController command;

        public ICommandController Command
        {
            get => command;
            set { command = value; command.Bind(this, new[] { new PropertyLink("Enabled", "IsReady"), new PropertyLink("Text") }); }
        }

        protected override void OnClick(EventArgs e) => command?.Run(null);
    }

    public sealed class CoreContext : NotifyPropertyChangedImpl
    {
        private static readonly PropertyChangedEventArgs NameChanged = new PropertyChangedEventArgs("Name");
        private string name, caption;

        public string Name { get => name; set => Set(ref name, value, Comparand.CompareString, NameChanged); }
        public string Caption { get => caption; set => Set(ref caption, value, Comparand.Compare, new PropertyChangedEventArgs("Caption")); }
        public bool Loaded { get; private set; }

        public void OnLoaded(object sender, EventArgs e) => Loaded = true;
    }

    public class CoreTests
    {
        [Fact]
        public void LayoutBindsContextCommandsAndEvents()
        {
            using (var form = new CoreTestForm())
            {
                var box = form.Controls.OfType<System.Windows.Forms.TextBox>().Single();
                var buttons = form.Controls.OfType<CommandButton>().ToArray();
                Assert.False(buttons[0].Enabled);
                string ran = null;
                form.Commands.InitCommandController(CoreTestForm.Go, p => ran = (string)p, ready: true);
                Assert.Equal(321, form.Width);
                Assert.Equal("", box.Text);

                var context = new CoreContext { Name = "alice", Caption = "Caption" };
                form.AssignContext(context);
                form.Show();
                Application.DoEvents();

                Assert.Equal("Caption", form.Text);
                Assert.Equal("alice", box.Text);
                box.Text = "bob";
                Assert.Equal("bob", context.Name);
                context.Name = "carol";
                Assert.Equal("carol", box.Text);
                Assert.True(context.Loaded);

                Assert.Equal("Go", buttons[0].Text);
                buttons[0].PerformClick();
                Assert.Equal("abc", ran);
                Assert.Equal("OK", buttons[1].Text);
                buttons[1].PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void ObservableListNotifiesChangesAndItemChanges()
        {
            var list = new ObservableList<CoreContext>();
            var changes = new List<string>();
            list.Changed += (s, e) => changes.Add(e.ChangedType == ChangeType.InsertItem ? "+" + e.NewIndex : e.ChangedType == ChangeType.DeleteItem ? "-" + e.OldIndex : "?");
            list.ItemChanged += (s, e) => changes.Add("item" + e.Index);
            var item = new CoreContext();
            list.Add(new CoreContext());
            list.Add(item);
            item.Name = "x";
            item.Name = "x";
            list.Remove(item);
            item.Name = "y";
            Assert.Equal(new[] { "+0", "+1", "item1", "-1" }, changes);
        }

        internal sealed class MemoryStorage : IStorage
        {
            public readonly Dictionary<Guid, byte[]> Blobs = new Dictionary<Guid, byte[]>();
            public byte[] Get(Guid id) => Blobs.TryGetValue(id, out var data) ? data : null;
            public void Put(Guid id, byte[] data) => Blobs[id] = data;
        }

        private sealed class Options : StableObject
        {
            private static Guid Key(int n) => new Guid(n, 0, 0, new byte[8]);
            public readonly IntegerProperty Count = new IntegerProperty(Key(1), 3);
            public readonly BooleanProperty Flag = new BooleanProperty(Key(2), false);
            public readonly StringProperty Text = new StringProperty(Key(3), "a");
            public readonly StableObject Inner = new StableObject(Key(4));
            public readonly IntegerProperty Depth = new IntegerProperty(Key(5), p => true);

            public Options(Guid id) : base(id)
            {
                Inner.Properties.Add(Depth);
                foreach (var p in new IProperty[] { Count, Flag, Text, Inner })
                    Properties.Add(p);
            }
        }

        [Fact]
        public void StableObjectStoreWritesAndReadsBackOptions()
        {
            var storage = new MemoryStorage();
            var store = StableObjectStoreImpl.Create(storage);
            var saved = new Options(Guid.NewGuid());
            saved.Count.Value = 7;
            saved.Flag.Value = true;
            saved.Depth.Value = 5;
            store.Save(saved);

            var xml = System.Text.Encoding.UTF8.GetString(storage.Blobs[saved.Id]);
            Assert.DoesNotContain("String", xml);

            var loaded = new Options(saved.Id);
            loaded.Text.Value = "changed";
            // Properties are matched by Id, not position.
            loaded.Properties.Add(loaded.Properties[0]);
            loaded.Properties.RemoveAt(0);
            store.Load(loaded);
            Assert.Equal(7, loaded.Count.Value);
            Assert.True(loaded.Flag.Value);
            Assert.Equal(5, loaded.Depth.Value);
            Assert.Equal("changed", loaded.Text.Value);
            loaded.Reset();
            Assert.Equal(new object[] { 3, false, "a" }, new object[] { loaded.Count.Value, loaded.Flag.Value, loaded.Text.Value });
        }

        [Fact]
        public void RangeKeepsInclusiveOrderedBounds()
        {
            var r = new Range(5, 2);
            Assert.Equal(new[] { 2, 5 }, new[] { r.From, r.To });
            Assert.True(r.Contains(2) && r.Contains(5) && !r.Contains(6));
            Assert.True(r.Contains(new Range(3, 4)) && !r.Contains(new Range(4, 6)));
            Assert.True(r.IntersectsWith(new Range(5, 9)) && !r.IntersectsWith(new Range(6, 9)));
            Assert.Equal(new Range(4, 5), Range.Intersect(r, new Range(4, 9)));
            Assert.False(Range.Intersect(r, new Range(7, 9)).IsValid);
            Assert.Equal(new Range(2, 9), Range.Combine(r, new Range(7, 9)));
            Assert.Equal("2-5", r.ToString());
        }

        [Fact]
        public void StateStructsCombineAndReportFlags()
        {
            var item = ListViewItemState.Normal | ListViewItemState.Hot | ListViewItemState.Selected;
            Assert.True(item.IsHot && item.IsSelected && !item.IsNormal && !item.IsActive);
            var cleared = item & ~(ListViewItemState.Hot | ListViewItemState.Selected);
            Assert.True(cleared.IsNormal);
            Assert.Equal(ListViewItemState.Selected | ListViewItemState.Hot, item ^ cleared);

            var changed = (NButtonState.Hot | NButtonState.MousePressed) ^ NButtonState.Hot;
            Assert.True(changed.IsMousePressed && !changed.IsHot);
            Assert.Equal(System.Windows.Forms.ButtonState.Pushed, NButtonState.MousePressed.ToWinFormsButtonState(true));
            Assert.Equal(System.Windows.Forms.ButtonState.Normal, NButtonState.MousePressed.ToWinFormsButtonState(false));
            Assert.Equal(System.Windows.Forms.ButtonState.Inactive, (NButtonState.Disabled | NButtonState.KeyPressed).ToWinFormsButtonState(true));

            var node = TreeViewNodeState.Hot | TreeViewNodeState.HotButton | TreeViewNodeState.Expanded;
            Assert.True(node.IsHot && node.IsHotButton && node.IsExpanded && !node.IsHotText && !node.IsSelected);
        }

        [Fact]
        public void SizeStrategyReadsAndWritesWeights()
        {
            var converter = TypeDescriptor.GetConverter(typeof(ToolStripItemSizeStrategy));
            var star = (ToolStripItemSizeStrategy)converter.ConvertFromInvariantString("2*");
            Assert.Equal(new ToolStripItemSizeStrategy(2), star);
            Assert.Same(ToolStripItemSizeStrategy.Auto, converter.ConvertFromInvariantString("Auto"));
            // The plain string overload passes no culture.
            Assert.Equal(new ToolStripItemSizeStrategy(3), converter.ConvertFromString("3*"));
            Assert.Equal("2*", converter.ConvertToInvariantString(star));
            Assert.Equal("auto", converter.ConvertToInvariantString(ToolStripItemSizeStrategy.Auto));
        }
    }
}
