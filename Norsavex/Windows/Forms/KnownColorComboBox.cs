/*
 * Combo box whose items are every KnownColor value as a Color, each shown as a swatch beside the
 * color name. The static Colors array is built once and shared by all instances as the items
 * source. When the list opens, ColorListBox shows the same items, using ColorFormatter for names
 * and ColorGlyphRenderer for swatches. The closed box paints its own swatch and name over the base
 * drawing, left of the drop button. Style always reads DropDown and cannot be set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;
using Norsavex.Windows.Forms.Rendering;

namespace Norsavex.Windows.Forms
{
	public sealed class KnownColorComboBox : ComboBox
	{
		public KnownColorComboBox()
		{
			ItemsSource = Colors;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ComboBoxStyle Style
		{
			get { return ComboBoxStyle.DropDown; }
			set { throw new NotSupportedException(); }
		}

		protected override DropDownListBox CreateDropDownListBox(IDropDownConsumer consumer, Int32 count, IEnumerablePropertyConnection source, Font font)
		{
			return new ColorListBox(consumer, count, source, font);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			var graphics = e.Graphics;
			// The text area is the client rectangle inside the border and left of the button;
			// painting is skipped when it misses the clip.
			Rectangle rect = ClientRectangle;
			Rectangle clip = e.ClipRectangle;
			BorderHelper.Exclude(ref rect);
			rect.Width -= WindowsComboBoxRenderer.ButtonWidth;
			if (rect.IntersectsWith(clip))
				RenderText(graphics, rect);
		}

		private void RenderText(Graphics graphics, Rectangle rect)
		{
			ComboBoxState state = State;
			// When focused and closed, the area gets the highlight fill and a focus rectangle, and
			// the name below is drawn in HighlightText.
			if (state.IsFocused && !state.IsOpened)
			{
				graphics.FillRectangle(SystemBrushes.Highlight, rect);
				graphics.RenderFocusRect(rect);
			}

			if (SelectedItem != null)
			{
				// The selected item is cast straight to Color, as the items source supplies.
				var color = (Color)SelectedItem;
				Font font = Font;
				Color forecolor;
				if (state.IsDisabled)
					forecolor = DisabledColor;
				else if (state.IsFocused && !state.IsOpened)
					forecolor = SystemColors.HighlightText;
				else
					forecolor = ForeColor;

				// Example: a 100×20 area at the origin shrinks to 98×18 at (1,1), the swatch
				// becomes 40×15 at (5,2), and the name gets 50 pixels starting at x 49.
				rect.Inflate(-1, -1);
				var rectEntry = new Rectangle(rect.Left + 4, rect.Top + 1, 40, rect.Height - 3);
				using (var brush = new SolidBrush(color))
					graphics.FillRectangle(brush, rectEntry);
				graphics.DrawRectangle(Pens.Black, rectEntry);

				var flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding;
				graphics.RenderText(color.Name, font, new Rectangle(rect.Left + 48, rect.Top, rect.Width - 48, rect.Height), ContentAlignment.MiddleLeft, forecolor, null, null, flags);
			}
		}

		private static Color[] CreateItemSource()
		{
			// Produces one Color per enumeration member, in enumeration order, with system colors
			// included.
			Array arr = Enum.GetValues(typeof(KnownColor));
			var colors = new Color[arr.Length];
			Int32 index = 0;
			foreach (KnownColor knownColor in arr)
				colors[index++] = Color.FromKnownColor(knownColor);
			return colors;
		}

		public static readonly Color[] Colors = CreateItemSource();

		private class ColorGlyphRenderer : IListBoxGlyphRenderer
		{
			public ColorGlyphRenderer(Size glyphSize)
			{
				this.glyphSize = glyphSize;
			}

			public Size GlyphSize
			{
				get { return glyphSize; }
			}

			public void Render(DrawingContext drawingContext, ListBoxItem item)
			{
				using (var brush = new SolidBrush((Color)item.Obj))
					drawingContext.FillRectangle(brush);

				Rectangle r = drawingContext.Rect;
				// The outline is drawn one pixel smaller in each dimension so that its right and
				// bottom edges fall inside the glyph area.
				r.Width -= 1;
				r.Height -= 1;
				drawingContext.DrawRectangle(Pens.Black, r);
			}

			private readonly Size glyphSize;
		}

		private class ColorFormatter : IFormatter
		{
			public String Format(Object obj)
			{
				return obj == null ? String.Empty : ((Color)obj).Name;
			}
		}

		private sealed class ColorListBox : DropDownListBox
		{
			public ColorListBox(IDropDownConsumer consumer, Int32 count, IEnumerablePropertyConnection source, Font font)
				: base(consumer, new ColorFormatter(), count, source.Source, source.Current, font)
			{
				// List swatches are 40 pixels wide, like the swatch in the closed box, and one
				// line of the list font tall.
				glyphRenderer = new ColorGlyphRenderer(new Size(40, Font.Height));
			}

			protected override IListBoxGlyphRenderer ListBoxGlyphRenderer
			{
				get { return glyphRenderer; }
			}

			private readonly IListBoxGlyphRenderer glyphRenderer;
		}
	}
}
