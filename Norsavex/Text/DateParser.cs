/*
 * Splits date text into day, month and year numbers in the order of the current culture's
 * short-date pattern, then hands them to DateTimeHelper for either a strict parse or a best-guess
 * suggestion. Parse resets the inherited TextParser cursor and reads each part in pattern order.
 * Each part reader takes digits and then calls MoveToNextPart, which skips a separator. A part
 * that is not found stays -1.
 */
using System;
namespace Norsavex.Text
{
	public class DateParser : TextParser
	{
		private bool IsValueDigit
		{
			get { return char.IsDigit(Value); }
		}
		private int ValueDigit
		{
			get { return Value.ToInt(); }
		}
		public bool TryParse(string text, out DateTime value)
		{
			DatePartHolder dph = this.Parse(text);
			return DateTimeHelper.TryParse(dph.Day, dph.Month, dph.Year, out value);
		}
		public bool TryGetSuggest(string text, out DateTime value)
		{
			DatePartHolder dph = this.Parse(text);
			return DateTimeHelper.TryGetSuggest(dph.Day, dph.Month, dph.Year, out value);
		}
		DatePartHolder Parse(string text)
		{
			this.Reset(text);

			// -1 marks a part not found; DateTimeHelper treats a day or month of 0 or less, or a
			// year below 0, as missing.
			int day = -1, month = -1, year = -1;
			DateTimeHelper dth = DateTimeHelper.Instance;
			for (int i = 0; i < DateTimeHelper.DatePartCount; i++)
			{
				// The cursor starts before the first character, so one Read is needed to reach it;
				// empty text breaks here and leaves all three parts at -1.
				if (i == 0 && !this.Read())
				{
					break;
				}
				switch (dth.GetDatePart(i))
				{
					case DatePart.Day:
						day = this.ReadDay();
						break;
					case DatePart.Month:
						month = this.ReadMonth();
						break;
					case DatePart.Year:
						year = this.ReadYear(dth.GetDatePartLength(i));
						break;
				}
			}
			return new DatePartHolder(day, month, year);
		}
		int ReadDay()
		{
			int day = -1;
			if (!this.Eof)
			{
				if (this.IsValueDigit)
				{
					day = this.ValueDigit;
					if (this.Read() && this.IsValueDigit)
					{
						// Two digits are joined only when they give 31 or less: "45" yields day 4,
						// and the cursor stays on '5', so that digit starts the next part.
						int d = day * 10 + this.ValueDigit;
						if (d <= 31)
						{
							day = d;
							this.Read();
						}
					}
				}
				this.MoveToNextPart();
			}
			return day;
		}
		int ReadMonth()
		{
			int month = -1;
			if (!this.Eof)
			{
				if (this.IsValueDigit)
				{
					month = this.ValueDigit;
					// Only a leading 0 or 1 can begin a two-digit month: "13" yields month 1 and
					// "23" yields month 2, and the '3' is left for the next part.
					if (this.Read() && this.IsValueDigit && month < 2)
					{
						int m = month * 10 + this.ValueDigit;
						if (m <= 12)
						{
							month = m;
							this.Read();
						}
					}
				}
				this.MoveToNextPart();
			}
			return month;
		}
		int ReadYear(int partLength)
		{
			int year = -1;
			if (!this.Eof)
			{
				if (this.IsValueDigit)
				{
					year = this.ValueDigit;
					// Takes at most partLength digits, the width of the pattern's year run; "yy"
					// stops after two.
					for (int i = 1; i < partLength; i++)
					{
						if (!this.Read() || !this.IsValueDigit)
						{
							break;
						}
						year = year * 10 + this.ValueDigit;
					}
					// When the loop used the full width, the cursor still sits on the last digit
					// taken, so one more Read steps past it; after a break it already sits on a
					// non-digit or at the end.
					if (!this.Eof && this.IsValueDigit)
					{
						this.Read();
					}
				}
				this.MoveToNextPart();
			}
			return year;
		}
		void MoveToNextPart()
		{
			// If the text at the cursor matches the culture separator, all of it is skipped;
			// otherwise one character is skipped. At a digit nothing is skipped, because the next
			// part starts there.
			if (this.Eof)
			{
				return;
			}
			if (this.IsValueDigit)
			{
				return;
			}
			string sep = DateTimeHelper.Instance.Separator;
			int length = sep.Length;
			int count = 1;
			char[] chars;
			if (this.ReadChars(length, out chars))
			{
				bool rv = true;
				for(int i = 0;i<length;i++)
				{
					if (chars[i] != sep[i])
					{
						rv = false;
						break;
					}
				}
				if(rv)
				{
					count = length;
				}
			}
			this.Read(count);
		}
		/// <summary>
		/// Carries the three values read, with -1 for absent parts, from Parse to the
		/// DateTimeHelper calls.
		/// </summary>
		struct DatePartHolder
		{
			public readonly int Day;
			public readonly int Month;
			public readonly int Year;
			public DatePartHolder(int day, int month, int year)
			{
				this.Day = day;
				this.Month = month;
				this.Year = year;
			}
		}
	}
}
