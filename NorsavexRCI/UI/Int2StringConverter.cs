using Norsavex.ComponentModel;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Converts an int? ID to its text and back. Empty text gives null, so an ID can be cleared;
	/// text that is no ID leaves the source unchanged.
	/// </summary>
	internal sealed class Int2StringConverter : IValueConverter
	{
		public object Convert(object obj, object param)
		{
			return obj is int id ? id.ToString() : string.Empty;
		}

		public object ConvertBack(object obj, object param)
		{
			var text = obj as string;
			if (string.IsNullOrWhiteSpace(text))
				return null;
			return Tools.TryParseIdentifier(text, out var id) ? (object)id : Binding.DoNothing;
		}
	}
}
