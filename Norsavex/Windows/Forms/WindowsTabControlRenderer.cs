/*
 * Paints tab controls in classic or themed style: the tab strip area, the page body and each page
 * header, and also reports page padding, header widths and whether a header state change needs a
 * repaint. A static facade forwards every call to Current, one of two shared instances chosen per
 * call from Application.RenderWithVisualStyles. Each instance lays out header text, image and
 * focus rectangle itself and leaves backgrounds, text colours, padding and repaint rules to its
 * style's part renderer. A header can be drawn whole, or as background and foreground in two
 * separate calls.
 */
namespace Norsavex.Windows.Forms {
   using Norsavex.Drawing;
   using System;
   using System.Drawing;
   using System.Windows.Forms;
   using System.Windows.Forms.VisualStyles;

   public sealed class WindowsTabControlRenderer : ITabControlRenderer {
      private static readonly ITabControlRenderer ClassicImpl = new WindowsTabControlRenderer(new ClassicPartRenderer());
      private static readonly ITabControlRenderer StyledImpl = new WindowsTabControlRenderer(new StyledPartRenderer());

      private readonly IPartRenderer renderer;
      /// <summary>
      /// Page padding from the part renderer, computed on the first read of PagePadding and reused
      /// afterwards.
      /// </summary>
      private Padding? padding;

      private WindowsTabControlRenderer(IPartRenderer renderer) {
         this.renderer = renderer;
      }

      /// <summary>
      /// Lays out header content the same way for both styles; the part renderer supplies only the
      /// text colour.
      /// </summary>
      private void RenderTabPageHeaderForegroundImpl(DrawingContext drawingContext, ITabPageHeader header) {
         TabPageHeaderState state = header.State;
         string text = header.Text;
         Image image = header.Image;
         // Nothing is laid out when there is neither text nor image, but the focus rectangle below
         // is still drawn.
         if (!string.IsNullOrEmpty(text) || image != null) {
            Rectangle rect = drawingContext.Rect;
            // A selected header is inset by the border size on every side; with a 2x2 border an
            // 80x24 header becomes 76x20 starting 2 pixels in.
            if (state.IsSelected) {
               Size borderSize = BorderHelper.BorderSize;
               rect.X += borderSize.Width;
               rect.Y += borderSize.Height;
               rect.Width -= borderSize.Width << 1;
               rect.Height -= borderSize.Height << 1;
            }
            rect = rect.Exclude(header.Padding);
            Font font = header.Font ?? SystemFonts.MessageBoxFont;
            if (image != null) {
               int width = image.Width;
               int height = image.Height;
               // The image sits at the left edge, centred vertically: a 16 pixel image in a 20
               // pixel box starts 2 pixels down, and in a 12 pixel box it starts 2 pixels up.
               Rectangle imageRect = new Rectangle(rect.X, rect.Y + ((rect.Height - height) >> 1), width, height);
               drawingContext.DrawImage(image, imageRect);
               // The text box then starts after the image plus a gap equal to the left padding,
               // matching the width CalculateDesiredTabPageHeaderWidth reserves.
               rect.X += width + header.Padding.Left;
               rect.Width -= width + header.Padding.Left;
            }
            if (state.IsSelected) {
               rect.Y -= 1;
            }
            // Text colour is the header's own foreground when set, otherwise the style's colour
            // for the current state.
            drawingContext.RenderText(text, font, System.Drawing.ContentAlignment.MiddleCenter, header.Foreground ?? renderer.GetForeColor(state), null, rect, null,
               TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding);
         }
         // The focus cue appears only on the selected header, and only while it has focus.
         if (state.IsSelected && state.IsFocused) {
            drawingContext.RenderFocusRect(null, -3, -3);
         }
      }

      Padding ITabControlRenderer.PagePadding => padding ?? (Padding)(padding = renderer.Padding);

      void ITabControlRenderer.RenderTabBackground(DrawingContext drawingContext, Control control) {
         // Every drawing entry point checks CanDraw first and draws nothing when it is false.
         if (drawingContext.CanDraw) {
            renderer.RenderTabBackground(drawingContext, control);
         }
      }

      /// <summary>
      /// Rejects a null header, then asks the part renderer using the header's current state
      /// together with the bits that changed.
      /// </summary>
      bool ITabControlRenderer.ShouldInvalidate(ITabPageHeader header, TabPageHeaderState changed) {
         if (header == null) {
            throw new ArgumentNullException(nameof(header));
         }
         return renderer.ShouldInvalidate(header.State, changed);
      }

      void ITabControlRenderer.RenderTabPageBackground(DrawingContext drawingContext) {
         if (drawingContext.CanDraw) {
            renderer.RenderTabPageBackground(drawingContext);
         }
      }

      /// <summary>
      /// Mirrors the foreground layout: text width plus both horizontal paddings, plus the image
      /// width and its left-padding gap. For text 40 wide, padding 6 on each side and a 16 pixel
      /// image the result is 40 + 12 + 16 + 6 = 74.
      /// </summary>
      int ITabControlRenderer.CalculateDesiredTabPageHeaderWidth(DrawingContext drawingContext, ITabPageHeader header) {
         string text = header.Text;
         Font font = header.Font;
         Padding padding = header.Padding;
         Image image = header.Image;
         int result = drawingContext.MeasureText(text, font, null, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding).Width + padding.Horizontal;
         if (image != null) {
            result += image.Width + padding.Left;
         }
         return result;
      }

      /// <summary>
      /// Draws a whole header in order, background first and content over it, after rejecting a
      /// null header.
      /// </summary>
      void ITabControlRenderer.RenderTabPageHeader(DrawingContext drawingContext, ITabPageHeader header) {
         if (header == null) {
            throw new ArgumentNullException(nameof(header));
         }
         if (drawingContext.CanDraw) {
            renderer.RenderHeader(drawingContext, header.State);
            RenderTabPageHeaderForegroundImpl(drawingContext, header);
         }
      }

      /// <summary>
      /// Background only; pairs with RenderTabPageHeaderForeground for callers that draw the two
      /// layers in separate passes.
      /// </summary>
      void ITabControlRenderer.RenderTabPageHeaderBackground(DrawingContext drawingContext, ITabPageHeader header) {
         if (drawingContext.CanDraw) {
            renderer.RenderHeader(drawingContext, header.State);
         }
      }

      void ITabControlRenderer.RenderTabPageHeaderForeground(DrawingContext drawingContext, ITabPageHeader header) {
         if (drawingContext.CanDraw) {
            RenderTabPageHeaderForegroundImpl(drawingContext, header);
         }
      }

      /// <summary>
      /// Picked per call from Application.RenderWithVisualStyles, so each static method below uses
      /// whichever style is active at that moment.
      /// </summary>
      public static ITabControlRenderer Current => Application.RenderWithVisualStyles ? Styled : Classic;
      public static ITabControlRenderer Classic => ClassicImpl;
      public static ITabControlRenderer Styled => StyledImpl;
      public static Padding PagePadding => Current.PagePadding;

      public static bool ShouldInvalidate(ITabPageHeader header, TabPageHeaderState changed) {
         return Current.ShouldInvalidate(header, changed);
      }

      public static void RenderTabBackground(DrawingContext drawingContext, Control control = null) {
         Current.RenderTabBackground(drawingContext, control);
      }

      public static void RenderTabPageBackground(DrawingContext drawingContext) {
         Current.RenderTabPageBackground(drawingContext);
      }

      public static int CalculateDesiredTabPageHeaderWidth(DrawingContext drawingContext, ITabPageHeader header) {
         return Current.CalculateDesiredTabPageHeaderWidth(drawingContext, header);
      }

      public static void RenderTabPageHeader(DrawingContext drawingContext, ITabPageHeader header) {
         Current.RenderTabPageHeader(drawingContext, header);
      }

      public static void RenderTabPageHeaderBackground(DrawingContext drawingContext, ITabPageHeader header) {
         Current.RenderTabPageHeaderBackground(drawingContext, header);
      }

      public static void RenderTabPageHeaderForeground(DrawingContext drawingContext, ITabPageHeader header) {
         Current.RenderTabPageHeaderForeground(drawingContext, header);
      }

      /// <summary>
      /// Style-specific pieces the wrapper delegates to: page padding, per-state text colour, the
      /// repaint rule and the three kinds of background.
      /// </summary>
      private interface IPartRenderer {
         Padding Padding { get; }
         Color GetForeColor(TabPageHeaderState state);
         bool ShouldInvalidate(TabPageHeaderState current, TabPageHeaderState changed);
         void RenderTabBackground(DrawingContext drawingContext, Control? control);
         void RenderTabPageBackground(DrawingContext drawingContext);
         void RenderHeader(DrawingContext drawingContext, TabPageHeaderState state);
      }

      private class ClassicPartRenderer : IPartRenderer {
         /// <summary>
         /// Flag values outside Border3DSide's named members, combined with the side flags and
         /// passed through DrawBorder3D.
         /// </summary>
         private const Border3DSide Diagonal = (Border3DSide)0x10;
         private const Border3DSide Soft = (Border3DSide)0x1000;

         /// <summary>
         /// Pages are inset by the system border size on every side.
         /// </summary>
         Padding IPartRenderer.Padding {
            get {
               Size borderSize = BorderHelper.BorderSize;
               return new Padding(borderSize.Width, borderSize.Height, borderSize.Width, borderSize.Height);
            }
         }

         Color IPartRenderer.GetForeColor(TabPageHeaderState state) => state.IsDisabled ? SystemColors.GrayText : ControlBase.DefaultColor;

         /// <summary>
         /// Classic headers draw no hot look, so only disabled or selected changes repaint, plus a
         /// focus change on the selected header, whose focus rectangle must appear or vanish.
         /// </summary>
         bool IPartRenderer.ShouldInvalidate(TabPageHeaderState current, TabPageHeaderState changed) {
            return changed.IsDisabled || changed.IsSelected || (changed.IsFocused && current.IsSelected);
         }

         void IPartRenderer.RenderTabBackground(DrawingContext drawingContext, Control? control) {
            drawingContext.FillRectangle(SystemBrushes.Control);
            drawingContext.DrawBorder3D(null, Border3DStyle.Raised, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom | Soft);
         }

         void IPartRenderer.RenderTabPageBackground(DrawingContext drawingContext) => drawingContext.FillRectangle(SystemBrushes.Control);

         /// <summary>
         /// Draws a raised tab with no bottom edge, then redraws the two top corners: each 2x3
         /// patch is refilled and a diagonal edge drawn one pixel lower. For a header at X 10 and
         /// width 60, the right patch covers x 68 to 69 and the left x 10 to 11.
         /// </summary>
         void IPartRenderer.RenderHeader(DrawingContext drawingContext, TabPageHeaderState state) {
            drawingContext.FillRectangle(SystemBrushes.Control);
            Rectangle rectangle = drawingContext.Rect;
            Rectangle rect = rectangle;
            if (state.IsSelected) {
               rect.Height -= 1;
            }
            drawingContext.DrawBorder3D(rect, Border3DStyle.Raised, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Soft);
            rect = new Rectangle(rectangle.Right - 2, rectangle.Top, 2, 3);
            drawingContext.FillRectangle(SystemBrushes.Control, rect);
            rect.Y += 1;
            drawingContext.DrawBorder3D(rect, Border3DStyle.Raised, Diagonal | Border3DSide.Right | Border3DSide.Bottom | Soft);
            rect = new Rectangle(rectangle.Left, rectangle.Top, 2, 3);
            drawingContext.FillRectangle(SystemBrushes.Control, rect);
            rect.Y += 1;
            drawingContext.DrawBorder3D(rect, Border3DStyle.Raised, Diagonal | Border3DSide.Top | Border3DSide.Right | Soft);
         }
      }

      private class StyledPartRenderer : WindowsVisualStyleRenderer, IPartRenderer {
         /// <summary>
         /// Elements of the TAB theme class, each created once in a static field of its own nested
         /// class and shared afterwards.
         /// </summary>
         private static class Theme {
            private const string TabClass = "TAB";

            public static VisualStyleElement GetPane() => Pane.Get();
            public static VisualStyleElement GetBody() => Body.Get();
            public static VisualStyleElement GetPageHeader(TabPageHeaderState state) => Header.Get(state);

            private static class Pane {
               private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(TabClass, 9, 0);

               public static VisualStyleElement Get() => Element;
            }

            private static class Body {
               private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(TabClass, 10, 0);

               public static VisualStyleElement Get() => Element;
            }

            private static class Header {
               private const int Part = 1;
               private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(TabClass, Part, 1);
               private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(TabClass, Part, 2);
               private static readonly VisualStyleElement Selected = VisualStyleElement.CreateElement(TabClass, Part, 3);
               private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement(TabClass, Part, 4);

               /// <summary>
               /// Priority is disabled, then selected, then hot, so a selected tab under the mouse
               /// still draws as selected.
               /// </summary>
               public static VisualStyleElement Get(TabPageHeaderState state) {
                  return state.IsDisabled ? Disabled :
                     state.IsSelected ? Selected :
                     state.IsHot ? Hot :
                     Normal;
               }
            }
         }

         /// <summary>
         /// Reads the pane part's sizing margins, measured against a screen Graphics that is
         /// disposed after the call.
         /// </summary>
         Padding IPartRenderer.Padding {
            get {
               VisualStyleElement element = Theme.GetPane();
               VisualStyleRenderer renderer = GetRenderer(element);
               using Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
               return NativeMethods.GetThemeMargins(renderer, graphics, MarginProperty.SizingMargins);
            }
         }

         /// <summary>
         /// Text colour comes from the theme element for the header's state, so disabled, selected
         /// and hot tabs can each differ.
         /// </summary>
         Color IPartRenderer.GetForeColor(TabPageHeaderState state) {
            VisualStyleElement element = Theme.GetPageHeader(state);
            return GetRenderer(element).GetColor(ColorProperty.TextColor);
         }

         /// <summary>
         /// Any header that is or becomes disabled or selected repaints, as does any change in hot
         /// state; a header that is neither and sees only a focus change does not.
         /// </summary>
         bool IPartRenderer.ShouldInvalidate(TabPageHeaderState current, TabPageHeaderState changed) {
            if (current.IsDisabled | changed.IsDisabled) {
               return true;
            }
            if (current.IsSelected | changed.IsSelected) {
               return true;
            }
            if (current.IsSelected && changed.IsFocused) {
               return true;
            }
            return changed.IsHot;
         }

         void IPartRenderer.RenderTabBackground(DrawingContext drawingContext, Control? control) {
            VisualStyleElement element = Theme.GetPane();
            VisualStyleRenderer renderer = GetRenderer(element);
            drawingContext.DrawBackground(renderer);
         }

         void IPartRenderer.RenderTabPageBackground(DrawingContext drawingContext) {
            VisualStyleElement element = Theme.GetBody();
            VisualStyleRenderer renderer = GetRenderer(element);
            drawingContext.DrawBackground(renderer);
         }

         /// <summary>
         /// Each header state maps to its own theme element, so the state alone decides the tab's
         /// look.
         /// </summary>
         void IPartRenderer.RenderHeader(DrawingContext drawingContext, TabPageHeaderState state) {
            VisualStyleElement element = Theme.GetPageHeader(state);
            VisualStyleRenderer renderer = GetRenderer(element);
            drawingContext.DrawBackground(renderer);
         }
      }
   }
}
