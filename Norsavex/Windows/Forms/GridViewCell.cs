/*
 * Base for grid cells whose derived classes supply the edit and formatted value types through the
 * abstract Core properties, and which can turn a key code into the character it types.
 */
using System;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
	public abstract class GridViewCell : DataGridViewCell
	{
		protected abstract Type EditTypeCore { get; }

		protected abstract Type FormattedValueTypeCore { get; }

		public sealed override Type EditType
		{
			get { return EditTypeCore; }
		}

		public sealed override Type FormattedValueType
		{
			get { return FormattedValueTypeCore; }
		}

		/// <summary>
		/// Returns null for key codes below 30, when reading the keyboard state fails, or when
		/// translation gives anything but exactly one character; KeyStates is one static buffer,
		/// refilled on each call.
		/// </summary>
		protected Char? ToChar(Keys keyData)
		{
			if ((UInt32)keyData >= 30 && Norsavex.NativeMethods.GetKeyboardState(KeyStates) && Norsavex.NativeMethods.ToUnicode((UInt32)keyData, 0, KeyStates, chars, chars.Length, 0) == 1)
				return chars[0];
			return null;
		}

		public sealed override String ToString()
		{
			return String.Format("{0} [ColumnIndex={1}, RowIndex={2}]", GetType().Name, ColumnIndex, RowIndex);
		}

		private readonly Char[] chars = new Char[10];
		private static readonly Byte[] KeyStates = new Byte[256];
	}
}
