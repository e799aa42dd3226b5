/*
 * Immutable bundle of what is needed to draw one tree node: the shared style, font, metrics, glyph
 * renderer and check box size, plus that node's own offset and flags.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms
{
	public class TreeViewNodeRenderProps
	{
		private readonly TreeViewStyle style;
		private readonly Font font;
		private readonly int itemHeight;
		private readonly ITreeViewNodeGlyphRenderer glyphRenderer;
		private readonly Size checkBoxSize;
		private readonly int offset;
		private readonly NodeFlags flags;
		private readonly int itemSpacing;

		public TreeViewNodeRenderProps(TreeViewStyle style, Font font, int itemHeight, int itemSpacing, ITreeViewNodeGlyphRenderer glyphRenderer,
				Size checkBoxSize, int offset, NodeFlags flags)
		{
			this.style = style;
			this.font = font;
			this.itemHeight = itemHeight;
			this.glyphRenderer = glyphRenderer;
			this.checkBoxSize = checkBoxSize;
			this.offset = offset;
			this.flags = flags;
			this.itemSpacing = itemSpacing;
		}

		public TreeViewStyle Style => style;

		public Font Font => font;

		public int ItemHeight => itemHeight;

		public int ItemSpacing => itemSpacing;

		public ITreeViewNodeGlyphRenderer GlyphRenderer => glyphRenderer;

		/// <summary>
		/// Returns 0 instead of throwing when no glyph renderer is set.
		/// </summary>
		public int GlyphWidth => glyphRenderer?.GlyphSize.Width ?? 0;

		public Size CheckBoxSize => checkBoxSize;

		public int Offset => offset;

		public NodeFlags Flags => flags;
	}
}
