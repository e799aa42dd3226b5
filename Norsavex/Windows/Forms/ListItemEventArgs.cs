/*
 * Event data for one list item; null is rejected, so Item and the Obj read through it are always
 * available.
 */
using System;

namespace Norsavex.Windows.Forms
{
	public class ListItemEventArgs: EventArgs
	{
		public ListItemEventArgs(ListItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			this.item = item;
		}

		public ListItem Item
		{
			get { return item; }
		}

		public Object Obj
		{
			get { return item.Obj; }
		}

		private readonly ListItem item;
	}
}
