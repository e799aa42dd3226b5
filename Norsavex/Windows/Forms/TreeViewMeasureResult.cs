/*
 * Immutable pair of a text and its measured width; Empty is the default value, with null text and
 * zero width.
 */
namespace Norsavex.Windows.Forms
{
	internal struct TreeViewMeasureResult
	{
		public static readonly TreeViewMeasureResult Empty;

		private readonly string text;
		private readonly int width;

		public TreeViewMeasureResult(string text, int width)
		{
			this.text = text;
			this.width = width;
		}

		public string Text => text;

		public int Width => width;
	}
}
