/*
 * Draws a group box in classic or themed style: a background, a frame whose top edge runs through
 * the middle of the caption line, and the caption text in a gap cut out of that frame. One shared
 * renderer exists per style, each wrapping a part renderer that supplies the background, the frame
 * and the default text colour, while the shared Render method does the layout. Current picks the
 * style from Application.RenderWithVisualStyles on every call.
 */
namespace Norsavex.Windows.Forms {
   using Norsavex.Drawing;
   using System.Drawing;
   using System.Windows.Forms;
   using System.Windows.Forms.VisualStyles;

   public sealed class WindowsGroupBoxRenderer : IGroupBoxRenderer {
      private static readonly IGroupBoxRenderer ClassicImpl = new WindowsGroupBoxRenderer(new ClassicPartRenderer());
      private static readonly IGroupBoxRenderer StyledImpl = new WindowsGroupBoxRenderer(new StyledPartRenderer());

      private readonly IGroupBoxPartRenderer partRenderer;

      private WindowsGroupBoxRenderer(IGroupBoxPartRenderer partRenderer) {
         this.partRenderer = partRenderer;
      }

      void IGroupBoxRenderer.Render(DrawingContext drawingContext, IGroupBox box) {
         partRenderer.RenderBackground(drawingContext, box);
         // Half the header height; for a 16 pixel header hh is 8, so the frame starts 8 pixels
         // down and the caption starts 8 pixels in from the left.
         int hh = box.HeaderHeight >> 1;
         Rectangle rect = drawingContext.Rect;
         Rectangle frect = rect;
         frect.Y += hh;
         frect.Height -= hh;
         string text = box.Text;
         Font font = box.Font;
         Size textSize = drawingContext.MeasureText(text, font, null, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);
         Rectangle textRect = new Rectangle(new Point(rect.X + hh, rect.Y), textSize);
         Rectangle textSelectRect = textRect;
         // Widening the caption box by 2 pixels on each side leaves a small gap between frame line
         // and text; excluding it from the clip keeps the frame from being drawn behind the
         // caption.
         textSelectRect.Inflate(2, 0);
         drawingContext.ExcludeClip(textSelectRect);
         partRenderer.RenderForeground(drawingContext.Create(frect), box);
         // The caption is skipped when empty or outside the clip; before drawing, the clip is set
         // back to the caption box that was excluded above.
         if (!string.IsNullOrEmpty(text) && textRect.IntersectsWith(drawingContext.Clip)) {
            drawingContext.SetClip(textSelectRect);
            drawingContext.RenderText(text, font, System.Drawing.ContentAlignment.MiddleCenter, box.ForegroundColor ?? partRenderer.Foreground, null, textRect, null,
               TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
         }
      }

      public static IGroupBoxRenderer Classic => ClassicImpl;
      public static IGroupBoxRenderer Styled => StyledImpl;
      /// <summary>
      /// Evaluated per call, so switching visual styles at runtime changes the renderer without
      /// rebuilding anything.
      /// </summary>
      public static IGroupBoxRenderer Current => Application.RenderWithVisualStyles ? Styled : Classic;
      public static void Render(DrawingContext drawingContext, IGroupBox box) => Current.Render(drawingContext, box);

      private interface IGroupBoxPartRenderer {
         Color Foreground { get; }
         void RenderBackground(DrawingContext drawingContext, IGroupBox box);
         void RenderForeground(DrawingContext drawingContext, IGroupBox box);
      }

      private class ClassicPartRenderer : IGroupBoxPartRenderer {
         Color IGroupBoxPartRenderer.Foreground => SystemColors.WindowText;

         void IGroupBoxPartRenderer.RenderBackground(DrawingContext drawingContext, IGroupBox box) {
            Rectangle rect = drawingContext.Intersected;
            if (!rect.IsDegenerated()) {
               drawingContext.FillRectangle(SystemBrushes.Control, rect);
            }
         }

         void IGroupBoxPartRenderer.RenderForeground(DrawingContext drawingContext, IGroupBox box) {
            drawingContext.DrawBorder3D(null, Border3DStyle.Etched, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
         }
      }

      private class StyledPartRenderer : WindowsVisualStyleRenderer, IGroupBoxPartRenderer {
         Color IGroupBoxPartRenderer.Foreground {
            get {
               VisualStyleRenderer renderer = GetRenderer(VisualStyleElement.Button.GroupBox.Normal);
               return renderer.GetColor(ColorProperty.TextColor);
            }
         }

         /// <summary>
         /// Controls get their parent's background painted behind them through the theme renderer,
         /// so the area around the frame matches the parent; other boxes get a plain control-colour
         /// fill.
         /// </summary>
         void IGroupBoxPartRenderer.RenderBackground(DrawingContext drawingContext, IGroupBox box) {
            Control? control = box as Control;
            if (control != null) {
               VisualStyleRenderer renderer = GetRenderer(VisualStyleElement.Button.GroupBox.Normal);
               drawingContext.DrawParentBackground(renderer, control);
            } else {
               Rectangle rect = drawingContext.Intersected;
               if (!rect.IsDegenerated()) {
                  drawingContext.FillRectangle(SystemBrushes.Control, rect);
               }
            }
         }

         /// <summary>
         /// The themed group-box element is drawn over the frame rectangle handed over by Render,
         /// producing the frame itself.
         /// </summary>
         void IGroupBoxPartRenderer.RenderForeground(DrawingContext drawingContext, IGroupBox box) {
            VisualStyleRenderer renderer = GetRenderer(VisualStyleElement.Button.GroupBox.Normal);
            drawingContext.DrawBackground(renderer);
         }
      }
   }
}
