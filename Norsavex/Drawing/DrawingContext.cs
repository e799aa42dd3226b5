using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Windows.Forms;

using WinFormsButtonState = System.Windows.Forms.ButtonState;

namespace Norsavex.Drawing
{
    /// <summary>
    /// A Graphics together with the bounds of the part being drawn (Rect) and a clip rectangle.
    /// Every drawing call is limited to Clip less the excluded areas; the caller's Graphics clip is
    /// restored after each call, so nothing set here leaks to the caller.
    /// </summary>
    public class DrawingContext
    {
        private const TextFormatFlags DefaultClipTextFlags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl
            | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding;

        private readonly Graphics graphics;
        private readonly Rectangle rect;
        private Rectangle clip;
        private List<Rectangle> excluded;

        /// <summary>
        /// Rect and Clip are the visible bounds of the Graphics; used for measuring.
        /// </summary>
        public DrawingContext(Graphics graphics)
            : this(graphics, Rectangle.Round(graphics.VisibleClipBounds))
        {
        }

        public DrawingContext(Graphics graphics, Rectangle rect)
            : this(graphics, rect, rect)
        {
        }

        public DrawingContext(Graphics graphics, Rectangle rect, Rectangle clip)
        {
            this.graphics = graphics;
            this.rect = rect;
            this.clip = clip;
        }

        public Rectangle Rect => rect;
        public Rectangle Clip => clip;
        public Rectangle Intersected => Rectangle.Intersect(rect, clip);

        /// <summary>
        /// False when the part lies wholly outside the clip or has no area.
        /// </summary>
        public bool CanDraw => graphics != null && !Intersected.IsDegenerated();

        public bool IsIntersectWithClip(Rectangle r)
        {
            return clip.IntersectsWith(r);
        }

        /// <summary>
        /// A child context. The first argument gives the child's bounds, and the clip is narrowed to
        /// them; the second narrows the clip only. Excluded areas carry over.
        /// </summary>
        public DrawingContext Create(Rectangle? clip = null, Rectangle? intersect = null)
        {
            var bounds = clip ?? rect;
            var childClip = clip.HasValue ? Rectangle.Intersect(this.clip, clip.Value) : this.clip;
            if (intersect.HasValue) {
                childClip = Rectangle.Intersect(childClip, intersect.Value);
            }
            var child = new DrawingContext(graphics, bounds, childClip);
            if (excluded != null) {
                child.excluded = new List<Rectangle>(excluded);
            }
            return child;
        }

        /// <summary>
        /// Cuts an area out of this context's clip, for all later drawing on it and its later children.
        /// </summary>
        public void ExcludeClip(Rectangle r)
        {
            (excluded ??= new List<Rectangle>()).Add(r);
        }

        /// <summary>
        /// Replaces the clip, dropping earlier exclusions.
        /// </summary>
        public void SetClip(Rectangle r)
        {
            clip = r;
            excluded = null;
        }

        public TextRenderingHint SetTextRenderingHint(TextRenderingHint hint)
        {
            var previous = graphics.TextRenderingHint;
            graphics.TextRenderingHint = hint;
            return previous;
        }

        private void Draw(Action<Graphics> draw)
        {
            var state = graphics.Save();
            try {
                graphics.IntersectClip(clip);
                if (excluded != null) {
                    foreach (var r in excluded) {
                        graphics.ExcludeClip(r);
                    }
                }
                draw(graphics);
            }
            finally {
                graphics.Restore(state);
            }
        }

        #region GDI+
        public void FillRectangle(Brush brush, Rectangle? rect = null)
        {
            Draw(g => g.FillRectangle(brush, rect ?? this.rect));
        }

        public void FillEllipse(Brush brush, Rectangle rect)
        {
            Draw(g => g.FillEllipse(brush, rect));
        }

        public void DrawLine(Pen pen, int x1, int y1, int x2, int y2)
        {
            Draw(g => g.DrawLine(pen, x1, y1, x2, y2));
        }

        /// <summary>
        /// The outline covers width + 1 by height + 1 pixels; deflate shrinks it by one so it stays
        /// inside the rectangle.
        /// </summary>
        public void DrawRectangle(Pen pen, Rectangle? rect = null, bool deflate = false)
        {
            var r = rect ?? this.rect;
            if (deflate) {
                r.Width -= 1;
                r.Height -= 1;
            }
            Draw(g => g.DrawRectangle(pen, r));
        }

        public void DrawImage(Image image, Rectangle rect)
        {
            Draw(g => g.DrawImage(image, rect));
        }

        public void DrawImageDisabled(Image image, Rectangle rect)
        {
            Draw(g => ControlPaint.DrawImageDisabled(g, image, rect.X, rect.Y, SystemColors.Control));
        }
        #endregion

        #region Classic
        public void DrawBorder3D(Rectangle? rect = null, Border3DStyle border3DStyle = Border3DStyle.Sunken,
            Border3DSide edges = Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom)
        {
            Draw(g => ControlPaint.DrawBorder3D(g, rect ?? this.rect, border3DStyle, edges));
        }

        public void DrawBorder(Rectangle rect, Color color, ButtonBorderStyle style)
        {
            Draw(g => ControlPaint.DrawBorder(g, rect, color, style));
        }

        public void DrawButton(WinFormsButtonState state, Rectangle? rect = null)
        {
            Draw(g => ControlPaint.DrawButton(g, rect ?? this.rect, state));
        }

        public void DrawComboButton(WinFormsButtonState state)
        {
            Draw(g => ControlPaint.DrawComboButton(g, rect, state));
        }

        public void DrawCheckBox(Rectangle? rect, WinFormsButtonState state)
        {
            Draw(g => ControlPaint.DrawCheckBox(g, rect ?? this.rect, state));
        }

        public void DrawMixedCheckBox(Rectangle? rect, WinFormsButtonState state)
        {
            Draw(g => ControlPaint.DrawMixedCheckBox(g, rect ?? this.rect, state));
        }

        public void DrawRadioButton(Rectangle? rect, WinFormsButtonState state)
        {
            Draw(g => ControlPaint.DrawRadioButton(g, rect ?? this.rect, state));
        }

        /// <summary>
        /// The rectangle is inflated by dx, dy first: negative values move the focus frame inwards.
        /// </summary>
        public void RenderFocusRect(Rectangle? rect = null, int dx = 0, int dy = 0)
        {
            var r = rect ?? this.rect;
            r.Inflate(dx, dy);
            Draw(g => g.RenderFocusRect(r));
        }
        #endregion

        #region Themed
        public void DrawBackground(VisualStyleRenderer renderer, Rectangle? rect = null)
        {
            Draw(g => renderer.DrawBackground(g, rect ?? this.rect, clip));
        }

        /// <summary>
        /// Nothing is drawn without a control.
        /// </summary>
        public void DrawParentBackground(VisualStyleRenderer renderer, Control control)
        {
            if (control != null) {
                Draw(g => renderer.DrawParentBackground(g, rect, control));
            }
        }

        public Size GetPartSize(VisualStyleRenderer renderer, ThemeSizeType type)
        {
            return renderer.GetPartSize(graphics, type);
        }

        public Padding GetThemeMargins(VisualStyleRenderer renderer, MarginProperty property)
        {
            return NativeMethods.GetThemeMargins(renderer, graphics, property);
        }
        #endregion

        #region Text
        public Size MeasureText(string text, Font font, bool? useGdiPlus = null, TextFormatFlags flags = GraphicsExtensions.DefaultFlags,
            StringFormat stringFormat = null, Size? proposedSize = null)
        {
            return graphics.MeasureText(text, font, useGdiPlus, flags, stringFormat, proposedSize);
        }

        /// <summary>
        /// Draws into rect (Rect when null); useGdiPlus selects GDI+ text instead of GDI.
        /// </summary>
        public void RenderText(string text, Font font, System.Drawing.ContentAlignment alignment, Color color, Color? backColor = null,
            Rectangle? rect = null, bool? useGdiPlus = null, TextFormatFlags formatFlags = GraphicsExtensions.DefaultFlags, StringFormat stringFormat = null)
        {
            if (string.IsNullOrEmpty(text)) {
                return;
            }
            Draw(g => g.RenderText(text, font, rect ?? this.rect, alignment, color, backColor, useGdiPlus, formatFlags, stringFormat: stringFormat));
        }

        /// <summary>
        /// Draws into the layout rectangle clip.
        /// </summary>
        public void RenderText(string text, Font font, System.Drawing.ContentAlignment alignment, Color color, Rectangle clip, TextFormatFlags flags = DefaultClipTextFlags)
        {
            RenderText(text, font, alignment, color, null, clip, null, flags);
        }

        /// <summary>
        /// useClearType draws GDI+ text, which follows the Graphics text rendering hint.
        /// </summary>
        public void RenderText(string text, Font font, System.Drawing.ContentAlignment alignment, Color color, Rectangle bounds, bool useClearType, TextFormatFlags formatFlags)
        {
            RenderText(text, font, alignment, color, null, bounds, useClearType, formatFlags);
        }
        #endregion
    }
}
