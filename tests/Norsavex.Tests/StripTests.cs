using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norsavex.Collections.Generic;
using Norsavex.Windows.Forms;
using Xunit;
using ContextMenu = Norsavex.Windows.Forms.ContextMenu;
using Menu = Norsavex.Windows.Forms.Menu;
using MenuItem = Norsavex.Windows.Forms.MenuItem;
using StatusBar = Norsavex.Windows.Forms.StatusBar;
using ToolBar = Norsavex.Windows.Forms.ToolBar;

namespace Norsavex.Tests
{
	[Collection("WinForms")]
	public class StripTests
	{
		public static CommandKey Open { get; } = new CommandKey("Open", Keys.Control | Keys.O);
		public static CommandKey Save { get; } = new CommandKey("Save", Keys.Control | Keys.S);

		private const string Layout =
			"<Menu x:Name=\"menu\"><MenuItem Text=\"File\"><MenuItem Command=\"{Command t:StripTests.Open}\"/><MenuItem Command=\"{Command t:StripTests.Save}\"/></MenuItem></Menu>"
			+ "<ToolBar x:Name=\"bar\" GripStyle=\"Hidden\"><ButtonItem DisplayStyle=\"Text\" Command=\"{Command t:StripTests.Open}\"/>"
			+ "<DropButtonItem Text=\"More\" DisplayStyle=\"Text\"><MenuItem Command=\"{Command t:StripTests.Save}\"/></DropButtonItem>"
			+ "<SplitButtonItem DisplayStyle=\"Text\" Command=\"{Command t:StripTests.Save}\"/><SeparatorItem/><ComboBoxItem SizeStrategy=\"1*\"/></ToolBar>"
			+ "<StatusBar x:Name=\"status\"><LabelItem Text=\"Ready\" SizeStrategy=\"2*\"/><LabelItem Text=\"Online\" SizeStrategy=\"1*\"/><LabelItem Text=\"x\"/></StatusBar>";

		private readonly List<string> ran = new List<string>();
		private FormBase form;
		private ICommandControllerManager commands;

		private FormBase OpenForm()
		{
			form = new FormBase(new TreeViewTests.XmlLayout(Layout));
			commands = form.GetService<ICommandControllerManager>();
			commands.InitCommandController(Open, p => ran.Add("open"), true);
			commands.InitCommandController(Save, p => ran.Add("save"), false);
			form.ClientSize = new Size(500, 300);
			form.Show();
			Application.DoEvents();
			return form;
		}

		private T Find<T>(string name) => (T)form.FindChild(name);

		[Fact]
		public void ItemsFollowTheirCommandAndClicksRunIt()
		{
			using (OpenForm())
			{
				var file = (MenuItem)Find<Menu>("menu").Items[0];
				var bar = Find<ToolBar>("bar").Items;
				var button = (ButtonItem)bar[0];
				var split = (SplitButtonItem)bar[2];
				Assert.Equal("Open", button.Text);
				Assert.True(button.Enabled);
				Assert.True(file.DropDownItems[0].Enabled);
				Assert.False(file.DropDownItems[1].Enabled);
				Assert.False(split.Enabled);
				Assert.False(((DropButtonItem)bar[1]).DropDownItems[0].Enabled);

				commands[Save].IsReady = true;
				commands[Open].Text = "Open file";
				Assert.True(split.Enabled);
				Assert.Equal("Open file", file.DropDownItems[0].Text);
				Assert.Equal("Open file", button.Text);

				button.PerformClick();
				file.DropDownItems[1].PerformClick();
				split.PerformButtonClick();
				Assert.Equal(new[] { "open", "save", "save" }, ran);
			}
		}

		[Fact]
		public void ShortcutRunsItsCommandOnlyWhenReady()
		{
			using (OpenForm())
			{
				var bar = Find<ToolBar>("bar");
				Assert.False(bar.ProcessShortcut(Keys.Control | Keys.S));
				Assert.True(bar.ProcessShortcut(Keys.Control | Keys.O));
				Assert.False(bar.ProcessShortcut(Keys.Control | Keys.Q));
				Assert.Equal(new[] { "open" }, ran);
			}
		}

		[Fact]
		public void StripsShareTheSpareWidthByWeight()
		{
			using (OpenForm())
			{
				var status = Find<StatusBar>("status");
				status.PerformLayout();
				var labels = status.Items.Cast<ToolStripItem>().ToArray();
				int fixedWidth = labels.Sum(l => l.GetPreferredSize(Size.Empty).Width + l.Margin.Horizontal);
				int unit = (status.Width - status.Padding.Horizontal - fixedWidth) / 3;
				Assert.True(unit > 0);
				Assert.Equal(labels[0].GetPreferredSize(Size.Empty).Width + 2 * unit, labels[0].Width);
				Assert.Equal(labels[1].GetPreferredSize(Size.Empty).Width + unit, labels[1].Width);
				Assert.Equal(labels[2].GetPreferredSize(Size.Empty).Width, labels[2].Width);

				var bar = Find<ToolBar>("bar");
				bar.PerformLayout();
				var combo = bar.Items[4];
				Assert.True(combo.Width > combo.GetPreferredSize(Size.Empty).Width);
				// The bar keeps room for its overflow button only while something overflows.
				Assert.Equal(bar.Width - bar.Padding.Horizontal - (bar.OverflowButton.Visible ? 16 : 0), combo.Bounds.Right + combo.Margin.Right);
				// An item's margins come on top of its width.
				var open = bar.Items[0];
				open.Margin = new Padding(3, 1, 3, 2);
				bar.PerformLayout();
				Assert.Equal(open.GetPreferredSize(Size.Empty).Width, open.Width);
				Assert.Equal(bar.Width - bar.Padding.Horizontal - (bar.OverflowButton.Visible ? 16 : 0), combo.Bounds.Right + combo.Margin.Right);
			}
		}

		[Fact]
		public void ItemsSourceMakesItemsAndFollowsTheList()
		{
			using (OpenForm())
			{
				var bar = Find<ToolBar>("bar");
				var source = new ButtonItemSource("Go", null, Keys.F5, s => { ran.Add("go"); return true; });
				var list = new ObservableList<ItemSource> { source, new SeparatorItemSource(), new MenuItemSource("not on a tool bar", s => true) };
				bar.ItemsSource = list;
				Assert.Equal(2, bar.Items.Count);
				using (var menu = new ContextMenu { ItemsSource = list })
				{
					Assert.Equal(new[] { typeof(SeparatorItem), typeof(MenuItem) }, menu.Items.Cast<object>().Select(i => i.GetType()));
				}
				var button = (ButtonItem)bar.Items[0];
				Assert.Equal("Go", button.Text);
				Assert.True(bar.ProcessShortcut(Keys.F5));
				source.Enabled = false;
				Assert.False(button.Enabled);
				list.Add(new LabelItemSource("Label"));
				Assert.Equal("Label", bar.Items[2].Text);
				list.Remove(source);
				Assert.Equal(2, bar.Items.Count);
				Assert.Equal(new[] { "go" }, ran);
			}
		}
	}
}
