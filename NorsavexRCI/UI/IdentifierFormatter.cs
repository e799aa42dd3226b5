using System.Globalization;
using System.Text;
using Norsavex.ComponentModel;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Shows an ID in groups of three digits from the right, e.g. 123 456 789; null shows as an
	/// empty text. Tools.TryParseIdentifier reads the result back.
	/// </summary>
	internal sealed class IdentifierFormatter : IFormatter
	{
		public string Format(object obj)
		{
			if (!(obj is int id))
				return obj?.ToString() ?? string.Empty;
			var digits = id.ToString(CultureInfo.InvariantCulture);
			var result = new StringBuilder();
			for (var i = 0; i < digits.Length; i++)
			{
				if (i > 0 && (digits.Length - i) % 3 == 0)
					result.Append(' ');
				result.Append(digits[i]);
			}
			return result.ToString();
		}
	}
}
