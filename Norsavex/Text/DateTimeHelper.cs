/*
 * Reads the current culture's date separator and short-date pattern when the type is initialised,
 * through the static Instance, and exposes the order and width of the day, month and year parts,
 * which DateParser walks by index 0 to 2. The static TryParse checks a day/month/year triple
 * strictly, while TryGetSuggest fills missing parts from today and clamps values that are out of
 * range. Both expand two-digit years with the calendar's TwoDigitYearMax window.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
namespace Norsavex.Text
{
	internal class DateTimeHelper
	{
		public const int DatePartCount = 3;
		public readonly string Separator;
		readonly ReadOnlyCollection<string> dateParts;
		private DateTimeHelper()
		{
			this.Separator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
			this.dateParts = new ReadOnlyCollection<string>(ParseDateParts());
		}
		public ReadOnlyCollection<string> DateParts
		{
			get { return this.dateParts; }
		}
		public DatePart GetDatePart(int index)
		{
			// The first letter of an entry, in either case, decides its kind; any other letter
			// throws.
			switch (this.DateParts[index][0])
			{
				case 'D': case 'd': return DatePart.Day;
				case 'M': case 'm': return DatePart.Month;
				case 'Y': case 'y': return DatePart.Year;
			}
			throw new InvalidOperationException();
		}
		public int GetDatePartLength(int index)
		{
			return this.DateParts[index].Length;
		}
		public static bool TryParse(int day, int month, int year, out DateTime value)
		{
			value = DateTime.Now;
			if (day <= 0 || month <= 0 || month > 12 || year < 0)
			{
				return false;
			}
			if (year < 100)
			{
				int max = CultureInfo.CurrentCulture.Calendar.TwoDigitYearMax;
				int min = max % 100;
				if (year > min)
				{
					max -= 100;
				}
				// With TwoDigitYearMax 2049, min is 49: year 30 gives 2049-49+30 = 2030, while
				// year 75 exceeds 49, so max becomes 1949 and the result is 1975.
				year = max - min + year;
			}
			// Rejects a day past the month's end, such as 31 April or 29 February in a non-leap
			// year.
			if (CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(year, month) < day)
			{
				return false;
			}
			value = new DateTime(year, month, day);
			return true;
		}
		public static bool TryGetSuggest(int day, int month, int year, out DateTime value)
		{
			value = DateTime.Now;
			// Fails only when all three parts are missing; any single missing part is taken from
			// the current date.
			if (day <= 0 && month <= 0 && year < 0)
			{
				return false;
			}
			if (year < 0)
			{
				year = value.Year;
			}
			if (year < 100)
			{
				int max = CultureInfo.CurrentCulture.Calendar.TwoDigitYearMax;
				int min = max % 100;
				if (year > min)
				{
					max -= 100;
				}
				year = max - min + year;
			}
			if (month <= 0)
			{
				month = value.Month;
			}
			// A month over 12 becomes 12, and the day is then cut to the month's length: day 31
			// with month 2 in 2023 gives 28 February.
			if (month > 12)
			{
				month = 12;
			}
			if (day <= 0)
			{
				day = value.Day;
			}
			int dim = CultureInfo.CurrentCulture.Calendar.GetDaysInMonth(year, month);
			if (dim < day)
			{
				day = dim;
			}
			value = new DateTime(year, month, day);
			return true;
		}

		/// <summary>
		/// Created once at type initialisation, so the separator and pattern reflect the culture
		/// current at that moment.
		/// </summary>
		public static readonly DateTimeHelper Instance = new DateTimeHelper();
		static string[] ParseDateParts()
		{
			// Scans the short-date pattern for runs of d, m or y and stores each run in pattern
			// order, keeping only the first run of each letter without regard to case;
			// "yyyy/MM/dd" gives "yyyy", "MM", "dd".
			TextParser tp = new TextParser(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
			char c = '\0';
			int count = 0;
			bool isDP = false;
			int n = 0;
			char[] chars = new char[DateTimeHelper.DatePartCount];
			string[] rv = new string[DateTimeHelper.DatePartCount];
			while (tp.Read() && n < DateTimeHelper.DatePartCount)
			{
				if (isDP)
				{
					if (c == tp.Value)
					{
						++count;
					}
					else
					{
						isDP = false;
						if (Array.IndexOf(chars, char.ToLower(c)) < 0)
						{
							chars[n] = char.ToLower(c);
							rv[n] = new string(c, count);
							++n;
						}
					}
				}
				else
				{
					switch (tp.Value)
					{
						case 'd': case 'D': case 'm': case 'M': case 'y': case 'Y':
							isDP = true;
							count = 1;
							c = tp.Value;
							break;
					}
				}
			}
			// A run that reaches the end of the pattern is closed here, because the loop closes
			// runs only when a different character appears.
			if (isDP && Array.IndexOf(chars, char.ToLower(c)) < 0)
			{
				chars[n] = char.ToLower(c);
				rv[n] = new string(c, count);
			}
			return rv;
		}
	}
}
