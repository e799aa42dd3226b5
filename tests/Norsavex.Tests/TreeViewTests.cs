using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;
using Xunit;
using TreeView = Norsavex.Windows.Forms.TreeView;

namespace Norsavex.Tests
{
	[Collection("WinForms")]
	public class TreeViewTests
	{
		public sealed class Item
		{
			public Item(string name, params Item[] children)
			{
				Name = name;
				foreach (var c in children)
				{
					c.Parent = this;
					Children.Add(c);
				}
			}

			public string Name { get; }
			public Item Parent { get; set; }
			public List<Item> Children { get; } = new List<Item>();
			public override string ToString() => Name;
		}

		/// <summary>
		/// A small source over Items: top-level items have no parent; changes are reported like the
		/// application's address book does.
		/// </summary>
		public sealed class Source : IHierarchicalSource
		{
			public readonly List<Item> Roots = new List<Item>();

			public bool LazyLoad => false;
			public bool AutoExpand => false;
			public bool CanHasChildrenQuery => false;

			public Node<object> GetPath(object node)
			{
				Node<object> path = null;
				for (var i = node as Item; i != null; i = i.Parent)
				{
					path = new Node<object>(i) + path;
				}
				return path;
			}

			public bool ShouldGetChildrenAsync(object parent) => false;
			public object[] GetChildren(object parent) => (parent == null ? Roots : ((Item)parent).Children).ToArray<object>();
			public void GetChildrenAsync(object parent, OperationCompletedHandler<object[]> completed, object userData) => throw new NotSupportedException();
			public bool HasChildren(object parent) => throw new NotSupportedException();
			public event EventHandler<HierarchicalSourceChangedEventArgs> Changed;

			public void Add(Item parent, Item child)
			{
				child.Parent = parent;
				var list = parent == null ? Roots : parent.Children;
				list.Add(child);
				Changed?.Invoke(this, HierarchicalSourceChangedEventArgs.CreateInsert(child, list.Count - 1));
			}

			public void Raise(HierarchicalSourceChangedEventArgs e) => Changed?.Invoke(this, e);
		}

		public sealed class Context : INotifyPropertyChanged
		{
			private object selected;
			public Source Source { get; } = new Source();
			public object Selected
			{
				get => selected;
				set { selected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected))); }
			}
			public event PropertyChangedEventHandler PropertyChanged;
		}

		internal sealed class XmlLayout : ILayoutDataProvider
		{
			private readonly string xml;
			public XmlLayout(string body) => xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
				+ "<?Mapping XmlNamespace=\"nwf\" ClrNamespace=\"Norsavex.Windows.Forms\" Assembly=\"Norsavex\"?>"
				+ "<?Mapping XmlNamespace=\"t\" ClrNamespace=\"Norsavex.Tests\" Assembly=\"Norsavex.Tests\"?>"
				+ "<FormBase xmlns=\"nwf\" xmlns:t=\"t\" xmlns:x=\"norsavex-xaml-extensions\">" + body + "</FormBase>";
			public Stream GetLayoutData() => new MemoryStream(Encoding.UTF8.GetBytes(xml));
		}

		private readonly Item a1 = new Item("a1");
		private readonly Item a;
		private readonly Item b = new Item("folder b");
		private readonly Context context = new Context();

		public TreeViewTests()
		{
			a = new Item("folder a", a1);
		}

		private FormBase Open(out TreeView tree)
		{
			context.Source.Roots.AddRange(new[] { a, b });
			var form = new FormBase(new XmlLayout("<TreeView x:Name=\"tree\" ItemsSource=\"{Binding Source}\" SelectedItem=\"{Binding Selected}\"/>"));
			form.AssignContext(context);
			form.ClientSize = new Size(300, 300);
			form.Show();
			Application.DoEvents();
			tree = (TreeView)form.FindChild("tree");
			return form;
		}

		private static void Click(Control control, Point point) => RemoteViewTests.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0));

		private static void Key(Control control, Keys key) => RemoteViewTests.Raise(control, "OnKeyDown", new KeyEventArgs(key));

		/// <summary>
		/// The point in the middle of a row's button column or at the start of its text.
		/// </summary>
		private static Point Row(TreeView tree, int row, bool button, int level = 0)
		{
			int buttonWidth = tree.Renderer.ButtonWidth;
			int x = 2 + level * buttonWidth + (button ? buttonWidth / 2 : buttonWidth + 3);
			return new Point(x, 2 + row * tree.ItemHeight + tree.ItemHeight / 2);
		}

		private static object ItemAt(TreeView tree, int row) => tree.HitTest(Row(tree, row, false)).Node?.Item;

		[Fact]
		public void ClickExpandsSelectsAndAddedChildShows()
		{
			using (Open(out var tree))
			{
				Assert.Equal(b, ItemAt(tree, 1));
				Click(tree, Row(tree, 0, true));
				Assert.Equal(a1, tree.HitTest(Row(tree, 1, false, 1)).Node.Item);
				Click(tree, Row(tree, 1, false, 1));
				Assert.Same(a1, context.Selected);
				var a2 = new Item("a2");
				context.Source.Add(a, a2);
				Assert.Equal(a2, tree.HitTest(Row(tree, 2, false, 1)).Node.Item);
				Assert.Equal(b, ItemAt(tree, 3));
				Click(tree, Row(tree, 0, true));
				Assert.Equal(b, ItemAt(tree, 1));
			}
		}

		[Fact]
		public void HitTestTellsButtonTextAndNowhere()
		{
			using (Open(out var tree))
			{
				var button = tree.HitTest(Row(tree, 0, true));
				Assert.Equal(TreeViewHitTestArea.Button, button.Area);
				Assert.Equal(a, button.Node.Item);
				Assert.Equal(TreeViewHitTestArea.Text, tree.HitTest(Row(tree, 0, false)).Area);
				// b has no children, so its button column is empty; nothing lies below the rows.
				Assert.Equal(TreeViewHitTestArea.None, tree.HitTest(Row(tree, 1, true)).Area);
				var below = tree.HitTest(Row(tree, 5, false));
				Assert.Equal(TreeViewHitTestArea.None, below.Area);
				Assert.Null(below.Node);
				Assert.Equal(tree.Style.FullRowSelect ? TreeViewHitTestArea.Text : TreeViewHitTestArea.None, tree.HitTest(new Point(tree.ClientSize.Width - 8, Row(tree, 0, false).Y)).Area);
			}
		}

		[Fact]
		public void KeysMoveSelectionAndOpenAndClose()
		{
			using (Open(out var tree))
			{
				Key(tree, Keys.Down);
				Assert.Same(a, context.Selected);
				Key(tree, Keys.Right);
				Assert.Equal(a1, tree.HitTest(Row(tree, 1, false, 1)).Node.Item);
				Key(tree, Keys.Right);
				Assert.Same(a1, context.Selected);
				Key(tree, Keys.Left);
				Assert.Same(a, context.Selected);
				Key(tree, Keys.Left);
				Assert.Equal(b, ItemAt(tree, 1));
			}
		}

		[Fact]
		public void SourceSelectionOpensParentAndRemovalClearsIt()
		{
			using (Open(out var tree))
			{
				context.Selected = a1;
				Assert.Same(a1, tree.SelectedItem);
				Assert.True(tree.HitTest(Row(tree, 1, false, 1)).Node.NodeState.IsSelected);
				a.Children.Remove(a1);
				context.Source.Raise(HierarchicalSourceChangedEventArgs.CreateDelete(a1));
				Assert.Null(tree.SelectedItem);
				Assert.Null(context.Selected);
				Assert.Equal(b, ItemAt(tree, 1));
			}
		}

		[Fact]
		public void ResetAndModifyFollowTheSource()
		{
			using (Open(out var tree))
			{
				var node = tree.HitTest(Row(tree, 1, false)).Node;
				int width = node.TextWidth;
				var c = new Item("folder c with a much longer name");
				context.Source.Roots[1] = c;
				context.Source.Raise(HierarchicalSourceChangedEventArgs.CreateModify(b, c));
				Assert.Equal(c, ItemAt(tree, 1));
				Assert.True(tree.HitTest(Row(tree, 1, false)).Node.TextWidth > width);
				context.Source.Roots.Remove(a);
				context.Source.Raise(HierarchicalSourceChangedEventArgs.CreateReset());
				Assert.Equal(c, ItemAt(tree, 0));
				Assert.Equal(TreeViewHitTestArea.None, tree.HitTest(Row(tree, 1, false)).Area);
			}
		}
	}
}
