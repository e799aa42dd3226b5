/*
 * Forward-only cursor over a string that starts at index -1, before the first character, so Read
 * must run once before Value returns a character; Value gives '\0' before the start and past the
 * end.
 */
using System;
using System.Collections.Generic;
using Norsavex.Text;
namespace Norsavex.Text
{
	public class TextParser
	{
		int index, length;
		string value;
		protected TextParser() { }
		public TextParser(string text)
		{
			this.Reset(text);
		}
		public bool Eof
		{
			get { return this.index >= this.length; }
		}
		public char Value
		{
			get
			{
				if (this.index < 0 || this.Eof)
				{
					return '\0';
				}
				return this.value[this.index];
			}
		}
		public bool Read(int count = 1)
		{
			if (this.Eof)
			{
				return false;
			}
			// Moves count places and reports whether the cursor is still inside the text; once at
			// the end it no longer moves.
			this.index += count;
			return this.index < this.length;
		}
		public void Reset(string str)
		{
			this.index = -1;
			this.length = str.Length;
			this.value = str;
		}
		/// <summary>
		/// Copies count characters starting at the cursor without moving it, and fails if fewer
		/// than count remain.
		/// </summary>
		public bool ReadChars(int count, out char[] chars)
		{
			chars = null;
			if (this.Eof)
			{
				return false;
			}
			if (this.index + count <= this.length)
			{
				chars = new char[count];
				this.value.CopyTo(this.index, chars, 0, count);
				return true;
			}
			return false;
		}
	}
}
