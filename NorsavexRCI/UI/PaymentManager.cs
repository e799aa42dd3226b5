using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Handles the server's answer to RequestPaymentUrl.
	/// </summary>
	internal static class PaymentManager
	{
		/// <summary>
		/// Opens the payment page in the browser; without an address (the server could not give
		/// one) or when no browser can be started, a message says so.
		/// </summary>
		public static void Open(string url)
		{
			string message = RESX.CantReceivePaymentUrlMessage;
			if (!string.IsNullOrEmpty(url))
			{
				try
				{
					Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
					return;
				}
				catch (Win32Exception e)
				{
					message = e.Message;
				}
				// Mono on Linux opens no address through the shell: the desktop's opener does.
				if (Environment.OSVersion.Platform == PlatformID.Unix)
				{
					try
					{
						Process.Start(new ProcessStartInfo("xdg-open", "\"" + url.Replace("\"", "%22") + "\"") { UseShellExecute = false })?.Dispose();
						return;
					}
					catch (Win32Exception e)
					{
						message = e.Message;
					}
				}
			}
			MessageBox.Show(message, RESX.AppCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
