using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norsavex.RCI.Configuration;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.UI;
using Message = Norsavex.RCI.Protocol.Message;

namespace Norsavex.RCI
{
	/// <summary>
	/// The running client: connects to the server from the options, registers with the machine's
	/// fingerprint, hands every incoming message to the ConnectionManager on the UI thread and
	/// keeps the tray icon that brings the hidden connection window back. Create it on the UI
	/// thread.
	/// </summary>
	internal sealed partial class App : IDisposable
	{
		/// <summary>
		/// The per-user data folder (address book, window state); created on first use.
		/// </summary>
		public static string AppData { get; } = CreateAppData();

		private readonly IConnectionFactory factory;
		private readonly Task<string> fingerprint;
		private readonly Control invoker = new Control();
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private readonly NotifyIcon notifyIcon;
		private IConnection connection;

		public App(CommandLineArguments cmd, Options options, UIOptions uiOptions, IConnectionFactory factory, Func<string> fingerprint)
		{
			this.factory = factory;
			// The fingerprint may wait for a network adapter, so it is computed off the UI thread.
			this.fingerprint = Task.Run(fingerprint);
			invoker.CreateControl();

			Manager = new ConnectionManager(cmd, options, Send, Exit, WatchContacts, uiOptions);

			TrayMenu = new ContextMenuStrip();
			TrayMenu.Items.Add(RESX.NotifyContextMenuShowConnectForm, null, (s, e) => ShowConnectionForm());
			TrayMenu.Items.Add(RESX.NotifyContextMenuExit, null, (s, e) => Exit());
			notifyIcon = new NotifyIcon
			{
				Icon = RESX.NotifyIcon,
				Text = RESX.AppCaption,
				ContextMenuStrip = TrayMenu,
			};
			notifyIcon.DoubleClick += (s, e) => ShowConnectionForm();
			notifyIcon.Visible = true;
		}

		public ConnectionManager Manager { get; }

		/// <summary>
		/// The tray icon's menu: show the connection window, and exit.
		/// </summary>
		public ContextMenuStrip TrayMenu { get; }

		/// <summary>
		/// Shows the connection window and connects; a failed first attempt goes to the reconnect
		/// window.
		/// </summary>
		public void Start()
		{
			Manager.Show();
			ConnectAsync().ContinueWith(t =>
			{
				if (!t.Result)
					Post(OnConnectionLost);
			}, TaskContinuationOptions.OnlyOnRanToCompletion);
		}

		/// <summary>
		/// Opens a connection, registers and starts reading; false if the server can't be reached.
		/// </summary>
		public async Task<bool> ConnectAsync()
		{
			IConnection c = null;
			try
			{
				var data = await fingerprint.ConfigureAwait(false);
				c = await factory.GetConnectionAsync(cancel.Token).ConfigureAwait(false);
				await c.SendAsync(new Register(data), cancel.Token).ConfigureAwait(false);
			}
			catch (Exception) when (!cancel.IsCancellationRequested)
			{
				c?.Dispose();
				return false;
			}
			connection = c;
			_ = ReadAsync(c);
			return true;
		}

		public void Send(Message message)
		{
			var c = connection;
			if (c != null)
			{
				// A failed send breaks the connection, which the reader reports.
				c.SendAsync(message, cancel.Token).ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
			}
		}

		public void ShowConnectionForm() => Manager.Show();

		public void Exit() => Application.Exit();

		private async Task ReadAsync(IConnection c)
		{
			try
			{
				await c.ReadAsync(batch => Post(() => Dispatch(batch)), cancel.Token).ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
			if (!cancel.IsCancellationRequested)
			{
				Post(() =>
				{
					if (connection == c)
						OnConnectionLost();
				});
			}
		}

		private void OnConnectionLost()
		{
			connection?.Dispose();
			connection = null;
			CloseView();
			CloseFileTransfer();
			Manager.Hide();
			Manager.Reconnect(ConnectAsync);
		}

		private void Dispatch(Message[] batch)
		{
			foreach (var message in batch)
			{
				switch (message)
				{
					case ConnectionInfo info:
						Manager.SetConnectionInfo(info);
						// Each new connection asks again for the presence of every contact.
						WatchContacts(AddressBook.GetContacts(), true);
						break;
					case ContactPresence presence:
						foreach (var contact in AddressBook.Instance.FindAll(presence.Id))
							contact.Online = presence.Online;
						break;
					case ResponsePaymentUrl payment:
						PaymentManager.Open(payment.Url);
						break;
					case PasswordChanged password:
						Manager.SetPassword(password);
						break;
					case ConnectionStatus status:
						SetConnectedStatus(status.Status);
						break;
					case RemoteConnectResult result:
						Manager.SetStatus(GetStatusText(result.Status));
						OpenView(result);
						OpenFileTransfer(result);
						break;
					case FileSystemMessage files:
						ProcessFiles(files);
						break;
					case ScreenFrame frame:
						view?.SetImage(frame.ToImage());
						break;
					case EndStream _:
						CloseView();
						break;
					case ResponseLicenseInfo license:
						Manager.ShowLicenseInfo(license);
						break;
				}
			}
		}

		private void SetConnectedStatus(ConnectedStatus status)
		{
			if ((status & ConnectedStatus.Update) != 0)
				Manager.UpdateAvailable();
			if ((status & ConnectedStatus.UserConnected) != 0)
				Manager.SetConnectedStatusMessage(RESX.OtherClientConnectedMessage);
			if ((status & ConnectedStatus.LicenseExpired) != 0)
				Manager.SetConnectedStatusMessage(RESX.LicenseExpiredMessage);
			else if ((status & ConnectedStatus.LicenseNotFound) != 0)
				Manager.SetConnectedStatusMessage(RESX.LicenseNotFoundMessage);
		}

		internal static string GetStatusText(RemoteConnectStatus status)
		{
			switch (status)
			{
				case RemoteConnectStatus.InvalidIdentificator:
					return RESX.InvalidIdentificatorMessage;
				case RemoteConnectStatus.InvalidPassword:
					return RESX.InvalidPasswordMessege;
				case RemoteConnectStatus.ClientIsBusy:
					return RESX.ClientIsBusyMessage;
				case RemoteConnectStatus.LicenseNotFound:
					return RESX.LicenseNotFoundMessage;
				case RemoteConnectStatus.LicenseExpired:
					return RESX.LicenseExpiredMessage;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Called when contacts are added to or removed from the address book.
		/// </summary>
		private void WatchContacts(int[] ids, bool added)
		{
			if (ids.Length > 0)
				Send(new WatchContacts(ids, added));
		}

		private void Post(Action action)
		{
			try
			{
				if (!cancel.IsCancellationRequested)
					invoker.BeginInvoke(action);
			}
			catch (Exception e) when (e is ObjectDisposedException || e is InvalidOperationException)
			{
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
			CloseFileTransfer();
			connection?.Dispose();
			notifyIcon.Visible = false;
			notifyIcon.Dispose();
			TrayMenu.Dispose();
			Manager.Dispose();
			invoker.Dispose();
		}

		private static string CreateAppData()
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Norsavex.RCI.Client");
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
