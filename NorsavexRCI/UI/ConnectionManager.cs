/*
 * Owns a connection form and a reconnect form, builds the connection form's context at
 * construction and routes connection info, password, status and license updates into that context.
 * A recent-identifier history lives in a UTF-8 text file under the user's application data folder,
 * one identifier per line, keeping at most six entries. Reconnect builds the reconnect context on
 * first use and resets it on every call; its Reconnected callback hides the reconnect form and
 * shows the connection form again. Dispose releases both forms.
 */
using Norsavex.RCI.Configuration;
using Norsavex.RCI.Protocol;
using Norsavex.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Norsavex.RCI.UI
{
	internal class ConnectionManager : IDisposable
	{
		private const int HistoryMaxLength = 6;

		public ConnectionManager(
			CommandLineArguments cmd,
			Options config,
			Action<Message> connect,
			Action exit,
			Action<int[], bool> addressBookChanged,
			UIOptions uiOptions)
		{
			this.cmd = cmd;
			this.config = config;
			this.sendMessage = connect;
			this.exit = exit;
			this.addressBookChanged = addressBookChanged;
			this.uiOptions = uiOptions;

			cForm = new ConnectionForm();
			rForm = new ReconnectForm();

			// cForm must already exist because the context is bound to it, and the history file is
			// read from disk at this point.
			cFormCtx = CreateConnectionFormContext();
		}

		~ConnectionManager()
		{
			// The finalizer passes false, so the forms are left alone.
			Dispose(false);
		}
		public bool HasRemoteIdentificator => cFormCtx.RemoteIdentificator.HasValue;

		internal ConnectionFormContext ConnectionFormContext
		{
			get
			{
				return cFormCtx;
			}
		} // ConnectionFormContext

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The field is cleared while using disposes the old form, so a second Dispose
				// finds null and using skips it.
				using (cForm)
				{
					cForm = null;
				}

				using (rForm)
				{
					rForm = null;
				}
			}
		} // Dispose

		public void AddToHistory(int identificator)
		{
			// Distinct keeps the first occurrence, so re-adding an identifier keeps its old
			// position: history 1,2,3 plus 2 stays 1,2,3.
			var history = GetHistory().Concat(new[] { identificator }).Distinct().ToArray();
			// Only the newest six are written: with 8 entries first is 2, writing indices 2 to 7;
			// with 4 entries first is -2 and is clamped to 0.
			var first = history.Length - HistoryMaxLength;
			if (first < 0)
			{
				first = 0;
			}

			// The file is overwritten, not appended to, and its directory is created first if
			// needed.
			using (var output = new StreamWriter(GetHistoryPath(true), false, Encoding.UTF8))
			{
				while (first < history.Length)
				{
					var item = history[first++];
					output.WriteLine(item);
				}
			}
		} // AddToHistory

		public int[] GetHistory()
		{
			var path = GetHistoryPath(false);
			if (File.Exists(path))
			{
				var result = new List<int>();
				using (var input = new StreamReader(path, Encoding.UTF8))
				{
					while (!input.EndOfStream)
					{
						// Lines that fail to parse are skipped silently.
						if (Tools.TryParseIdentifier(input.ReadLine(), out var identificator))
						{
							result.Add(identificator);
						}
					}
				}

				return result.Distinct().ToArray();
			}

			// A missing file yields an empty history.
			return Array.Empty<int>();
		} // GetHistory

		public void Hide()
		{
			cForm.Hide();
		}

		public void Reconnect(Func<Task<bool>> impl)
		{
			// The context is built once, so the impl passed on later calls is not used.
			if (rFormCtx == null)
			{
				var commandControllerManager = rForm.GetService<ICommandControllerManager>();
				rFormCtx = new ReconnectFormContext(config.Timeouts, commandControllerManager, rForm, impl, exit, Reconnected);
				rForm.AssignContext(rFormCtx);
			}

			rFormCtx.Reset();

			rForm.Show();
		} // Reconnect

		private void Reconnected()
		{
			rForm.Hide();
			Show();
		} // Reconnected

		public void UpdateAvailable()
		{
			cFormCtx.CanUpdate = true;
		} // UpdateAvailable

		public void SetConnectedStatusMessage(string message)
		{
		} // SetConnectedStatusMessage

		public void SetConnectionInfo(ConnectionInfo info)
		{
			// A null info clears both the identifier and the license info.
			ConnectionFormContext.Identificator = info?.Id;
			ConnectionFormContext.LicenseInfo = info?.License;
		} // SetConnectionInfo

		public void SetPassword(PasswordChanged message)
		{
			// Kinds other than Session and Permanent are ignored.
			switch (message.Kind)
			{
				case PasswordKind.Session:
					ConnectionFormContext.Password = message.Value;
					break;
				case PasswordKind.Permanent:
					ConnectionFormContext.PermanentPassword = message.Value;
					break;
			}
		} // SetPassword

		public void SetStatus(string status)
		{
			ConnectionFormContext.RemoteControlStatus = status;
		} // SetStatus

		public void Show(int? remote = null)
		{
			// Without a value, the remote identifier already set is kept.
			if (remote.HasValue)
			{
				ConnectionFormContext.RemoteIdentificator = remote;
			}

			cForm.Show();
		} // Show

		private ConnectionFormContext CreateConnectionFormContext()
		{
			var result = new ConnectionFormContext(cmd, config, cForm, sendMessage, GetHistory(), addressBookChanged, uiOptions);
			cForm.AssignContext(result);
			return result;
		} // CreateConnectionFormContext

		private readonly Action<Message> sendMessage;
		private readonly Action<int[], bool> addressBookChanged;
		private readonly Action exit;
		private ConnectionFormContext cFormCtx;
		private ConnectionForm cForm;
		private ReconnectFormContext rFormCtx;
		private ReconnectForm rForm;
		private readonly Options config;
		private readonly CommandLineArguments cmd;
		private readonly UIOptions uiOptions;

		public void ShowLicenseInfo(ResponseLicenseInfo rli)
		{
			cFormCtx.ShowLicenseInfo(rli);
		} // ShowLicenseInfo

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private static string GetHistoryPath(bool createIfNeeded)
		{
			// The directory is created only for writing; a reader with no directory just finds no
			// file.
			var result = HistoryPath;
			if (createIfNeeded)
			{
				var directory = Path.GetDirectoryName(result);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			return result;
		} // GetHistoryPath

		private static string HistoryPath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Norsavex.RCI.Client", "History.txt");
	}
}
