using System;
using System.IO;
using System.Windows.Forms;
using Norsavex.RCI.Configuration;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI
{
	/// <summary>
	/// Entry point of the client. Switches: -c path of the options file (default: the .json
	/// beside the exe).
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static int Main(string[] args)
		{
			// Visual styles are Windows-only; Mono draws the classic look.
			if (Type.GetType("Mono.Runtime") == null)
				Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			Options options;
			CommandLineArguments cmd;
			try
			{
				cmd = new CommandLineArguments(args);
				options = Options.Load(cmd);
				if (string.IsNullOrEmpty(options.ServerAddress) || options.ServerPort <= 0)
					throw new InvalidDataException("The options give no server address and port.");
			}
			catch (Exception e) when (e is IOException || e is ArgumentException || e is Newtonsoft.Json.JsonException)
			{
				MessageBox.Show(e.Message, RESX.AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}

			var uiOptions = UIOptions.Load(Path.Combine(App.AppData, "ui-options.json"));
			using (var app = new App(cmd, options, uiOptions, new TcpConnectionFactory(options.ServerAddress, options.ServerPort), IdentificatorDataFactory.Get))
			{
				app.Start();
				Application.Run();
			}
			return 0;
		}
	}
}
