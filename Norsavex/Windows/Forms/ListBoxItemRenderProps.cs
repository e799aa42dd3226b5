/*
 * Immutable bundle of settings for drawing one list box item: selection and focus state, spacing,
 * an optional fore color and glyph renderer, and a formatter and font that fall back to defaults.
 */
using System;
using System.Drawing;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
	public struct ListBoxItemRenderProps
	{
		public ListBoxItemRenderProps(Boolean selected, Boolean focused, IFormatter formatter, Font font, Int32 spacing, Color? forecolor, IListBoxGlyphRenderer glyphRenderer)
		{
			this.selected = selected;
			this.focused = focused;
			// A null formatter becomes FormatterImpl.Default, so Format never needs a null check.
			this.formatter = formatter ?? FormatterImpl.Default;
			this.font = font;
			this.glyphRenderer = glyphRenderer;
			this.spacing = spacing;
			ForeColor = forecolor;
		}

		public Boolean Selected
		{
			get { return selected; }
		}

		public Boolean Focused
		{
			get { return focused; }
		}

		public IListBoxGlyphRenderer GlyphRenderer
		{
			get { return glyphRenderer; }
		}

		public Int32 Spacing
		{
			get { return spacing; }
		}

		public Color? ForeColor { get; }

		public String Format(Object obj)
		{
			return formatter.Format(obj);
		}

		/// <summary>
		/// A null font in these props means the caller's default is used.
		/// </summary>
		public Font GetFont(Font @default)
		{
			return font ?? @default;
		}

		private readonly Boolean selected;
		private readonly Boolean focused;
		private readonly IFormatter formatter;
		private readonly Font font;
		private readonly Int32 spacing;
		private readonly IListBoxGlyphRenderer glyphRenderer;
	}
}
