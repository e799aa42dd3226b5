using System.Collections.Generic;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.UI;

namespace Norsavex.RCI
{
	/// <summary>
	/// The remote-control session's window: opened when the server accepts BeginRemoteControl,
	/// fed with the ScreenFrame messages, and closed when the session ends (EndStream from the
	/// remote side, or the connection is lost). Closing it sends EndStream (ViewForm).
	/// </summary>
	internal sealed partial class App
	{
		private ViewForm view;

		private void OpenView(RemoteConnectResult result)
		{
			if (result.Status != RemoteConnectStatus.Success || result.Kind != RemoteConnectKind.Control)
				return;

			Manager.AddToHistory(result.RemoteId);
			// The connection window's drop-down was filled at start; the new ID joins it.
			if (Manager.ConnectionFormContext.History is IList<int> history && !history.Contains(result.RemoteId))
				history.Add(result.RemoteId);

			// A new session replaces the window of an earlier one.
			CloseView();
			view = new ViewForm(Send)
			{
				RemoteControl = true,
				Text = RESX.ViewFormCaption + " " + new IdentifierFormatter().Format(result.RemoteId),
			};
			view.FormClosed += (s, e) =>
			{
				if (view == s)
					view = null;
			};
			view.Show();
		}

		private void CloseView()
		{
			var v = view;
			view = null;
			if (v != null)
			{
				// With RemoteControl off the window closes at once and sends nothing more.
				v.RemoteControl = false;
				v.Close();
			}
		}
	}
}
