/*
 * Draws address-book tree nodes by handing background, glyphs and text geometry to the Windows
 * tree renderer while drawing the foreground itself. The foreground is laid out left to right: an
 * optional check box, the node icon, a green or red dot for contacts, and then text filling the
 * remaining width. A single shared instance is exposed through Renderer, and the private
 * constructor prevents any others.
 */
using System.Drawing;
using System.Windows.Forms;

using Norsavex.Drawing;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	internal sealed class AddressBookTreeViewRenderer : ITreeViewRenderer
	{
		public static ITreeViewRenderer Renderer { get; } = new AddressBookTreeViewRenderer();

		private AddressBookTreeViewRenderer()
		{
		}

		public int ButtonWidth
		{
			get
			{
				return WindowsTreeViewRenderer.ButtonWidth;
			}
		}

		void ITreeViewRenderer.RenderBackground( DrawingContext context, ITreeView view )
		{
			WindowsTreeViewRenderer.RenderBackground( context, view );
		}

		void ITreeViewRenderer.RenderTreeViewNode( DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props )
		{
			// Both layers draw only when the context can draw. The foreground-only entry point
			// skips this check, and the implementation repeats it after clipping.
			if( context.CanDraw )
			{
				WindowsTreeViewRenderer.RenderTreeViewNodeBackground( context, node, props );
				this.RenderTreeViewNodeForegroundImpl( context, node, props );
			}
		}

		void ITreeViewRenderer.RenderTreeViewNodeBackground( DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props )
		{
			WindowsTreeViewRenderer.RenderTreeViewNodeBackground( context, node, props );
		}		

		void ITreeViewRenderer.RenderTreeViewNodeForeground( DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props )
		{
			this.RenderTreeViewNodeForegroundImpl( context, node, props );
		}

		void ITreeViewRenderer.RenderTreeViewNodeGlyph( DrawingContext context, TreeViewNodeState nodeState )
		{
			WindowsTreeViewRenderer.RenderTreeViewNodeGlyph( context, nodeState );
		}

		private void RenderTreeViewNodeForegroundImpl( DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props )
		{
			int buttonWidth = this.ButtonWidth;
			var textRect = WindowsTreeViewRenderer.CalcTextRect( node, context.Rect, props.Offset, buttonWidth, props.ItemHeight, props.Style.ShowRootLines );
			// Nodes whose text area misses the clip region are skipped. The context is then
			// narrowed to the text rectangle so nothing drawn later spills beyond it.
			if( !context.IsIntersectWithClip( textRect ) )
			{
				return;
			}

			context = context.Create( clip: textRect );
			if( !context.CanDraw )
			{
				return;
			}

			var style = props.Style;

			Rectangle rect = context.Rect;
			int x = rect.X;
			int itemSpacing = props.ItemSpacing;
			// Shifting left by one doubles the spacing, so a spacing of 2 gives a 4-pixel gap
			// after each glyph.
			int doubleItemSpacing = itemSpacing << 1;

			if( style.CheckBoxes )
			{
				Size size = WindowsCheckBoxRenderer.GlyphSize;

				// Centres the check box vertically: a 13-pixel box in a 17-pixel row starts
				// (17-13)>>1 = 2 pixels down.
				Rectangle checkBoxRect = new Rectangle( x + itemSpacing, rect.Y + ( ( rect.Height - size.Height ) >> 1 ), size.Width, size.Height );
				WindowsCheckBoxRenderer.RenderGlyph( context.Create( clip: checkBoxRect ), node );
				x += size.Width + doubleItemSpacing;
			}

			Color foreColor = ControlBase.DefaultColor;
			var font = props.Font ?? SystemFonts.MessageBoxFont;
			Font requiredFont = null;

			var glyphRenderer = props.GlyphRenderer;
			if( glyphRenderer != null )
			{
				var size = glyphRenderer.GlyphSize;
				int indicatorWidth = AddressBookImageProvider.IndicatorWidth;
				// The icon is drawn narrower by the indicator width, so a 26-pixel glyph becomes a
				// 16-pixel icon.
				size.Width -= indicatorWidth;
				Rectangle glyphRect = new Rectangle( x + itemSpacing, rect.Y + ( ( rect.Height - size.Height ) >> 1 ), size.Width, size.Height );
				glyphRenderer.Render( context, node, foreColor, glyphRect );

				var contact = node.Item as Contact;
				if( contact != null )
				{
					// With d = 10-4 = 6, the dot is a 6x6 circle centred in a 10-pixel strip of
					// full row height, placed after the icon and a doubled gap.
					int d = indicatorWidth - 4;
					Rectangle colorIndicatorRect = TypeExtensions.Extract( new Rectangle( x + doubleItemSpacing + size.Width, rect.Y, indicatorWidth, rect.Height ), new Size( d, d ), ContentAlignment.MiddleCenter );
					context.FillEllipse( contact.Online ? Brushes.Green : Brushes.Red, colorIndicatorRect );
					// Only contacts advance x by the indicator width, so folder text sits closer
					// to its icon.
					x += indicatorWidth;
				}

				x += size.Width + doubleItemSpacing;
			}

			// The text runs from one spacing past x to the clipped rectangle's right edge.
			Rectangle nodeTextRect = new Rectangle( x + itemSpacing, rect.Y, rect.Right - x - itemSpacing, rect.Height );

			try
			{
				context.RenderText( node.Text, requiredFont ?? font, ContentAlignment.MiddleLeft, foreColor, clip: nodeTextRect );
			}
			finally
			{
				if( requiredFont != null )
				{
					requiredFont.Dispose();
				}
			}
		}
	}
}
