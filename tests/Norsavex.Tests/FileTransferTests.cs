using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norsavex.RCI;
using Norsavex.RCI.FileTransfer;
using Norsavex.RCI.Stubs;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;
using Xunit;
using DialogResult = System.Windows.Forms.DialogResult;
using ListView = Norsavex.Windows.Forms.ListView;

namespace Norsavex.Tests
{
	/// <summary>
	/// The file transfer window against the stand-in, whose remote machine serves a temporary
	/// folder; the local pane shows another.
	/// </summary>
	public class FileTransferTests
	{
		sealed class Session : IDisposable
		{
			public readonly string LocalDir = NewDir(), RemoteDir = NewDir();
			public readonly RciClient Client;
			public readonly List<string> Asked = new List<string>();
			public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
			public string Name;

			public Session()
			{
				File.WriteAllText(Path.Combine(RemoteDir, "a.txt"), "remote a");
				Directory.CreateDirectory(Path.Combine(RemoteDir, "sub"));
				File.WriteAllText(Path.Combine(RemoteDir, "sub", "b.txt"), "remote b");
				File.WriteAllBytes(Path.Combine(LocalDir, "up.bin"), Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray());
				Client = new RciClient(new RciServer(0) { RemoteFolder = RemoteDir });
				Client.Context.RemoteIdentificator = Client.Server.RemoteId;
				Client.Context.RemotePassword = Client.Server.RemotePassword;
				RciClient.Command(Application.OpenForms.OfType<ConnectionForm>().Single(), AppCommands.FileTransfer).Run(null);
				RciClient.Pump(() => Context != null && Context.Remote.Items.Count == 2);
				Context.Ask = (owner, text, buttons) =>
				{
					Asked.Add(text);
					return Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
				};
				Context.AskName = (caption, name) => Name;
				Context.Local.Load(LocalDir);
				RciClient.Pump(() => Context.Local.Path == LocalDir);
			}

			public FileTransferFormContext Context => Client.App.FileTransfer;
			public FileTransferForm Form => Application.OpenForms.OfType<FileTransferForm>().Single();

			/// <summary>
			/// Gives the pane's list view the focus, as a click would.
			/// </summary>
			public ListView Focus(FileTransferPanel panel)
			{
				var list = (ListView)Form.Controls.Find(panel == Context.Local ? "local" : "remote", true).Single();
				list.Focus();
				return list;
			}

			/// <summary>
			/// Selects the rows named in the pane's list view, as a click would.
			/// </summary>
			public void Select(FileTransferPanel panel, params string[] names)
			{
				var list = Focus(panel);
				// The rows named lie next to each other.
				var indices = names.Select(n => panel.Items.ToList().FindIndex(e => Path.GetFileName(e.Path) == n)).ToArray();
				list.SelectItems(new Range(indices.Min(), indices.Max()));
				Assert.Equal(names, panel.Selected.Select(e => Path.GetFileName(e.Path)));
				Assert.Same(panel, Context.Active);
			}

			public void Run(CommandKey key)
			{
				RciClient.Command(Form, key).Run(null);
				RciClient.Pump(() => !Context.Local.IsLoading && !Context.Remote.IsLoading);
			}

			public void Dispose()
			{
				Client.Dispose();
				Directory.Delete(LocalDir, true);
				Directory.Delete(RemoteDir, true);
			}
		}

		static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ft " + Guid.NewGuid())).FullName;

		static string[] Names(FileTransferPanel panel) => panel.Items.Select(e => e.Name + e.Description).ToArray();

		[Fact]
		public void PanesListBothMachinesAndBrowseFolders()
		{
			using (var s = new Session())
			{
				Assert.Equal(new[] { "a.txt", "sub" + RESX.FolderType }, Names(s.Context.Remote));
				Assert.Equal(new[] { "..", "up.bin" }, Names(s.Context.Local));
				var list = s.Focus(s.Context.Remote);
				Assert.Equal(2, list.ItemsCount);
				var modified = list.Columns.ElementAt(3);
				string Modified(DirectoryEntry e) => modified.Format(typeof(DirectoryEntry).GetProperty(modified.Member).GetValue(e));
				Assert.Equal(new[] { true, false }, s.Context.Local.Items.Select(e => Modified(e) == "").ToArray());
				s.Context.Remote.Open(s.Context.Remote.Items[1]);
				RciClient.Pump(() => s.Context.Remote.Path == "/sub");
				Assert.Equal("sub", s.Form.Controls.Find("remotePath", true).Single().Text);
				Assert.Equal(new[] { "..", "b.txt" }, Names(s.Context.Remote));
				Assert.Equal("8 B", s.Context.Remote.Items[1].StringSize);
				s.Context.Remote.Open(DirectoryEntry.Parent);
				RciClient.Pump(() => s.Context.Remote.Path == "/");
				s.Context.Remote.Load("/../..");
				RciClient.Pump(() => s.Asked.Count == 1);
				Assert.Equal("/", s.Context.Remote.Path);
			}
		}

		[Fact]
		public void CopySendsFilesAndFoldersBothWays()
		{
			using (var s = new Session())
			{
				s.Select(s.Context.Local, "up.bin");
				s.Run(AppCommands.Copy);
				Assert.Equal(File.ReadAllBytes(Path.Combine(s.LocalDir, "up.bin")), File.ReadAllBytes(Path.Combine(s.RemoteDir, "up.bin")));
				Assert.Contains("up.bin", Names(s.Context.Remote));

				s.Select(s.Context.Remote, "a.txt", "sub");
				s.Run(AppCommands.Copy);
				Assert.Equal("remote a", File.ReadAllText(Path.Combine(s.LocalDir, "a.txt")));
				Assert.Equal("remote b", File.ReadAllText(Path.Combine(s.LocalDir, "sub", "b.txt")));
				Assert.Empty(s.Asked);
			}
		}

		[Fact]
		public void ExistingTargetAsksOverwriteAndTheAnswerCounts()
		{
			using (var s = new Session())
			{
				File.WriteAllText(Path.Combine(s.LocalDir, "a.txt"), "local a");
				File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(s.LocalDir, "sub")).FullName, "b.txt"), "local b");
				s.Context.OnRefresh(null, EventArgs.Empty);
				RciClient.Pump(() => Names(s.Context.Local).Contains("a.txt"));
				s.Select(s.Context.Remote, "a.txt");
				s.Answers.Enqueue(DialogResult.No);
				s.Run(AppCommands.Copy);
				Assert.StartsWith(RESX.OverWriteQuestion, s.Asked.Single());
				Assert.Equal("local a", File.ReadAllText(Path.Combine(s.LocalDir, "a.txt")));
				s.Select(s.Context.Remote, "a.txt");
				s.Answers.Enqueue(DialogResult.Yes);
				s.Run(AppCommands.Copy);
				Assert.Equal(2, s.Asked.Count);
				Assert.Equal("remote a", File.ReadAllText(Path.Combine(s.LocalDir, "a.txt")));

				// A folder moved onto one of the same name asks for each file in it.
				s.Select(s.Context.Remote, "sub");
				s.Answers.Enqueue(DialogResult.No);
				s.Run(AppCommands.Move);
				Assert.StartsWith(RESX.OverWriteQuestion, s.Asked[2]);
				Assert.Equal("local b", File.ReadAllText(Path.Combine(s.LocalDir, "sub", "b.txt")));
				Assert.True(File.Exists(Path.Combine(s.RemoteDir, "sub", "b.txt")));
			}
		}

		[Fact]
		public void CancelStopsALargeCopyHalfWayAndLeavesNoPart()
		{
			using (var s = new Session())
			{
				File.WriteAllBytes(Path.Combine(s.LocalDir, "big.bin"), new byte[48 << 20]);
				s.Context.Local.Refresh();
				RciClient.Pump(() => Names(s.Context.Local).Contains("big.bin"));
				s.Select(s.Context.Local, "big.bin");
				var seen = 0;
				var timer = new System.Windows.Forms.Timer { Interval = 10 };
				timer.Tick += (o, e) =>
				{
					var form = Application.OpenForms.OfType<FileTransferProgressForm>().FirstOrDefault();
					var bar = form?.Controls.Find("progress", true).OfType<Norsavex.Windows.Forms.ProgressBar>().Single();
					if (bar != null && bar.Value > 0 && bar.Value < 90)
					{
						timer.Stop();
						seen = bar.Value;
						form.GetService<ICommandControllerManager>()[AppCommands.Cancel].Run(null);
					}
				};
				timer.Start();
				s.Run(AppCommands.Copy);
				timer.Dispose();
				Assert.InRange(seen, 1, 89);
				RciClient.Pump(() => !File.Exists(Path.Combine(s.RemoteDir, "big.bin")));
			}
		}

		[Fact]
		public void RemoteFolderIsCreatedRenamedAndDeleted()
		{
			using (var s = new Session())
			{
				// The commands act on the pane the user is in, not on the one selected last.
				s.Select(s.Context.Local, "up.bin");
				s.Focus(s.Context.Remote);
				s.Name = "made";
				s.Run(AppCommands.Create);
				RciClient.Pump(() => Names(s.Context.Remote).Contains("made" + RESX.FolderType));
				Assert.True(Directory.Exists(Path.Combine(s.RemoteDir, "made")));

				s.Run(AppCommands.Create);
				Assert.Equal(RESX.FolderAlreadyExistErrorMessage, s.Asked.Single());

				s.Select(s.Context.Remote, "made");
				s.Name = "renamed";
				s.Run(AppCommands.Rename);
				RciClient.Pump(() => Names(s.Context.Remote).Contains("renamed" + RESX.FolderType));
				Assert.False(Directory.Exists(Path.Combine(s.RemoteDir, "made")));

				s.Select(s.Context.Remote, "renamed");
				s.Run(AppCommands.Delete);
				RciClient.Pump(() => !Names(s.Context.Remote).Contains("renamed" + RESX.FolderType));
				Assert.False(Directory.Exists(Path.Combine(s.RemoteDir, "renamed")));
				Assert.Single(s.Asked);
			}
		}

		[Fact]
		public void MoveTakesTheFileAwayFromTheSource()
		{
			using (var s = new Session())
			{
				var bytes = File.ReadAllBytes(Path.Combine(s.LocalDir, "up.bin"));
				s.Select(s.Context.Local, "up.bin");
				s.Run(AppCommands.Move);
				Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(s.RemoteDir, "up.bin")));
				Assert.False(File.Exists(Path.Combine(s.LocalDir, "up.bin")));
				Assert.Equal(new[] { ".." }, Names(s.Context.Local));
			}
		}

		[Fact]
		public void DisconnectClosesTheWindow()
		{
			using (var s = new Session())
			{
				var form = s.Form;
				s.Context.OnDisconnect(null, EventArgs.Empty);
				Application.DoEvents();
				Assert.True(form.IsDisposed);
				Assert.Null(s.Client.App.FileTransfer);
			}
		}
	}
}
