/*
 * Immutable snapshot of tree-wide drawing state: metrics, focus and enabled state, font, glyph
 * renderer, style and width. Per-node render settings are derived from it.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms
{
	internal sealed class TreeViewRenderProps
	{
		private readonly int buttonWidth;
		private readonly int itemHeight;
		private readonly int itemSpacing;

		private readonly bool focused;
		private readonly bool enabled;

		private readonly Font font;
		private readonly ITreeViewNodeGlyphRenderer glyphRenderer;
		private readonly Size checkBoxSize;

		private readonly TreeViewStyle style;

		private readonly int width;

		public TreeViewRenderProps(int buttonWidth, int itemHeight, int itemSpacing, bool focused, bool enabled, Font font,
				ITreeViewNodeGlyphRenderer glyphRenderer, TreeViewStyle style, int width)
		{
			this.buttonWidth = buttonWidth;
			this.itemHeight = itemHeight;
			this.itemSpacing = itemSpacing;

			this.focused = focused;
			this.enabled = enabled;

			this.font = font;
			this.glyphRenderer = glyphRenderer;
			// The check box size comes from the style, not from a parameter, and is Size.Empty
			// when check boxes are off; style must not be null.
			checkBoxSize = style.CheckBoxes ? WindowsCheckBoxRenderer.GlyphSize : Size.Empty;

			this.style = style;

			this.width = width;
		}

		public int ButtonWidth => buttonWidth;

		public int ItemHeight => itemHeight;

		public int ItemSpacing => itemSpacing;

		public bool Focused => focused;

		public bool Enabled => enabled;

		public Font Font => font;

		public TreeViewStyle Style => style;

		public int Width => width;

		/// <summary>
		/// Copies the shared values and adds the per-node offset and flags; ButtonWidth, Focused,
		/// Enabled and Width are not carried over.
		/// </summary>
		public TreeViewNodeRenderProps ToTreeViewNodeRenderProps(ITreeViewNode node, int offset, NodeFlags flags)
		{
			return new TreeViewNodeRenderProps(style, font, itemHeight, itemSpacing, glyphRenderer, checkBoxSize, offset, flags);
		}
	}
}
