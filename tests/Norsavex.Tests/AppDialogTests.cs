using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Norsavex.RCI;
using Norsavex.RCI.Configuration;
using Norsavex.RCI.Licensing;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.Stubs;
using Norsavex.RCI.UI;
using Norsavex.Windows.Forms;
using Xunit;

namespace Norsavex.Tests
{
	/// <summary>
	/// The client run against the stand-in on a free port; dialogs are answered from a timer.
	/// </summary>
	sealed class RciClient : IDisposable
	{
		public readonly RciServer Server;
		public readonly App App;

		/// <param name="uiPath">The window-state file; a restart given the same one finds the state left.</param>
		public RciClient(RciServer server = null, int timeout = 5, string uiPath = null)
		{
			Server = server ?? new RciServer(0);
			var json = "{\"ServerAddress\":\"127.0.0.1\",\"ServerPort\":" + Server.Port + ",\"Timeouts\":[" + timeout + "]}";
			var options = RootSection.Create<Options>(new CommandLineArguments(), new MemoryStream(Encoding.UTF8.GetBytes(json)));
			App = new App(new CommandLineArguments(), options, UIOptions.Load(uiPath ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")), new TcpConnectionFactory("127.0.0.1", Server.Port), () => "client " + Guid.NewGuid());
			App.Start();
			Pump(() => Context.Password != null);
		}

		public ConnectionFormContext Context => App.Manager.ConnectionFormContext;
		public ConnectionForm Form => Application.OpenForms.OfType<ConnectionForm>().Single();
		public T Find<T>(string name) where T : Control => (T)Form.Controls.Find(name, true).Single();

		public static void Pump(Func<bool> done)
		{
			for (var i = 0; i < 1000 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		/// <summary>
		/// Runs answer on the next shown form of type T, inside its modal loop.
		/// </summary>
		public static void OnDialog<T>(Action<T> answer) where T : Form
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && f.Modal);
				if (form != null)
				{
					timer.Dispose();
					answer(form);
				}
			};
			timer.Start();
		}

		public static string Text(Form form, string name) => form.Controls.Find(name, true).Single().Text;

		public static void Type(Form form, string name, string text) => form.Controls.Find(name, true).Single().Text = text;

		public static ICommandController Command(FormBase form, CommandKey key) => form.GetService<ICommandControllerManager>()[key];

		/// <summary>
		/// Presses OK; a dialog whose OK isn't ready is closed instead, so the test fails rather
		/// than waits.
		/// </summary>
		public static void Ok(FormBase form)
		{
			if (!Command(form, DialogCommands.Ok).Run(null))
				form.Close();
		}

		public void Dispose()
		{
			App.Dispose();
			Server.Dispose();
		}
	}

	public class AppDialogTests
	{
		[Fact]
		public void AboutShowsCaptionVersionAndSupportText()
		{
			string[] seen = null;
			RciClient.OnDialog<AboutForm>(f =>
			{
				seen = new[] { RciClient.Text(f, "appCaption"), RciClient.Text(f, "version"), RciClient.Text(f, "techSupport") };
				RciClient.Command(f, DialogCommands.Close).Run(null);
			});
			AboutManager.Show(null);
			Assert.Equal(new[] { RESX.AppCaption, RESX.VersionCaption + ": " + typeof(App).Assembly.GetName().Version, RESX.TechSupportCaption }, seen);
		}

		[Fact]
		public void LicenceInformationShowsTheStandInHasNone()
		{
			using (var c = new RciClient())
			{
				string kind = null;
				RciClient.OnDialog<LicenseInfoForm>(f =>
				{
					kind = RciClient.Text(f, "kind");
					f.Close();
				});
				c.Context.ExecQueryLicenseInfo(null, EventArgs.Empty);
				RciClient.Pump(() => kind != null);
				Assert.Equal(RESX.LicenseNotFoundMessage, kind);
			}
		}

		[Fact]
		public void LicenceTextsFollowKindAndExpiry()
		{
			var permanent = new LicenseInfoFormContext(new LicenseInfo(LicenseKind.Permanent, "ACME", null));
			Assert.Equal(ConnectFormResources.PermanentLicenseCaption, permanent.Kind);
			Assert.Equal("ACME", permanent.Details);
			var temporary = new LicenseInfoFormContext(new LicenseInfo(LicenseKind.Temporary, null, DateTime.UtcNow.AddDays(2.5)));
			Assert.Equal(ConnectFormResources.TemporaryLicenseCaption, temporary.Kind);
			Assert.Contains(ConnectFormResources.ExpireCaption + ": 3 d", temporary.Details);
			Assert.EndsWith(ConnectFormResources.AtferCaption, temporary.Details);
			var expired = new LicenseInfoFormContext(new LicenseInfo(LicenseKind.Permanent, null, DateTime.UtcNow.AddDays(-1)));
			Assert.Contains(RESX.LicenseExpiredMessage, expired.Details);
			Assert.DoesNotContain(ConnectFormResources.ExpireCaption, expired.Details);
		}

		[Fact]
		public void OrderSendsTheChosenLicenceKindAndName()
		{
			using (var c = new RciClient())
			{
				bool? readyWithoutName = null;
				RciClient.OnDialog<OrderForm>(f =>
				{
					var ok = RciClient.Command(f, DialogCommands.Ok);
					readyWithoutName = ok.IsReady;
					((RadioBox)f.Controls.Find("temporary", true).Single()).IsChecked = true;
					RciClient.Type(f, "name", "ACME");
					RciClient.Ok(f);
				});
				c.Context.ExecOrder(null, EventArgs.Empty);
				RciClient.Pump(() => c.Server.Orders.Length == 1);
				var order = c.Server.Orders[0];
				Assert.False(readyWithoutName);
				Assert.Equal(c.Context.Identificator, order.Key);
				Assert.Equal(LicenseKind.Temporary, order.Value.Kind);
				Assert.Equal("ACME", order.Value.Name);
			}
		}

		[Fact]
		public void FocusOnPreviewLicenceDoesNotOrderIt()
		{
			using (var c = new RciClient())
			{
				RciClient.OnDialog<OrderForm>(f =>
				{
					f.Controls.Find("temporary", true).Single().Focus();
					RciClient.Type(f, "name", "ACME");
					RciClient.Ok(f);
				});
				c.Context.ExecOrder(null, EventArgs.Empty);
				RciClient.Pump(() => c.Server.Orders.Length == 1);
				Assert.Equal(LicenseKind.Permanent, c.Server.Orders[0].Value.Kind);
			}
		}

		[Fact]
		public void PurchaseOpensTheAddressOnlyWhenTheServerGivesOne()
		{
			using (var c = new RciClient())
			{
				string message = null;
				RciClient.OnDialog<Form>(f =>
				{
					// Mono's message box keeps its text in a field of its form.
					message = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(f) as string ?? f.Text;
					f.Close();
				});
				c.Context.ExecOpenPaymentPage(null, EventArgs.Empty);
				RciClient.Pump(() => message != null);
				Assert.Equal(RESX.CantReceivePaymentUrlMessage, message);

				// A browser stand-in on the PATH records what it was asked to open.
				var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
				Directory.CreateDirectory(dir);
				File.WriteAllText(Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + dir + "/opened\"\n");
				var path = Environment.GetEnvironmentVariable("PATH");
				Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
				try
				{
					System.Diagnostics.Process.Start("chmod", "+x \"" + dir + "/xdg-open\"").WaitForExit();
					c.Server.PaymentUrl = "http://127.0.0.1:1/pay";
					c.Context.ExecOpenPaymentPage(null, EventArgs.Empty);
					RciClient.Pump(() => File.Exists(Path.Combine(dir, "opened")) && File.ReadAllText(Path.Combine(dir, "opened")).Trim() == c.Server.PaymentUrl);
				}
				finally
				{
					Environment.SetEnvironmentVariable("PATH", path);
					Directory.Delete(dir, true);
				}
			}
		}

		[Fact]
		public void LostServerShowsReconnectAndReturnsWhenBack()
		{
			var server = new RciServer(0);
			using (var c = new RciClient(server, 1))
			{
				var connection = Application.OpenForms.OfType<ConnectionForm>().Single();
				server.Dispose();
				RciClient.Pump(() => Application.OpenForms.OfType<ReconnectForm>().Any(f => f.Visible) && !connection.Visible);
				var reconnect = Application.OpenForms.OfType<ReconnectForm>().Single();
				Assert.StartsWith(RESX.ReconnectFormMessage, RciClient.Text(reconnect, "message"));
				using (new RciServer(server.Port))
				{
					RciClient.Pump(() => connection.Visible && !reconnect.Visible);
					Assert.NotNull(c.Context.Password);
				}
			}
		}

		[Fact]
		public void ReconnectTimeoutsAdvanceAndTheLastRepeats()
		{
			using (var form = new ReconnectForm())
			{
				var tries = 0;
				var exited = false;
				var ccm = form.GetService<ICommandControllerManager>();
				var context = new ReconnectFormContext(new[] { 30, 40, 50 }, ccm, form, () => { tries++; return System.Threading.Tasks.Task.FromResult(false); }, () => exited = true, null);
				form.AssignContext(context);
				context.Reset();
				var now = ccm[AppCommands.Reconnect];
				var seconds = new[] { context.Message }.ToList();
				for (var i = 0; i < 3; i++)
				{
					now.Run(null);
					seconds.Add(context.Message);
				}
				Assert.Equal(new[] { 30, 40, 50, 50 }.Select(s => RESX.ReconnectFormMessage + " " + s + " " + RESX.ReconnectFormSec), seconds);
				Assert.Equal(3, tries);
				ccm[AppCommands.Exit].Run(null);
				Assert.True(exited);
				context.Reset();
				Assert.Contains(" 30 ", context.Message);
			}
		}
	}
}
