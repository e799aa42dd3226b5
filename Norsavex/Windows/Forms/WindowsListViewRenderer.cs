using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Drawing2D;
using Norsavex.Drawing;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Norsavex.Windows.Forms
{
    /// <content>
    /// A collection of the static members.
    /// </content>
    public sealed partial class WindowsListViewRenderer : IListViewRenderer
    {
        /// <summary>
        /// Spacing between header text and sort arrow.
        /// </summary>
        private const int ArrowSpacing = 2;

        /// <summary>
        /// Width of header filter button.
        /// </summary>
        private const int HeaderButtonWidthValue = 16;

        /// <summary>
        /// Key of the thread local border pen.
        /// </summary>
        private static readonly object BorderPenKey = new object();

        /// <summary>
        /// Key of the thread local even row background brush.
        /// </summary>
        private static readonly object EvenBackgroundBrushKey = new object();

        /// <summary>
        /// Key of the thread local line pen.
        /// </summary>
        private static readonly object LinePenKey = new object();

        /// <summary>
        /// Render state of list view.
        /// </summary>
        private readonly IListViewPartRenderer renderer;

        /// <summary>
        /// Initializes a new instance of the WindowsListViewRenderer class. This is a private constructor.
        /// </summary>
        /// <param name="renderer">
        /// The real render component.
        /// </param>
        private WindowsListViewRenderer(IListViewPartRenderer renderer)
        {
            // The part renderer is the only per-style state; every instance is built once by the
            // static Classic, Xp, Vista and Win7 properties, so all callers share it.
            this.renderer = renderer;
        }

        /// <summary>
        /// Gets width of filter button.
        /// </summary>
        int IListViewRenderer.HeaderButtonWidth
        {
            // Always the constant, even though CalculateHeaderButtonBounds goes through the
            // interface; RenderHeader below also uses the constant directly, so both paths agree.
            get { return HeaderButtonWidthValue; }
        }

        /// <summary>
        /// Gets control border color.
        /// </summary>
        Color IListViewRenderer.BorderColor
        {
            get { return renderer.BorderColor; }
        }

        /// <summary>
        /// Calculates header cell padding.
        /// </summary>
        /// <param name="font">
        /// Font to use.
        /// </param>
        /// <returns>
        /// Header padding.
        /// </returns>
        Padding IListViewRenderer.CalculateHeaderPadding(Font font)
        {
            return renderer.CalculateHeaderPadding(font);
        }

        /// <summary>
        /// Calculates item cell padding.
        /// </summary>
        /// <param name="font">
        /// Font to use.
        /// </param>
        /// <returns>
        /// Item padding.
        /// </returns>
        Padding IListViewRenderer.CalculateItemPadding(Font font)
        {
            return renderer.CalculateItemPadding(font);
        }

        /// <summary>
        /// Determines whether the header needs to be redrawn.
        /// </summary>
        /// <param name="changed">
        /// Previous and current state change collection.
        /// </param>
        /// <returns>
        /// true if the header need to be redrawn, false if it does not.
        /// </returns>
        bool IListViewRenderer.ShouldHeaderInvalidate(ListViewHeaderState changed)
        {
            return renderer.ShouldHeaderInvalidate(changed);
        }

        /// <summary>
        /// Determines whether the item needs to be redrawn.
        /// </summary>
        /// <param name="changed">
        /// Previous and current state change collection.
        /// </param>
        /// <returns>
        /// true if the item need to be redrawn, false if it does not.
        /// </returns>
        bool IListViewRenderer.ShouldItemInvalidate(ListViewItemState changed)
        {
            return renderer.ShouldItemInvalidate(changed);
        }

        /// <summary>
        /// Render header item.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="listViewHeader">
        /// Item to render.
        /// </param>
        void IListViewRenderer.RenderHeader(DrawingContext drawingContext, IListViewHeader listViewHeader)
        {
            // Only the header is checked; a null drawing context is not guarded and fails at the
            // CanDraw access.
            if (listViewHeader == null)
            {
                throw new ArgumentNullException("listViewHeader");
            }

            // Checked after the argument test, so a null header throws even when nothing would be
            // drawn.
            if (!drawingContext.CanDraw)
            {
                return;
            }

            // The item background is drawn first and unconditionally so the filter button, arrow
            // and text all paint over it.
            this.renderer.RenderHeaderItemBackground(drawingContext, listViewHeader);

            var rect = drawingContext.Rect;
            var textRect = rect;
            if (listViewHeader.Filterable)
            {
                // The button takes the right edge of the cell, clamped to the cell width; with a
                // 10 pixel wide cell it covers all 10 pixels and leaves the text no room.
                var filterRect = CalculateHeaderButtonBoundsCore(rect, HeaderButtonWidthValue);
                // The button is skipped when outside the clip, but its width is still removed from
                // the text area so the text layout does not shift between partial and full
                // repaints.
                if (drawingContext.IsIntersectWithClip(filterRect))
                {
                    this.renderer.RenderFilterButton(drawingContext.Create(filterRect), listViewHeader);
                }

                // The text area loses the button width even if nothing was drawn, keeping the text
                // from running under the button.
                textRect.Width -= filterRect.Width;
            }

            var text = listViewHeader.Text;
            // Empty or null text ends the method here, so a sorted column with no caption shows no
            // arrow either.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var font = listViewHeader.Font;
            var padding = this.renderer.CalculateHeaderPadding(font);
            // Padding comes from the style's renderer, so the text box differs between classic,
            // XP, Vista and Windows 7.
            textRect = textRect.Exclude(padding);
            // If the padded text area is off the clip, both the arrow and the text are skipped
            // since the arrow is placed inside that area.
            if (!drawingContext.IsIntersectWithClip(textRect))
            {
                return;
            }

            // Vista and Windows 7 return false here because their header item background already
            // draws a themed sort arrow; drawing this glyph too would show two arrows.
            if (this.renderer.ShouldRenderSortArrow)
            {
                var state = listViewHeader.State;
                if (listViewHeader.Sortable && state.IsSorted)
                {
                    // The text is measured with the same single-line, no-padding flags used to
                    // draw it, so the arrow lands right after the visible text.
                    var size = drawingContext.MeasureText(text, font, null, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding);
                    // The arrow font is two points larger than the header font and is disposed
                    // after this one draw.
                    using (var arrowFont = Marlett.CreateFont(font.SizeInPoints + 2))
                    {
                        Color textColor = SystemColors.ControlDark;
                        // The font height is used as the arrow box width, giving a roughly square
                        // glyph cell.
                        var arrowWidth = arrowFont.Height;
                        // textRect is passed by reference and is shrunk or moved to leave room for
                        // the arrow before the caption is drawn below.
                        var arrowRect = CalculateSortArrowRect(ref textRect, size, arrowWidth, listViewHeader.Alignment ?? ContentAlignment.MiddleLeft);
                        drawingContext.RenderText(state.IsSortedDown ? Marlett.DownArrow : Marlett.UpArrow, arrowFont, ContentAlignment.MiddleCenter, textColor, null, arrowRect, true, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
                    }
                }
            }

            // Drawn last with end ellipsis, so a caption too long for the space left by the button
            // and arrow is cut with an ellipsis.
            drawingContext.RenderText(text, font, listViewHeader.Alignment ?? ContentAlignment.MiddleLeft, this.renderer.HeaderForeground, null, textRect, null, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Render item.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="item">
        /// Item to render.
        /// </param>
        /// <param name="props">
        /// Render props.
        /// </param>
        void IListViewRenderer.RenderItem(DrawingContext drawingContext, IListViewItem item, RenderListViewItemProps props)
        {
            // Lines and bands are drawn before the style renderer so selection and text paint on
            // top of them.
            if (!drawingContext.CanDraw)
            {
                return;
            }

            var windowWidth = props.WindowWidth;
            var rect = drawingContext.Rect;
            var clip = drawingContext.Clip;

            if (props.ShowLines)
            {
                // The gridline sits on the last pixel row of the item, inside the item rectangle.
                var lineY = rect.Bottom - 1;
                // The line is drawn only when its row is within the clip vertically.
                if (clip.Y <= lineY && lineY <= clip.Bottom)
                {
                    // The line spans from the clip left edge (not below zero) to the smaller of
                    // the window width and the clip right edge, so it covers the whole row width
                    // rather than just the item.
                    var lineX1 = 0 < clip.X ? clip.X : 0;
                    var lineX2 = windowWidth < clip.Right ? windowWidth : clip.Right;
                    drawingContext.DrawLine(LinePen, lineX1, lineY, lineX2, lineY);
                }
            }

            // Bands go on even indexes only, zero included, so the first row is shaded; the band
            // spans the full window width.
            if (props.ShowBands && ((item.Index & 1) == 0))
            {
                var bandRect = new Rectangle(0, rect.Top, windowWidth, rect.Height);
                // The brush is mostly transparent black, so it darkens whatever is beneath instead
                // of replacing it.
                drawingContext.FillRectangle(EvenBackgroundBrush, bandRect);
            }

            renderer.RenderItem(drawingContext, item, props);
        }

        /// <summary>
        /// Render item background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="state">
        /// Item state.
        /// </param>
        /// <param name="focused">
        /// Whether focused.
        /// </param>
        /// <param name="hideSelection">
        /// Whether hided selection.
        /// </param>
        void IListViewRenderer.RenderItemBackground(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection)
        {
            this.renderer.RenderItemBackground(drawingContext, state, focused, hideSelection);
        }

        /// <summary>
        /// Render header background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        void IListViewRenderer.RenderHeaderBackground(DrawingContext drawingContext)
        {
            if (!drawingContext.CanDraw)
            {
                return;
            }

            renderer.RenderHeaderBackground(drawingContext);
        }

        /// <summary>
        /// Render list view background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        void IListViewRenderer.RenderBackground(DrawingContext drawingContext)
        {
            if (!drawingContext.CanDraw)
            {
                return;
            }

            renderer.RenderBackground(drawingContext);
        }

        /// <summary>
        /// Gets instance of the list view renderer that draws according to the current appearance setting.
        /// </summary>
        public static IListViewRenderer Current
        {
            get
            {
                // Without visual styles the classic renderer is used regardless of the system
                // version.
                if (!Application.RenderWithVisualStyles)
                {
                    return Classic;
                }

                // Checked from newest to oldest, so a Windows 7 system never gets the Vista
                // renderer.
                if (OsHelper.IsWin7OrLater)
                {
                    return Win7;
                }

                if (OsHelper.IsVistaOrLater)
                {
                    return Vista;
                }

                return Xp;
            }
        }

        /// <summary>
        /// Gets the border color for current appearance.
        /// </summary>
        public static Color BorderColor
        {
            get
            {
                return Current.BorderColor;
            }
        }

        /// <summary>
        /// Gets the pen to draw border lines for current appearance.
        /// </summary>
        public static Pen BorderPen
        {
            get
            {
                // The pen is cached per thread under BorderPenKey, so the colour it holds is the
                // one Current gave on the first call on that thread.
                return WindowsRendererHelper.GetThreadLocalPen(BorderPenKey, () => new Pen(BorderColor));
            }
        }

        /// <summary>
        /// Calculates the area of ​​the header item filter button.
        /// </summary>
        /// <param name="rect">
        /// Item rectangle.
        /// </param>
        /// <returns>
        /// Filter button rectangle.
        /// </returns>
        public static Rectangle CalculateHeaderButtonBounds(Rectangle rect)
        {
            // Uses the Current renderer's width, which is the same constant for every style.
            return CalculateHeaderButtonBoundsCore(rect, Current.HeaderButtonWidth);
        }

        /// <summary>
        /// Calculates header cell padding.
        /// </summary>
        /// <param name="font">
        /// Font for item.
        /// </param>
        /// <returns>
        /// Header padding.
        /// </returns>
        public static Padding CalculateHeaderPadding(Font font)
        {
            return Current.CalculateHeaderPadding(font);
        }

        /// <summary>
        /// Calculates item cell padding.
        /// </summary>
        /// <param name="font">
        /// Font for item.
        /// </param>
        /// <returns>
        /// Item padding.
        /// </returns>
        public static Padding CalculateItemPadding(Font font)
        {
            return Current.CalculateItemPadding(font);
        }

        /// <summary>
        /// Determines whether the header needs to be redrawn for current appearance.
        /// </summary>
        /// <param name="changed">
        /// Previous and current state change collection.
        /// </param>
        /// <returns>
        /// true if the header need to be redrawn, false if it does not.
        /// </returns>
        public static bool ShouldHeaderInvalidate(ListViewHeaderState changed)
        {
            return Current.ShouldHeaderInvalidate(changed);
        }

        /// <summary>
        /// Determines whether the item needs to be redrawn for current appearance.
        /// </summary>
        /// <param name="changed">
        /// Previous and current state change collection.
        /// </param>
        /// <returns>
        /// true if the item need to be redrawn, false if it does not.
        /// </returns>
        public static bool ShouldItemInvalidate(ListViewItemState changed)
        {
            return Current.ShouldItemInvalidate(changed);
        }

        /// <summary>
        /// Render header item.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="listViewHeader">
        /// Item to render.
        /// </param>
        public static void RenderHeader(DrawingContext drawingContext, IListViewHeader listViewHeader)
        {
            Current.RenderHeader(drawingContext, listViewHeader);
        }

        /// <summary>
        /// Render item.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="item">
        /// Item to render.
        /// </param>
        /// <param name="props">
        /// Render props.
        /// </param>
        public static void RenderItem(DrawingContext drawingContext, IListViewItem item, RenderListViewItemProps props)
        {
            Current.RenderItem(drawingContext, item, props);
        }

        /// <summary>
        /// Render item background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="state">
        /// Item state.
        /// </param>
        /// <param name="focused">
        /// Whether focused.
        /// </param>
        /// <param name="hideSelection">
        /// Whether hided selection.
        /// </param>
        public static void RenderItemBackground(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection)
        {
            Current.RenderItemBackground(drawingContext, state, focused, hideSelection);
        }

        /// <summary>
        /// Render header background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        public static void RenderHeaderBackground(DrawingContext drawingContext)
        {
            Current.RenderHeaderBackground(drawingContext);
        }

        /// <summary>
        /// Render list view background.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        public static void RenderBackground(DrawingContext drawingContext)
        {
            Current.RenderBackground(drawingContext);
        }

        /// <summary>
        /// Calculates the area of ​​the header item filter button.
        /// </summary>
        /// <param name="rect">
        /// Item rectangle.
        /// </param>
        /// <param name="width">
        /// Button width.
        /// </param>
        /// <returns>
        /// Filter button rectangle.
        /// </returns>
        private static Rectangle CalculateHeaderButtonBoundsCore(Rectangle rect, int width)
        {
            // The width is clamped so the button never starts left of the cell.
            if (width > rect.Width)
            {
                width = rect.Width;
            }

            // The button is right-aligned and takes the full cell height.
            return new Rectangle(rect.Right - width, rect.Y, width, rect.Height);
        }

        /// <summary>
        /// Gets the brush for drawing the list view item.
        /// </summary>
        public static Brush EvenBackgroundBrush
        {
            get
            {
                // Cached per thread, so callers must not dispose the returned brush.
                return WindowsRendererHelper.GetThreadLocalBrush(EvenBackgroundBrushKey, CreateEvenBackgroundBrush);
            }
        }

        /// <summary>
        /// Gets the line drawing pens.
        /// </summary>
        public static Pen LinePen
        {
            get
            {
                // Cached per thread, so callers must not dispose the returned pen.
                return WindowsRendererHelper.GetThreadLocalPen(LinePenKey, CreateLinePen);
            }
        }

        /// <summary>
        /// Creates an instance of a brush for drawing even row of the list view item.
        /// </summary>
        /// <returns>
        /// Instance of brush.
        /// </returns>
        private static Brush CreateEvenBackgroundBrush()
        {
            // An alpha of 8 out of 255 gives about three percent darkening over the underlying row
            // colour.
            return new SolidBrush(Color.FromArgb(8, 0, 0, 0));
        }

        /// <summary>
        /// Creates an instance of pen for drawing list line.
        /// </summary>
        /// <returns>
        /// Instance of pen.
        /// </returns>
        private static Pen CreateLinePen()
        {
            // Light grey at an alpha of 75, so gridlines stay faint on any background.
            return new Pen(Color.FromArgb(75, 220, 220, 220));
        }

        /// <summary>
        /// Calculates sort arrow rectangle.
        /// </summary>
        /// <param name="textRect">
        /// Base text rectangle.
        /// </param>
        /// <param name="textSize">
        /// Text size.
        /// </param>
        /// <param name="arrowWidth">
        /// Width of arrow.
        /// </param>
        /// <param name="alignment">
        /// Header alignment.
        /// </param>
        /// <returns>
        /// Sort arrow rectangle.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">
        /// alignment isn't valid value.
        /// </exception>
        private static Rectangle CalculateSortArrowRect(ref Rectangle textRect, Size textSize, int arrowWidth, ContentAlignment alignment)
        {
            // The original area is kept so both the text and arrow rectangles can be built from it
            // while textRect is replaced.
            var rect = textRect;
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    // Strict greater-than: the arrow is placed after the text only if text, arrow
                    // and spacing fit with at least a pixel to spare; otherwise the arrow is
                    // pinned right.
                    if (rect.Width > (textSize.Width + arrowWidth + ArrowSpacing))
                    {
                        // The text is narrowed to its measured width so the arrow follows it
                        // directly.
                        textRect = new Rectangle(rect.X, rect.Y, textSize.Width, rect.Height);
                        // For example, with a 20 pixel text and 2 pixel spacing at X 4, the arrow
                        // starts at X 26.
                        return new Rectangle(rect.X + textSize.Width + ArrowSpacing, rect.Y, arrowWidth, rect.Height);
                    }
                    else
                    {
                        // When it does not fit, the text loses the arrow width plus spacing and
                        // ends with an ellipsis.
                        textRect = new Rectangle(rect.X, rect.Y, rect.Width - arrowWidth - ArrowSpacing, rect.Height);
                        return new Rectangle(rect.Right - arrowWidth, rect.Y, arrowWidth, rect.Height);
                    }

                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    if (rect.Width > (textSize.Width + arrowWidth + ArrowSpacing))
                    {
                        // Half the spare width, rounded down by the shift, centres text and arrow
                        // as a pair; 100 wide with text 60, arrow 12, spacing 2 gives a 13 pixel
                        // margin.
                        var margin = (rect.Width - textSize.Width - arrowWidth - ArrowSpacing) >> 1;
                        textRect = new Rectangle(rect.X + margin, rect.Y, textSize.Width, rect.Height);
                        return new Rectangle(rect.X + margin + textSize.Width + ArrowSpacing, rect.Y, arrowWidth, rect.Height);
                    }
                    else
                    {
                        textRect = new Rectangle(rect.X, rect.Y, rect.Width - arrowWidth - ArrowSpacing, rect.Height);
                        return new Rectangle(rect.Right - arrowWidth, rect.Y, arrowWidth, rect.Height);
                    }

                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    // Right-aligned text always keeps the arrow at the far right, whatever the
                    // text width.
                    textRect = new Rectangle(rect.X, rect.Y, rect.Width - arrowWidth - ArrowSpacing, rect.Height);
                    return new Rectangle(rect.Right - arrowWidth, rect.Y, arrowWidth, rect.Height);

                default:
                    // Only the nine ContentAlignment values are accepted; a combined flag value
                    // lands here.
                    throw new ArgumentOutOfRangeException("alignment");
            }
        }

        /// <summary>
        /// Draws header filter button text.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="filtered">
        /// Whether filtered.
        /// </param>
        private static void DrawHeaderButtonText(DrawingContext drawingContext, bool filtered)
        {
            // A filtered column shows a mark glyph, otherwise a down arrow.
            var text = filtered ? Marlett.Mark : Marlett.DownArrow;
            var font = Marlett.Font;

            // No rectangle is given, so the glyph is centred in the whole context, which the
            // callers size to the filter button.
            drawingContext.RenderText(
                text,
                font,
                ContentAlignment.MiddleCenter,
                SystemColors.WindowText,
                null,
                null,
                true,
                TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Renders item cells.
        /// </summary>
        /// <param name="drawingContext">
        /// Drawing context.
        /// </param>
        /// <param name="item">
        /// Item to render.
        /// </param>
        /// <param name="padding">
        /// Padding for item.
        /// </param>
        /// <param name="foreColor">
        /// Text color.
        /// </param>
        /// <param name="props">
        /// Render props.
        /// </param>
        private static void RenderCells(DrawingContext drawingContext, IListViewItem item, Padding padding, Color foreColor, RenderListViewItemProps props)
        {
            // The rectangle starts at the item's left edge and is moved right by each column
            // width, so columns are laid out in the order of props.Columns.
            var rect = drawingContext.Rect;
            var first = true;
            var font = props.Font;
            // Cell props are built once per item with the item fore colour, not per cell.
            var cellProps = props.ToRenderListViewCellProps(foreColor);
            var items = item.Obj;
            foreach (var column in props.Columns)
            {
                var columnWidth = column.Width;
                // Columns outside the clip are skipped but still advance the X offset.
                rect.Width = columnWidth;
                if (drawingContext.IsIntersectWithClip(rect))
                {
                    var cell = rect.Exclude(padding);
                    var render = column.Renderer;
                    var value = item.GetValue(column);
                    // A per-cell colour overrides the item colour; null keeps the item colour.
                    var cellForeColor = props.GetItemCellForeColor(items, value) ?? foreColor;
                    // Only the first column gets the checkbox and glyph, even if it is scrolled
                    // out of the clip, in which case neither is drawn.
                    if (first)
                    {
                        var itemGlyphRenderer = props.GlyphRenderer;
                        if (props.CheckBoxes)
                        {
                            var glyphSize = WindowsCheckBoxRenderer.GlyphSize;
                            // The checkbox slot is the glyph width plus horizontal padding, with
                            // the glyph centred in it.
                            var checkBoxRect = new Rectangle(cell.X, cell.Y, glyphSize.Width + padding.Horizontal, cell.Height);
                            var glyphRect = checkBoxRect.Extract(glyphSize, ContentAlignment.MiddleCenter);
                            var glyphDc = drawingContext.Create(glyphRect);
                            var checkBox = item.ToCheckBox();
                            WindowsCheckBoxRenderer.RenderGlyph(glyphDc, checkBox);
                            // The extra left padding is added only when no item glyph follows,
                            // since the glyph slot has its own padding.
                            var checkBoxWidth = checkBoxRect.Width + (itemGlyphRenderer != null ? 0 : padding.Left);
                            cell.X += checkBoxWidth;
                            cell.Width -= checkBoxWidth;
                        }
                        if (itemGlyphRenderer != null)
                        {
                            var glyphSize = itemGlyphRenderer.GlyphSize;
                            // The item glyph renders on the full context, bounded only by
                            // glyphRect.
                            var glyphRect = new Rectangle(cell.X, cell.Y, glyphSize.Width + padding.Horizontal, cell.Height);
                            itemGlyphRenderer.Render(drawingContext, item, cellForeColor, glyphRect);
                            // The glyph slot plus left padding is removed from the text area; a
                            // narrow column can leave a negative width here.
                            var width = glyphRect.Width + padding.Left;
                            cell.X += width;
                            cell.Width -= width;
                        }
                    }

                    if (render == null)
                    {
                        // Without a column renderer the value is formatted to text; empty text
                        // draws nothing.
                        var text = column.Format(value);
                        if (!string.IsNullOrEmpty(text))
                        {
                            drawingContext.RenderText(text, font, column.Alignment, cellForeColor, null, cell, null, TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
                        }
                    }
                    else
                    {
                        // A custom renderer gets a child context limited to the padded cell.
                        render.Render(drawingContext.Create(cell), items, value, cellProps);
                    }
                }

                rect.X += columnWidth;
                // Cleared after the first column even when it was skipped by the clip.
                first = false;
            }
        }

        /// <summary>
        /// Interface of list view renderer.
        /// </summary>
        private interface IListViewPartRenderer
        {
            /// <summary>
            /// Gets control border color.
            /// </summary>
            Color BorderColor { get; }

            /// <summary>
            /// Gets header foreground color.
            /// </summary>
            Color HeaderForeground { get; }

            /// <summary>
            /// Gets a value indicating whether the renderer should render sort arrow.
            /// </summary>
            bool ShouldRenderSortArrow { get; }

            /// <summary>
            /// Calculates item cell padding.
            /// </summary>
            /// <param name="font">
            /// Font to use.
            /// </param>
            /// <returns>
            /// Item padding.
            /// </returns>
            Padding CalculateItemPadding(Font font);

            /// <summary>
            /// Calculates header cell padding.
            /// </summary>
            /// <param name="font">
            /// Font to use.
            /// </param>
            /// <returns>
            /// Header padding.
            /// </returns>
            Padding CalculateHeaderPadding(Font font);

            /// <summary>
            /// Determines whether the header needs to be redrawn.
            /// </summary>
            /// <param name="changed">
            /// Previous and current state change collection.
            /// </param>
            /// <returns>
            /// true if the header need to be redrawn, false if it does not.
            /// </returns>
            bool ShouldHeaderInvalidate(ListViewHeaderState changed);

            /// <summary>
            /// Determines whether the item needs to be redrawn.
            /// </summary>
            /// <param name="changed">
            /// Previous and current state change collection.
            /// </param>
            /// <returns>
            /// true if the item need to be redrawn, false if it does not.
            /// </returns>
            bool ShouldItemInvalidate(ListViewItemState changed);

            /// <summary>
            /// Render filter button.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="item">
            /// Item to render.
            /// </param>
            void RenderFilterButton(DrawingContext drawingContext, IListViewHeader item);

            /// <summary>
            /// Render header item background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="item">
            /// Item to render.
            /// </param>
            void RenderHeaderItemBackground(DrawingContext drawingContext, IListViewHeader item);

            /// <summary>
            /// Render header background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void RenderHeaderBackground(DrawingContext drawingContext);

            /// <summary>
            /// Render item.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="item">
            /// Item to render.
            /// </param>
            /// <param name="props">
            /// Render props.
            /// </param>
            void RenderItem(DrawingContext drawingContext, IListViewItem item, RenderListViewItemProps props);

            /// <summary>
            /// Render item background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="state">
            /// Item state.
            /// </param>
            /// <param name="focused">
            /// Whether focused.
            /// </param>
            /// <param name="hideSelection">
            /// Whether hided selection.
            /// </param>
            void RenderItemBackground(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection);

            /// <summary>
            /// Render list view background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void RenderBackground(DrawingContext drawingContext);
        }
    }
}
