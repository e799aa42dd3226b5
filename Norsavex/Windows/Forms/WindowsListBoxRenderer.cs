/*
 * Draws list box items and backgrounds in a classic variant and a visual-style variant. Item
 * drawing is shared, and each variant differs only in the IPartRenderer that paints the
 * background. The static Current property picks a variant from Application.RenderWithVisualStyles
 * on every access, and the static helpers delegate to it.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
	public sealed class WindowsListBoxRenderer : IListBoxRenderer
	{
		#region Constructors

		private WindowsListBoxRenderer(IPartRenderer renderer) { this.renderer	= renderer; }

		#endregion

		#region IListBoxRenderer

		/// <summary>
		/// Fills the selection first, then insets by the spacing, draws an optional glyph at the
		/// left, and finally draws the text. For example, with spacing 4, spHalf is 2 and the
		/// rectangle loses 2 pixels on each side.
		/// </summary>
		void IListBoxRenderer.RenderItem(DrawingContext drawingContext, ListBoxItem item, ListBoxItemRenderProps props)
		{
			var clr		= props.ForeColor ?? SystemColors.WindowText;
			if(props.Selected)
			{
				var focused	= props.Focused;
				// Focused selection uses the highlight colors, unfocused selection the inactive
				// caption colors. The text color changes to match the fill.
				drawingContext.FillRectangle(focused ? SystemBrushes.Highlight : SystemBrushes.InactiveCaption);
				clr			= focused ? SystemColors.HighlightText : SystemColors.InactiveCaptionText;
			}

			var r		= drawingContext.Rect;
			var spacing	= props.Spacing;
			var spHalf	= spacing >> 1;
			r.X			+= spHalf;
			r.Width		-= spacing;

			var renderer	= props.GlyphRenderer;
			if(renderer != null)
			{
				var glyphSize	= renderer.GlyphSize;
				var glyphR	= r.Extract(glyphSize, System.Drawing.ContentAlignment.MiddleLeft, true);
				// A degenerate glyph area is skipped without shifting the text. Otherwise the text
				// starts after the glyph width plus one more spacing.
				if(!glyphR.IsDegenerated())
				{
					var glyphDC	= drawingContext.Create(clip: glyphR);
					if(glyphDC.CanDraw) renderer.Render(glyphDC, item);
					r.X		+= glyphR.Width + spacing;
					r.Width	-= glyphR.Width + spacing;
				}
			}

			// Text is formatted and drawn only when the remaining area is inside the clip.
			if(drawingContext.IsIntersectWithClip(r))
			{
				var str		= props.Format(item.Obj);
				var font	= props.GetFont(SystemFonts.MessageBoxFont);
				// Single-line text with an end ellipsis and no padding. It keeps the context's
				// clipping and translation.
				drawingContext.RenderText(str, font, System.Drawing.ContentAlignment.MiddleLeft, clr, clip: r,
					flags: TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl
							| TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
			}
		}

		void IListBoxRenderer.RenderBackground(DrawingContext drawingContext) { this.renderer.RenderBackground(drawingContext); }

		#endregion

		#region Properties

		public static IListBoxRenderer Classic { get { return ClassicImpl; } }
		public static IListBoxRenderer Styled { get { return StyledImpl; } }
		/// <summary>
		/// Re-evaluated on each access, so a change to the visual-style setting takes effect on the
		/// next call.
		/// </summary>
		public static IListBoxRenderer Current { get { return Application.RenderWithVisualStyles ? Styled : Classic; } }

		#endregion

		#region Methods

		public static void RenderItem(DrawingContext drawingContext, ListBoxItem item, ListBoxItemRenderProps props)
		{
			Current.RenderItem(drawingContext, item, props);
		}

		public static void RenderBackground(DrawingContext drawingContext) { Current.RenderBackground(drawingContext); }

		#endregion

		#region Members

		private readonly IPartRenderer renderer;

		/// <summary>
		/// Two shared instances, each paired with one background strategy.
		/// </summary>
		private static readonly IListBoxRenderer ClassicImpl	= new WindowsListBoxRenderer(new ClassicPartRenderer());
		private static readonly IListBoxRenderer StyledImpl		= new WindowsListBoxRenderer(new StyledPartRenderer());

		#endregion

		#region Nested Types

		#region ClassicPartRenderer

		private class ClassicPartRenderer : IPartRenderer
		{
			void IPartRenderer.RenderBackground(DrawingContext drawingContext)
			{
				drawingContext.FillRectangle(SystemBrushes.Window);
				// Window-colored fill with a 3D border on all four sides.
				drawingContext.DrawBorder3D(edges: Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
			}
		}

		#endregion

		#region StyledPartRenderer

		private class StyledPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
		{
			#region IPartRenderer

			void IPartRenderer.RenderBackground(DrawingContext drawingContext)
			{
				// The element is the LISTBOX class at part 0, state 0, created once by the nested
				// Background class.
				var ve	= Theme.GetBackground();
				var r	= this.GetRenderer(ve);
				drawingContext.DrawBackground(r);
			}

			#endregion

			#region Nested Types

			private static class Theme
			{
				#region Methods

				public static VisualStyleElement GetBackground() { return Background.Get(); }

				#region Nested Types

				private static class Background
				{
					#region Methods

					public static VisualStyleElement Get() { return Element; }

					#endregion

					#region Members

					private static readonly VisualStyleElement Element	= VisualStyleElement.CreateElement("LISTBOX", 0, 0);

					#endregion
				}

				#endregion

				#endregion
			}

			#endregion
		}

		#endregion

		#region IPartRenderer

		private interface IPartRenderer { void RenderBackground(DrawingContext drawingContext); }

		#endregion

		#endregion
	}
}
