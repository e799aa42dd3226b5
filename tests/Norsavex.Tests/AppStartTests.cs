using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.RCI;
using Norsavex.RCI.Configuration;
using Norsavex.RCI.Licensing;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.Stubs;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;
using Xunit;
using Message = Norsavex.RCI.Protocol.Message;
using Tools = Norsavex.RCI.UI.Tools;

namespace Norsavex.Tests
{
	/// <summary>
	/// The client started against the stand-in server on a free 127.0.0.1 port.
	/// </summary>
	public class AppStartTests
	{
		[Fact]
		public void ConnectionWindowShowsWhatTheStandInAssigned()
		{
			using (var c = new RciClient())
			{
				Assert.Equal(c.Server.GetSessionPassword(c.Context.Identificator.Value), c.Context.Password);
				Assert.True(c.Form.Visible);
				Assert.Equal(c.Context.Identificator.ToString(), c.Find<Control>("ownId").Text);
				Assert.Equal(c.Context.Password, c.Find<Control>("ownPassword").Text);
				Assert.Equal(ConnectFormResources.PermanentPasswordIsEmpty, c.Find<Control>("permanentPassword").Text);
				Assert.Equal(RESX.LicenseNotFoundMessage, c.Find<Control>("license").Text);
				Assert.Contains(typeof(App).Assembly.GetName().Version.ToString(), c.Find<Control>("version").Text);
			}
		}

		[Fact]
		public void CopyPutsIdSlashPasswordOnClipboard()
		{
			using (var c = new RciClient())
			{
				c.Context.OnCopyClick(null, EventArgs.Empty);
				Assert.Equal(c.Context.Identificator + "/" + c.Context.Password, Clipboard.GetText());
			}
		}

		[Fact]
		public void PermanentPasswordIsSetThroughTheDialogAndCleared()
		{
			using (var c = new RciClient())
			{
				RciClient.OnDialog<ChangePasswordForm>(dialog =>
				{
					// Typed into each box's edit field.
					foreach (var name in new[] { "newPassword", "confirmPassword" })
						dialog.Controls.Find(name, true).Single().Controls[0].Text = "Abc123";
					RciClient.Ok(dialog);
				});
				c.Context.OnSetPermanentPasswordClick(null, EventArgs.Empty);
				RciClient.Pump(() => c.Context.PermanentPassword == "Abc123");

				c.Context.OnClearPermanentPasswordClick(null, EventArgs.Empty);
				RciClient.Pump(() => c.Context.PermanentPassword == ConnectFormResources.PermanentPasswordIsEmpty);
			}
		}

		[Fact]
		public void PasswordRulesKeepOkDisabledUntilMet()
		{
			using (var form = new ChangePasswordForm())
			{
				var context = new ChangePasswordFormContext(form);
				form.AssignContext(context);
				var ok = form.GetService<ICommandControllerManager>()[DialogCommands.Ok];
				foreach (var bad in new[] { "Abc12", "abc123", "ABC123", "Abcdef", "Abc 123" })
				{
					context.NewPassword = context.ConfirmPassword = bad;
					Assert.False(ok.IsReady, bad);
				}
				context.NewPassword = "Abc123";
				Assert.False(ok.IsReady);
				context.ConfirmPassword = "Abc123";
				Assert.True(ok.IsReady);
			}
		}

		[Fact]
		public void RemoteIdEnablesConnectAndWrongDataShowStatus()
		{
			using (var c = new RciClient())
			{
				var control = RciClient.Command(c.Form, AppCommands.RemoteControl);
				Assert.False(control.IsReady);
				c.Context.RemoteIdentificator = c.Context.Identificator;
				Assert.False(control.IsReady);
				c.Find<Control>("remoteId").Text = new IdentifierFormatter().Format(c.Server.RemoteId);
				Assert.Equal(c.Server.RemoteId, c.Context.RemoteIdentificator);
				Assert.True(control.IsReady && RciClient.Command(c.Form, AppCommands.FileTransfer).IsReady);

				c.Context.RemotePassword = "wrong";
				control.Run(null);
				RciClient.Pump(() => c.Context.RemoteControlStatus == RESX.InvalidPasswordMessege);

				c.Context.RemoteIdentificator = c.Server.RemoteId + 1;
				c.Context.RemotePassword = c.Server.RemotePassword;
				RciClient.Command(c.Form, AppCommands.FileTransfer).Run(null);
				RciClient.Pump(() => c.Context.RemoteControlStatus == RESX.InvalidIdentificatorMessage);
			}
		}

		[Fact]
		public void CollapsedPanelStaysCollapsedAfterRestart()
		{
			var uiPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
			using (var c = new RciClient(uiPath: uiPath))
			{
				c.Find<CollapsePanel>("leftPanel").Collapsed = true;
				Assert.True(c.Context.LeftCollapsed);
				Assert.False(c.Find<CollapsePanel>("rightPanel").CollapseVisible);
			}
			using (var c = new RciClient(uiPath: uiPath))
			{
				Assert.True(c.Find<CollapsePanel>("leftPanel").Collapsed);
				Assert.False(c.Find<CollapsePanel>("rightPanel").CollapseVisible);
			}
			File.Delete(uiPath);
		}

		[Fact]
		public void ClosingHidesTheWindowAndTheTrayShowsIt()
		{
			using (var c = new RciClient())
			{
				var form = c.Form;
				form.Close();
				Application.DoEvents();
				Assert.False(form.Visible || form.IsDisposed);
				c.App.TrayMenu.Items[0].PerformClick();
				Assert.True(form.Visible);
			}
		}

		[Fact]
		public void EveryMessageSurvivesTheWireInOrder()
		{
			var license = new LicenseInfo(LicenseKind.Temporary, "Owner", new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc));
			Message[] sent =
			{
				new Register("fp"), new ConnectionInfo(123456789, license), new ConnectionInfo(5, null),
				new ConnectionStatus(ConnectedStatus.Update | ConnectedStatus.Failure), new PasswordChanged(PasswordKind.Session, "abc"),
				new SetPassword(string.Empty, PasswordKind.Permanent), new GetClient(), new BeginRemoteControl(7, "p"),
				new BeginFileTransferControl(8, null), new RemoteConnectResult(RemoteConnectKind.FileTransfer, 8, RemoteConnectStatus.ClientIsBusy),
				new RequestPaymentUrl(), new ResponsePaymentUrl("http://127.0.0.1/pay"), new RequestLicenseInfo(), new ResponseLicenseInfo(license),
				new EndStream(), new MouseEvent(new Point(65535, 0), -120, new MouseButton(true, MouseButtons.Right)),
				new KeyboardEvent(Keys.A | Keys.Shift, true), new KeyboardEvent(Keys.ShiftKey, ChangeLayoutHotKey.Ctrl),
				new PasswordChanged(PasswordKind.Permanent, new string('x', 100000)),
			};

			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var accept = listener.AcceptTcpClientAsync();
			using (var client = new TcpConnectionFactory("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port).GetConnectionAsync(CancellationToken.None).Result)
			using (var server = new TcpConnection(accept.Result))
			{
				var received = new System.Collections.Generic.List<Message>();
				var reading = server.ReadAsync(received.AddRange, CancellationToken.None);
				foreach (var m in sent)
					client.SendAsync(m, CancellationToken.None).Wait();
				client.Dispose();
				Assert.True(reading.Wait(10000));
				Assert.Equal(sent.Length, received.Count);
				for (var i = 0; i < sent.Length; i++)
					Assert.Equal(Describe(sent[i]), Describe(received[i]));
			}
			listener.Stop();
		}

		static string Describe(object value)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is DateTime || value is Point)
				return value + "";
			return value.GetType().Name + "{" + string.Join(",", value.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Select(p => p.Name + "=" + Describe(p.GetValue(value)))) + "}";
		}

		[Fact]
		public void MalformedMessagesAreRejected()
		{
			Assert.Throws<InvalidDataException>(() => Message.FromArray(new byte[] { 0 }, 0, 1));
			Assert.Throws<InvalidDataException>(() => Message.FromArray(new byte[] { (byte)MessageType.SetPassword }, 0, 1));
			Assert.Throws<InvalidDataException>(() => Message.FromArray(new byte[0], 0, 0));
		}

		[Fact]
		public void SwitchesAndOptionsFile()
		{
			var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + " options.json");
			File.WriteAllText(path, "{\"ServerAddress\":\"127.0.0.1\",\"ServerPort\":4000,\"ExitOnFormClose\":true}");
			var cmd = new CommandLineArguments("-c", path, "-d", "-SERVICE", "control");
			Assert.Equal(path, cmd[CLINames.ConfigPath]);
			Assert.Equal(string.Empty, cmd[CLINames.DeleteOldFiles]);
			Assert.Null(cmd[CLINames.Run]);
			Assert.Equal("control", cmd[CLINames.RunAsService]);
			var options = Options.Load(cmd);
			Assert.Equal(4000, options.ServerPort);
			Assert.True(options.ExitOnFormClose);
			Assert.Equal("-c \"" + path + "\" -SERVICE control", options.GetArguments());
			File.Delete(path);
			Assert.Throws<FileNotFoundException>(() => Options.Load(cmd));
			Assert.Throws<ArgumentException>(() => new CommandLineArguments("stray"));
		}

		[Fact]
		public void IdentifiersAreGroupedAndParsedBack()
		{
			var text = new IdentifierFormatter().Format(123456789);
			Assert.Equal("123 456 789", text);
			Assert.True(Tools.TryParseIdentifier(text, out var id) && id == 123456789);
			Assert.False(Tools.TryParseIdentifier("12a", out _) || Tools.TryParseIdentifier("0", out _));
			var converter = new Int2StringConverter();
			Assert.Null(converter.ConvertBack(" ", null));
			Assert.Same(Norsavex.ComponentModel.Binding.DoNothing, converter.ConvertBack("x", null));
			Assert.Equal(42, converter.ConvertBack("42", null));
		}
	}
}
