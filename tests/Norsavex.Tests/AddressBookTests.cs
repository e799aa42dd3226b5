using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.RCI;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;
using Xunit;
using Message = Norsavex.RCI.Protocol.Message;
using TreeView = Norsavex.Windows.Forms.TreeView;

namespace Norsavex.Tests
{
	/// <summary>
	/// The address book of the connection window, driven through its commands, dialogs and tree.
	/// The book (App.AppData, in the tests' own folder) lives through the whole run, so each test
	/// removes what it adds.
	/// </summary>
	public class AddressBookTests : IDisposable
	{
		// The tests move the mouse; it goes back for the tests after them.
		readonly Point mouse = Cursor.Position;

		public void Dispose() => Cursor.Position = mouse;

		static void Folder(string name) => RciClient.OnDialog<AddressFolderForm>(f =>
		{
			RciClient.Type(f, "name", name);
			RciClient.Ok(f);
		});

		static void Contact(string id, string name, Action<bool> readyWithoutId = null) => RciClient.OnDialog<AddressContactForm>(f =>
		{
			var ok = RciClient.Command(f, DialogCommands.Ok);
			RciClient.Type(f, "name", name);
			if (id != null)
			{
				RciClient.Type(f, "id", "");
				readyWithoutId?.Invoke(ok.IsReady);
				RciClient.Type(f, "id", id);
			}
			RciClient.Ok(f);
		});

		/// <summary>
		/// Puts the mouse on item's row of the address tree; returns that row's tree node.
		/// </summary>
		static TreeViewNode PointAt(TreeView tree, object item)
		{
			Application.DoEvents();
			for (var y = 0; y < tree.Height; y += 2)
				for (var x = 0; x < tree.Width; x += 4)
				{
					var info = tree.HitTest(new Point(x, y));
					if (info.Area == TreeViewHitTestArea.Text && info.Node.Item == item)
					{
						Cursor.Position = tree.PointToScreen(new Point(x, y));
						Assert.Equal(new Point(x, y), tree.PointToClient(Control.MousePosition));
						return (TreeViewNode)info.Node;
					}
				}
			throw new InvalidOperationException(item + " isn't shown");
		}

		static string Describe(Node node) => node is Folder folder
			? node.Name + "[" + string.Join(",", folder.Items.Select(Describe)) + "]"
			: node.Name + "=" + ((Contact)node).Id + "/" + ((Contact)node).Password;

		[Fact]
		public void FoldersAndContactsAreAddedEditedDeletedAndKept()
		{
			int before;
			string left;
			using (var c = new RciClient())
			{
				var x = c.Context;
				var book = x.AddressBook;
				before = book.Items.Count();
				x.SelectedNode = null;
				Folder("Work");
				x.OnAddFolder(null, EventArgs.Empty);
				var work = (Folder)x.SelectedNode;
				Assert.Same(book, work.Owner);

				bool? ready = null;
				Contact(c.Server.RemoteId.ToString(), "Remote", r => ready = r);
				x.OnAddContact(null, EventArgs.Empty);
				var remote = (Contact)x.SelectedNode;
				Assert.False(ready);
				Assert.Same(work, remote.Owner);
				// The stand-in reports the remote machine online.
				RciClient.Pump(() => remote.Online);

				x.SelectedNode = null;
				Contact("5", "Other");
				x.OnAddContact(null, EventArgs.Empty);
				var other = (Contact)x.SelectedNode;
				Assert.Same(book, other.Owner);
				Assert.False(other.Online);

				RciClient.OnDialog<AddressContactForm>(f =>
				{
					RciClient.Type(f, "id", "6");
					RciClient.Ok(f);
				});
				x.OnNodeEdit(null, EventArgs.Empty);
				Assert.Equal(6, other.Id);

				// Selecting a contact fills the remote fields; the current remote is offered as a
				// contact only while it isn't in the book.
				x.RemotePassword = "old";
				x.SelectedNode = remote;
				Assert.Equal(c.Server.RemoteId, x.RemoteIdentificator);
				Assert.Equal(string.Empty, x.RemotePassword);
				Assert.False(x.CanAddContactEx);
				x.RemoteIdentificator = 7;
				x.RemotePassword = "pw7";
				x.SelectedNode = null;
				Assert.True(x.CanAddContactEx);
				Contact(null, "Seven");
				x.GetType().GetMethod("OnAddContactEx", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(x, new object[] { null, EventArgs.Empty });
				var seven = (Contact)x.SelectedNode;
				Assert.Equal("Seven=7/pw7", Describe(seven));
				Assert.False(x.CanAddContactEx);

				// Deleting the folder takes its contacts along.
				x.SelectedNode = work;
				x.OnNodeDelete(null, EventArgs.Empty);
				Assert.Null(book.Find(c.Server.RemoteId));
				left = Describe(book);
			}

			// The book is read once per process; forgetting it makes the next App start as after a restart.
			typeof(AddressBook).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			using (var c = new RciClient())
			{
				var x = c.Context;
				Assert.Equal(left, Describe(x.AddressBook));
				Assert.True(File.Exists(Path.Combine(App.AppData, "address-book.json.backup")));
				var tree = c.Find<TreeView>("addressBook");
				foreach (var node in x.AddressBook.Items.Skip(before).ToArray())
				{
					// Shown in the tree, and deleted from there.
					tree.SelectedItem = PointAt(tree, node).Item;
					x.OnNodeDelete(null, EventArgs.Empty);
				}
				Assert.Equal(before, x.AddressBook.Items.Count());
			}
		}

		[Fact]
		public void DraggingAContactIntoAFolderMovesIt()
		{
			using (var c = new RciClient())
			{
				var x = c.Context;
				x.SelectedNode = null;
				Folder("Target");
				x.OnAddFolder(null, EventArgs.Empty);
				var folder = (Folder)x.SelectedNode;
				x.SelectedNode = null;
				Contact("8", "Dragged");
				x.OnAddContact(null, EventArgs.Empty);
				var contact = x.SelectedNode;

				// The drag carries the pressed row's tree node, as the tree's MouseMove hands it to DoDragDrop.
				var tree = c.Find<TreeView>("addressBook");
				var dragged = new DataObject(PointAt(tree, contact));
				var folderRow = PointAt(tree, folder);
				var drag = new DragEventArgs(dragged, 0, 0, 0, DragDropEffects.Move, DragDropEffects.None);
				RemoteViewTests.Raise(tree, "OnDragOver", drag);
				Assert.Equal(DragDropEffects.Move, drag.Effect);
				// The button is up with the mouse over the tree: the drop goes ahead.
				var query = new QueryContinueDragEventArgs(0, false, DragAction.Continue);
				RemoteViewTests.Raise(tree, "OnQueryContinueDrag", query);
				Assert.Equal(DragAction.Drop, query.Action);
				RemoteViewTests.Raise(tree, "OnDragDrop", drag);
				Assert.Same(folder, contact.Owner);
				var saved = new Folder();
				saved.LoadData(NodeData.FromFile(Path.Combine(App.AppData, "address-book.json")));
				Assert.Contains("Target[Dragged=8/]", Describe(saved));

				// Neither onto its own folder again, nor a folder into its own contents.
				drag = new DragEventArgs(new DataObject(PointAt(tree, contact)), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
				folderRow = PointAt(tree, folder);
				RemoteViewTests.Raise(tree, "OnDragOver", drag);
				Assert.Equal(DragDropEffects.None, drag.Effect);
				drag = new DragEventArgs(new DataObject(folderRow), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
				PointAt(tree, contact);
				RemoteViewTests.Raise(tree, "OnDragOver", drag);
				Assert.Equal(DragDropEffects.None, drag.Effect);

				x.SelectedNode = folder;
				x.OnNodeDelete(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void DoubleClickingAContactConnects()
		{
			using (var c = new RciClient())
			{
				var x = c.Context;
				x.SelectedNode = null;
				RciClient.OnDialog<AddressContactForm>(f =>
				{
					RciClient.Type(f, "id", c.Server.RemoteId.ToString());
					// Typed into the box's edit field.
					f.Controls.Find("password", true).Single().Controls[0].Text = c.Server.RemotePassword;
					RciClient.Type(f, "name", "Remote");
					RciClient.Ok(f);
				});
				x.OnAddContact(null, EventArgs.Empty);
				var contact = x.SelectedNode;
				x.RemoteIdentificator = null;

				var tree = c.Find<TreeView>("addressBook");
				PointAt(tree, contact);
				RemoteViewTests.Raise(tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				Assert.Equal(c.Server.RemoteId, x.RemoteIdentificator);
				// The stand-in accepts the stored password and the session's window opens.
				RciClient.Pump(() => Application.OpenForms.OfType<ViewForm>().Any(v => v.Visible));
				var view = Application.OpenForms.OfType<ViewForm>().Single();
				Assert.EndsWith(new IdentifierFormatter().Format(c.Server.RemoteId), view.Text);
				view.RemoteControl = false;
				view.Close();

				x.SelectedNode = contact;
				x.OnNodeDelete(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void TheRemoteIdIsAddedBesideAnEditedContactAndEveryCopyGoesOnline()
		{
			using (var c = new RciClient())
			{
				var x = c.Context;
				var id = c.Server.RemoteId;
				x.SelectedNode = null;
				Folder("Copies");
				x.OnAddFolder(null, EventArgs.Empty);
				var folder = (Folder)x.SelectedNode;
				Contact(id.ToString(), "First");
				x.OnAddContact(null, EventArgs.Empty);
				Assert.False(x.CanAddContactEx);

				// Once the selected contact's ID is edited, the remote ID it left is offered again,
				// and added beside it.
				RciClient.OnDialog<AddressContactForm>(f =>
				{
					RciClient.Type(f, "id", "9");
					RciClient.Ok(f);
				});
				x.OnNodeEdit(null, EventArgs.Empty);
				Assert.True(x.CanAddContactEx);
				Contact(null, "Second");
				x.GetType().GetMethod("OnAddContactEx", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(x, new object[] { null, EventArgs.Empty });
				Assert.Equal($"Copies[First=9/,Second={id}/]", Describe(folder));

				// The same ID once more: the later copy gets the presence too.
				x.SelectedNode = folder;
				Contact(id.ToString(), "Third");
				x.OnAddContact(null, EventArgs.Empty);
				var third = (Contact)x.SelectedNode;
				RciClient.Pump(() => third.Online);

				x.SelectedNode = folder;
				x.OnNodeDelete(null, EventArgs.Empty);
			}
		}

		[Fact]
		public void WatchedIdsCrossTheWireAndBadCountsAreRejected()
		{
			var data = new WatchContacts(new[] { 5, 6 }, true).ToArray();
			var back = (WatchContacts)Message.FromArray(data, 0, data.Length);
			Assert.Equal(new[] { 5, 6 }, back.Ids);
			Assert.True(back.Added);
			// The count (after the type and the flag) claims more IDs than the body holds.
			data[2] = 0xFF;
			Assert.Throws<InvalidDataException>(() => Message.FromArray(data, 0, data.Length));
		}
	}
}
