using System;
using System.IO;
using System.Linq;
using Norsavex.RCI;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;
using Xunit;

namespace Norsavex.Tests
{
	/// <summary>
	/// The address book of the connection window, driven through its commands and dialogs. The
	/// book (App.AppData) is one for the whole run, so each test removes what it adds.
	/// </summary>
	public class AddressBookTests
	{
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

		static string Describe(Node node) => node is Folder folder
			? node.Name + "[" + string.Join(",", folder.Items.Select(Describe)) + "]"
			: node.Name + "=" + ((Contact)node).Id + "/" + ((Contact)node).Password;

		[Fact]
		public void FoldersAndContactsAreAddedEditedDeletedAndKept()
		{
			using (var c = new RciClient())
			{
				var x = c.Context;
				var book = x.AddressBook;
				var before = book.Items.Count();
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

				// Deleting the folder takes its contacts along; the file holds the book as left.
				x.SelectedNode = work;
				x.OnNodeDelete(null, EventArgs.Empty);
				Assert.Null(book.Find(c.Server.RemoteId));
				var file = Path.Combine(App.AppData, "address-book.json");
				var loaded = new Folder();
				loaded.LoadData(NodeData.FromFile(file));
				Assert.Equal(Describe(book), Describe(loaded));

				foreach (var node in new Node[] { other, seven })
				{
					x.SelectedNode = node;
					x.OnNodeDelete(null, EventArgs.Empty);
				}
				Assert.Equal(before, book.Items.Count());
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
