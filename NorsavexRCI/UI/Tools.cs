using System;
using System.Globalization;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Helpers of the connection window: the program version and the parsing of typed IDs.
	/// </summary>
	internal static class Tools
	{
		/// <summary>
		/// The version of the assembly that holds the type, e.g. 1.0.0.0.
		/// </summary>
		public static string GetVersion(Type type)
		{
			return type.Assembly.GetName().Version.ToString();
		}

		/// <summary>
		/// Accepts a positive ID with or without the group spaces that IdentifierFormatter puts in,
		/// so "123 456 789" and "123456789" give the same ID.
		/// </summary>
		public static bool TryParseIdentifier(string text, out int identifier)
		{
			identifier = 0;
			if (string.IsNullOrWhiteSpace(text))
				return false;
			var digits = text.Replace(" ", string.Empty).Replace("\u00A0", string.Empty);
			return int.TryParse(digits, NumberStyles.None, CultureInfo.InvariantCulture, out identifier) && identifier > 0;
		}
	}
}
