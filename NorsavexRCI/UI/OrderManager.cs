using System;
using System.Windows.Forms;
using Norsavex.RCI.Protocol;
using DialogResult = System.Windows.Forms.DialogResult;
using Message = Norsavex.RCI.Protocol.Message;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Asks what licence to order and for whom, and sends the order to the server.
	/// </summary>
	internal static class OrderManager
	{
		public static void Exec(IWin32Window owner, Action<Message> send)
		{
			using (OrderForm form = new OrderForm())
			{
				OrderFormContext context = new OrderFormContext(form);
				form.AssignContext(context);
				if (form.ShowDialog(owner) == DialogResult.OK)
					send(context.CreateOrder());
			}
		}
	}
}
