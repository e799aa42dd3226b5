using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Draws a progress bar for a bar object by handing the background, the filled chunk and an
	/// optional moving overlay to one of three part renderers, each chosen by the static properties
	/// at the end of the class.
	/// </summary>
	internal class WindowsProgressBarRenderer : IProgressBarRenderer
	{
		/// <summary>
		/// Set of drawing steps that each look differs in; the outer Render calls them in order:
		/// background, then chunk, then animation only if SupportAnimating is true.
		/// </summary>
		private interface IPartRenderer
		{
			bool SupportAnimating { get; }

			int DesiredHeight { get; }

			void RenderBackground(DrawingContext drawingContext, Control ctrl);

			void RenderChunk(DrawingContext drawingContext);

			void RenderAnimating(DrawingContext drawingContext, int value);
		}

		/// <summary>
		/// Base for the themed looks; it shares the background element and the fixed height, and
		/// the subclasses supply only the chunk and the animation.
		/// </summary>
		private abstract class StyledPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
		{
			protected static readonly VisualStyleElement BackgroundElement = 
				VisualStyleElement.CreateElement( "PROGRESS", 1, 0 );

			private const int DesiredHeightValue = 16;

			protected abstract bool SupportAnimatingImpl { get; }

			protected abstract void RenderChunkImpl(DrawingContext drawingContext);

			protected abstract void RenderAnimatingImpl(DrawingContext drawingContext, int value);

			#region IPartRenderer Members

			bool IPartRenderer.SupportAnimating
			{
				get { return SupportAnimatingImpl; }
			}

			int IPartRenderer.DesiredHeight
			{
				get { return DesiredHeightValue; }
			}

			/// <summary>
			/// When ctrl is non-null the parent's background is painted first, then the themed
			/// background over the whole context; with a null ctrl only the themed background is
			/// drawn.
			/// </summary>
			public void RenderBackground(DrawingContext drawingContext, Control ctrl)
			{
				VisualStyleRenderer renderer = GetRenderer(BackgroundElement);
				if( ctrl != null )
				{
					drawingContext.DrawParentBackground( renderer, ctrl );
				}

				drawingContext.DrawBackground( renderer, null );
			}

			public void RenderChunk(DrawingContext drawingContext)
			{
				RenderChunkImpl(drawingContext);
			}

			public void RenderAnimating(DrawingContext drawingContext, int value)
			{
				RenderAnimatingImpl(drawingContext, value);
			}

			#endregion
		}

		/// <summary>
		/// Themed look without animation, so the outer Render never calls RenderAnimatingImpl here
		/// and that method throws.
		/// </summary>
		private class XpPartRenderer : StyledPartRenderer
		{
			private static readonly VisualStyleElement ChunkElement = 
				VisualStyleElement.CreateElement( "PROGRESS", 3, 0 );

			protected override bool SupportAnimatingImpl
			{
				get { return false; }
			}

			protected override void RenderChunkImpl(DrawingContext drawingContext)
			{
				Rectangle rect = CalcChunkBounds(drawingContext);
				VisualStyleRenderer renderer = GetRenderer(ChunkElement);
				drawingContext.DrawBackground(renderer, rect);
			}

			/// <summary>
			/// Shrinks the chunk area by the background element's sizing margins, so the chunk fits
			/// inside the frame that RenderBackground drew.
			/// </summary>
			private Rectangle CalcChunkBounds(DrawingContext drawingContext)
			{
				VisualStyleRenderer renderer = GetRenderer(BackgroundElement);
				Padding sizingMargins = 
					drawingContext.GetThemeMargins(renderer, MarginProperty.SizingMargins);
				return drawingContext.Rect.Exclude(sizingMargins);
			}

			protected override void RenderAnimatingImpl(DrawingContext drawingContext, int value)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Unthemed look used when visual styles are off: a sunken 3D border with the chunk filled
		/// in the system highlight colour.
		/// </summary>
		private class ClassicPartRenderer : IPartRenderer
		{
			#region IPartRenderer Members

			private const int DesiredHeightValue = 16;

			bool IPartRenderer.SupportAnimating
			{
				get { return false; }
			}

			int IPartRenderer.DesiredHeight
			{
				get { return DesiredHeightValue; }
			}

			public void RenderBackground(DrawingContext drawingContext, Control ctrl)
			{
				drawingContext.DrawBorder3D(null, 
					Border3DStyle.SunkenOuter,
					Border3DSide.Top | Border3DSide.Left | Border3DSide.Right | Border3DSide.Bottom );
			}

			public void RenderChunk(DrawingContext drawingContext)
			{
				Rectangle rect = drawingContext.Rect;
				// Shrinks the chunk by 2 pixels on every side, e.g. a 75x16 chunk at (0,0) becomes
				// 71x12 at (2,2), leaving the border visible.
				rect.Inflate( -2, -2 );
				drawingContext.FillRectangle( SystemBrushes.Highlight, rect );
			}

			public void RenderAnimating(DrawingContext drawingContext, int value)
			{
				throw new NotSupportedException();
			}

			#endregion
		}

		/// <summary>
		/// Themed look whose chunk fills its whole context and which also draws a moving overlay.
		/// </summary>
		private class VistaPartRenderer : StyledPartRenderer
		{
			private static readonly VisualStyleElement ChunkElement = 
				VisualStyleElement.CreateElement( "PROGRESS", 5, 1 );

			private static readonly VisualStyleElement MoveOverlayElement = 
				VisualStyleElement.CreateElement( "PROGRESS", 8, 0 );

			protected override bool SupportAnimatingImpl
			{
				get { return true; }
			}

			/// <summary>
			/// Value is read as a percentage of the width. The overlay is centred on that point,
			/// e.g. rect.X=0, Width=200, value=50 and an overlay width of 20 give a strip at X=90,
			/// 20 wide and as tall as the rect. It is drawn only if that strip meets the clip.
			/// </summary>
			protected override void RenderAnimatingImpl(DrawingContext drawingContext, int value)
			{
				VisualStyleRenderer renderer = GetRenderer(MoveOverlayElement);
				var s = drawingContext.GetPartSize(renderer, ThemeSizeType.True);
				int w = s.Width;

				Rectangle rect = drawingContext.Rect;
				Rectangle rect2 = new Rectangle(
					rect.X - (w >> 1) + (int) (rect.Width*value/100f),
					rect.Y, w, rect.Height );

				if( drawingContext.IsIntersectWithClip(rect2) )
				{
					drawingContext.DrawBackground(renderer, rect2);
				}
			}

			protected override void RenderChunkImpl(DrawingContext drawingContext)
			{
				VisualStyleRenderer renderer = GetRenderer(ChunkElement);
				drawingContext.DrawBackground(renderer, null);
			}
		}

		private WindowsProgressBarRenderer(IPartRenderer renderer)
		{
			this.renderer = renderer;
		}

		private readonly IPartRenderer renderer;

		#region IProgressBarRenderer Members

		bool IProgressBarRenderer.SupportAnimating
		{
			get { return renderer.SupportAnimating; }
		}

		int IProgressBarRenderer.DesiredHeight
		{
			get { return renderer.DesiredHeight; }
		}

		/// <summary>
		/// A null bar throws before CanDraw is checked, so the argument is validated even when
		/// nothing would be drawn.
		/// </summary>
		void IProgressBarRenderer.Render(DrawingContext drawingContext, IProgressBar bar)
		{
			if( bar == null ) throw new ArgumentNullException("bar");
			if( !drawingContext.CanDraw ) return;

			renderer.RenderBackground(drawingContext, bar as Control);

			int min = bar.Min;
			int max = bar.Max;

			// When min >= max only the background is drawn, which also avoids dividing by zero
			// below.
			if( min < max )
			{
				// Fraction filled, e.g. min=0, max=200, Value=50 gives r=0.25; with a 300-pixel
				// client width the chunk is Math.Round(75)=75 pixels wide, starting at the
				// client's left edge.
				float r = (float) (bar.Value - min)/(max - min);
				Rectangle rcClient = drawingContext.Rect;
				Rectangle rcChunk = rcClient;
				rcChunk.Width = (int) Math.Round(r*rcClient.Width);
				if( drawingContext.IsIntersectWithClip(rcChunk) )
				{
					renderer.RenderChunk(drawingContext.Create(rcChunk, null));
					// The overlay is drawn only when the look supports it and AnimateProgress is
					// positive, and only after the chunk, so it lies on top of the chunk.
					if( renderer.SupportAnimating && bar.AnimateProgress > 0 )
					{
						renderer.RenderAnimating(drawingContext.Create(null, rcChunk), bar.AnimateProgress);
					}
				}
			}
		}

		/// <summary>
		/// One instance per look, created once and returned to every caller by the properties
		/// below.
		/// </summary>
		private static readonly IProgressBarRenderer VistaImpl =
			new WindowsProgressBarRenderer( new VistaPartRenderer() );

		private static readonly IProgressBarRenderer XpImpl = 
			new WindowsProgressBarRenderer( new XpPartRenderer() );

		private static readonly IProgressBarRenderer ClassicImpl = 
			new WindowsProgressBarRenderer( new ClassicPartRenderer() );

		public static IProgressBarRenderer Vista
		{
			get { return VistaImpl; }
		}

		public static IProgressBarRenderer Xp
		{
			get { return XpImpl; }
		}

		public static IProgressBarRenderer Classic
		{
			get { return ClassicImpl; }
		}

		/// <summary>
		/// Chosen again on each access: Classic when visual styles are off, otherwise Vista or Xp
		/// by OS version.
		/// </summary>
		public static IProgressBarRenderer Current
		{
			get
			{
				return Application.RenderWithVisualStyles ? 
					(OsHelper.IsVistaOrLater ? Vista : Xp) : Classic;
			}
		}

		/// <summary>
		/// These static members forward to Current, so their result follows the visual-style
		/// setting at the time of the call.
		/// </summary>
		public static bool SupportAnimating
		{
			get { return Current.SupportAnimating; }
		}

		public static int DesiredHeight
		{
			get { return Current.DesiredHeight; }
		}

		public static void Render(DrawingContext drawingContext, IProgressBar bar)
		{
			Current.Render(drawingContext, bar);
		}

		#endregion
	}
}
