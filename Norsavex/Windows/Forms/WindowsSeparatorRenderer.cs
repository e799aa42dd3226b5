/*
 * Draws a horizontal separator line with an optional title at its left. Render measures the title
 * on one line, draws it vertically centred, and then narrows the rectangle past it. The remaining
 * area goes, as a child context, to one of two part renderers: classic uses an etched 3D edge, and
 * styled uses a line in the group box border colour. Current picks between the two shared
 * instances on each call, depending on visual styles.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms {
    internal sealed class WindowsSeparatorRenderer: ISeparatorRenderer {
        private interface IPartRenderer {
            void RenderBackground(DrawingContext drawingContext, ISeparator separator);
        }

        private sealed class ClassicPartRenderer: IPartRenderer {
            public void RenderBackground(DrawingContext drawingContext, ISeparator separator) {
                var rect = drawingContext.Rect;
                // The middle row is top plus half the height via a right shift; a rect with top 10
                // and height 20 gives y 20.
                var y = rect.Top+(rect.Height>>1);
                // Only the top side of the etched border is drawn, starting one pixel above the
                // middle row.
                drawingContext.DrawBorder3D(new Rectangle(rect.Left, y-1, rect.Width, y+1), Border3DStyle.Etched, Border3DSide.Top);
            }
        }

        private sealed class StyledPartRenderer: WindowsVisualStyleRenderer, IPartRenderer {
            public void RenderBackground(DrawingContext drawingContext, ISeparator separator) {
                // The group box element is used only for its border colour hint and for the parent
                // background.
                var renderer = GetRenderer(VisualStyleElement.Button.GroupBox.Normal);
                var control = separator as Control;
                // The parent background is painted only when the separator is a Control.
                if(control != null)
                    drawingContext.DrawParentBackground(renderer, control);
                var rect = drawingContext.Rect;
                var y = rect.Top+(rect.Height>>1);
                // The pen is created per call and disposed by the using block after the one line
                // is drawn.
                using(var pen = new Pen(renderer.GetColor(ColorProperty.BorderColorHint)))
                    drawingContext.DrawLine(pen, rect.Left, y, rect.Right, y);
            }
        }

        /// <summary>
        /// The gap in pixels between the end of the title and the start of the line.
        /// </summary>
        private const int Spacing = 2;

        private readonly IPartRenderer partRenderer;

        private WindowsSeparatorRenderer(IPartRenderer partRenderer) {
            this.partRenderer = partRenderer;
        }

        void ISeparatorRenderer.Render(DrawingContext drawingContext, ISeparator separator) {
            // When the context cannot draw, neither the title nor the line is drawn.
            if(!drawingContext.CanDraw)
                return;
            // section title
            var text = separator.Text;
            var rect = drawingContext.Rect;
            if(!String.IsNullOrEmpty(text)) {
                var font = separator.Font ?? SystemFonts.IconTitleFont;
                // The title is measured on a single line with the same font later used to draw it;
                // a missing font falls back to the icon title font.
                var defaultSize = drawingContext.MeasureText(text, font, null, TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding | TextFormatFlags.SingleLine, null, null);
                int titleWidth = defaultSize.Width + Spacing;
                drawingContext.RenderText(text, font, System.Drawing.ContentAlignment.MiddleLeft, separator.ForeColor, null, new Rectangle(rect.X, rect.Y, titleWidth, rect.Height),
                    null, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                // The line area starts after the title plus the gap; a 50-pixel title moves the
                // line to X + 52.
                rect.X += titleWidth;
                rect.Width -= titleWidth;
            }
            // A child context on the remaining rectangle makes the part renderer's Rect cover only
            // the line area, so its vertical middle and horizontal span exclude the title.
            RenderBackgroundImpl(drawingContext.Create(rect, null), separator);
        }

        private static readonly ISeparatorRenderer ClassicImpl = new WindowsSeparatorRenderer(new ClassicPartRenderer());
        private static readonly ISeparatorRenderer StyledImpl = new WindowsSeparatorRenderer(new StyledPartRenderer());

        public static ISeparatorRenderer Current {
            get {
                // Checked on every access: without visual styles the classic etched line is used,
                // and otherwise the themed line.
                if(!Application.RenderWithVisualStyles)
                    return Classic;
                return Styled;
            }
        }

        public static ISeparatorRenderer Classic {
            get { return ClassicImpl; }
        }

        public static ISeparatorRenderer Styled {
            get { return StyledImpl; }
        }

        public static void Render(DrawingContext drawingContext, ISeparator separator) {
            Current.Render(drawingContext, separator);
        }

        private void RenderBackgroundImpl(DrawingContext drawingContext, ISeparator separator) {
            partRenderer.RenderBackground(drawingContext, separator);
        }
    }
}
