using System;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Measuring state for list box entries: adds the one-line string format used when text is
	/// measured through GDI+.
	/// </summary>
	public class CreateListBoxItemParams : CreateListItemParams
	{
		private StringFormat stringFormat;

		public CreateListBoxItemParams(ListBox listBox)
			: base(listBox)
		{
		}

		/// <summary>
		/// Created on first use; released with the parameters.
		/// </summary>
		public StringFormat StringFormat
		{
			get
			{
				if (stringFormat == null)
				{
					stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
					stringFormat.FormatFlags |= StringFormatFlags.NoWrap | StringFormatFlags.MeasureTrailingSpaces;
				}

				return stringFormat;
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing && stringFormat != null)
			{
				stringFormat.Dispose();
				stringFormat = null;
			}

			base.Dispose(disposing);
		}
	}
}
