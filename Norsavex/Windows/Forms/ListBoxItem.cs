using System;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// A list box entry that remembers the width its text and glyphs take, so the content width
	/// can be found without measuring again.
	/// </summary>
	public class ListBoxItem : ListItem
	{
		public ListBoxItem(object obj, Int32 width)
			: base(obj)
		{
			Width = width;
		}

		public Int32 Width { get; set; }
	}
}
