using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Counts down the seconds of the current timeout, then tries to reconnect; each failed
	/// attempt moves to the next timeout, and the last one repeats. Reconnect tries at once,
	/// Exit (or closing the window) ends the program. Runs on the UI thread.
	/// </summary>
	internal sealed class ReconnectFormContext : NotifyPropertyChangedImpl
	{
		private static readonly PropertyChangedEventArgs MessageChangedEventArgs = new PropertyChangedEventArgs(nameof(Message));

		private readonly int[] timeouts;
		private readonly Func<Task<bool>> reconnect;
		private readonly Action exit;
		private readonly Action reconnected;
		private readonly ICommandController reconnectCommand;
		private readonly Timer timer = new Timer { Interval = 1000 };
		private int step;
		private int seconds;
		private string message;

		public ReconnectFormContext(int[] timeouts, ICommandControllerManager ccm, ReconnectForm form, Func<Task<bool>> reconnect, Action exit, Action reconnected)
		{
			this.timeouts = timeouts != null && timeouts.Length > 0 ? timeouts : new[] { 5 };
			this.reconnect = reconnect;
			this.exit = exit;
			this.reconnected = reconnected;
			reconnectCommand = ccm.InitCommandController(AppCommands.Reconnect, p => _ = AttemptAsync(), true);
			ccm.InitCommandController(AppCommands.Exit, p => exit(), true);
			timer.Tick += OnTick;
			form.Disposed += (s, e) => timer.Dispose();
		}

		/// <summary>
		/// For example "The connection to the server was lost. Next attempt in 5 s".
		/// </summary>
		public string Message
		{
			get => message;
			private set => Set(ref message, value, Comparand.CompareString, MessageChangedEventArgs);
		}

		/// <summary>
		/// Starts again from the first timeout.
		/// </summary>
		public void Reset()
		{
			step = 0;
			StartCountdown();
		}

		private void StartCountdown()
		{
			seconds = Math.Max(0, timeouts[Math.Min(step, timeouts.Length - 1)]);
			UpdateMessage();
			reconnectCommand.IsReady = true;
			timer.Start();
		}

		private void UpdateMessage()
			=> Message = $"{RESX.ReconnectFormMessage} {seconds} {RESX.ReconnectFormSec}";

		private void OnTick(object sender, EventArgs e)
		{
			if (seconds > 0)
				seconds--;
			UpdateMessage();
			if (seconds == 0)
				_ = AttemptAsync();
		}

		private async Task AttemptAsync()
		{
			if (!reconnectCommand.IsReady)
				return;
			timer.Stop();
			reconnectCommand.IsReady = false;
			if (await reconnect())
			{
				reconnected();
				return;
			}
			if (step < timeouts.Length - 1)
				step++;
			StartCountdown();
		}

		public void FormClosingHandler(object sender, FormClosingEventArgs e)
		{
			// Closing by the user means leaving: the window itself stays for the next loss.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				exit();
			}
		}
	}
}
