/*
 * Draws tree view nodes in a classic or themed Windows style: the row background, dotted connector
 * lines, the expand/collapse glyph, the check box, the icon and the label. Four shared
 * WindowsTreeViewRenderer instances each wrap one private part renderer (classic, XP, Vista or
 * Win7). On every call, the static members pick one of them through Current, based on
 * Application.RenderWithVisualStyles and OsHelper, and forward to its ITreeViewRenderer
 * implementation. The outer class works out the layout (button columns, glyph and text rectangles,
 * line positions) and leaves background, glyph and label painting to the part renderer. The part
 * renderers share the static RenderNodeBackground and RenderNodeText helpers, and the themed ones
 * look up VisualStyleElements through nested Theme classes.
 */
namespace Norsavex.Windows.Forms
{
    using Norsavex.Drawing;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    /// <summary>
    /// Implements ITreeViewRenderer on top of a private IPartRenderer. The constructor is private,
    /// so instances exist only in the static fields below, and each one is shared by every caller.
    /// </summary>
    public class WindowsTreeViewRenderer : ITreeViewRenderer
    {
        /// <summary>
        /// Style-specific part renderer. It supplies ButtonWidth and the glyph size, and it paints
        /// the control background, the node background, the label and the glyph.
        /// </summary>
        private readonly IPartRenderer renderer;
        /// <summary>
        /// Filled on the first GetGlyphSize call. The size measured with that first context is
        /// reused for every later context on this instance.
        /// </summary>
        private Size? glyphSize;
        /// <summary>
        /// Color of the dotted connector lines and of the classic glyph box outline. It is read
        /// once when the type is initialised.
        /// </summary>
        private static readonly Color LineColor = SystemColors.GrayText;
        /// <summary>
        /// Identity key passed to WindowsRendererHelper.GetThreadLocalPen to look up the
        /// connector-line pen.
        /// </summary>
        private static readonly object LinePenKey = new object();
        /// <summary>
        /// One shared renderer per style. These are what the Classic, Xp, Vista and Win7 properties
        /// return and what Current chooses among.
        /// </summary>
        private static readonly ITreeViewRenderer ClassicImpl = new WindowsTreeViewRenderer(new ClassicPartRenderer());
        private static readonly ITreeViewRenderer XpImpl = new WindowsTreeViewRenderer(new XpPartRenderer());
        private static readonly ITreeViewRenderer VistaImpl = new WindowsTreeViewRenderer(new VistaPartRenderer());
        private static readonly ITreeViewRenderer Win7Impl = new WindowsTreeViewRenderer(new Win7PartRenderer());

        /// <summary>
        /// Stores the part renderer; glyph measuring and all drawing go through it.
        /// </summary>
        private WindowsTreeViewRenderer(IPartRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Returns the stored size, or asks the part renderer once and keeps the answer. The
        /// classic renderer returns a fixed converted size, while the themed ones measure their
        /// button part through the context.
        /// </summary>
        private Size GetGlyphSize(DrawingContext context) =>
            (this.glyphSize ?? (this.glyphSize = this.renderer.CalculateGlyphSize(context))).Value;

        /// <summary>
        /// Skips drawing when the context cannot draw, so the part renderer's glyph code only runs
        /// with a drawable context.
        /// </summary>
        private void RenderGlyphCore(DrawingContext context, TreeViewNodeState nodeState)
        {
            if (context.CanDraw)
            {
                this.renderer.RenderNodeGlyph(context, nodeState);
            }
        }

        /// <summary>
        /// Paints the node background into the rectangle from CalcBackRect. It then draws, in the
        /// button column at props.Offset, the ancestor lines of a selected full-row node, the
        /// expand/collapse glyph and the node's own connector lines. Nothing happens unless CanDraw
        /// holds.
        /// </summary>
        private void RenderTreeViewNodeBackgroundImpl(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            if (context.CanDraw)
            {
                var style = props.Style;
                var itemHeight = props.ItemHeight;
                var buttonWidth = this.renderer.ButtonWidth;
                var offset = props.Offset;
                var rect = WindowsTreeViewRenderer.CalcBackRect(node, props, context.Rect, buttonWidth);
                NodeFlags nodeFlags = props.Flags;
                // Only the background part is skipped when its rectangle misses the clip; the
                // lines and the glyph below are still drawn.
                if (context.IsIntersectWithClip(rect))
                {
                    this.renderer.RenderNodeBackground(context.Create(rect), node, style, props);
                }
                // evenRow is 1 for rows flagged Even and 0 otherwise. It decides the dot parity used
                // for y below.
                int evenRow = (nodeFlags & NodeFlags.Even) > 0 ? 1 : 0;
                Rectangle rowRect = context.Rect;
                // The button column starts props.Offset into the row and is one ButtonWidth wide.
                // With row X 0, offset 38 and width 19, it spans 38 to 57, and centerX is 38 + (19
                // >> 1) = 47.
                Rectangle buttonRect = new Rectangle(rowRect.X + offset, rowRect.Y, buttonWidth, rowRect.Height);
                int centerX = buttonRect.X + (buttonRect.Width >> 1);
                // Nudges the top of the vertical lines down by one when evenRow and the row top
                // differ in parity. For row top 21, an Even row keeps y 21 because (1 + 21) & 1 =
                // 0; any other row gets y 22.
                int y = buttonRect.Top + ((evenRow + buttonRect.Top) & 1);
                // CalcBackRect makes a full-row background as wide as the row, so for a selected
                // node the vertical lines of its open ancestors are drawn here on top of that
                // fill.
                if (style.FullRowSelect && style.ShowLines && node.NodeState.IsSelected)
                {
                    ITreeViewNode ancestor = node.Parent;
                    int ancestorX = centerX;
                    Pen linePen = WindowsTreeViewRenderer.LinePen;
                    // Ancestor lines run one item height down from y; for y 21 and height 18 that
                    // is 21 to 39.
                    int ancestorBottom = y + itemHeight;
                    // Moves one button column left per level. With centerX 47 and width 19, the
                    // parent's line is at 28 and the grandparent's at 9. A line is drawn only for
                    // an ancestor that is not last and only while its column lies right of the
                    // row's left edge. The walk itself always goes up to the root.
                    while (ancestor != null)
                    {
                        ancestorX -= buttonWidth;
                        if (!ancestor.IsLast && (rowRect.X < ancestorX))
                        {
                            context.DrawLine(linePen, ancestorX, y, ancestorX, ancestorBottom);
                        }
                        ancestor = ancestor.Parent;
                    }
                }
                // Root nodes get a glyph and connector lines only when ShowRootLines is set; every
                // other node gets them, shaped by the flags below.
                if (!node.IsRoot || style.ShowRootLines)
                {
                    // Vertical centre of the item; y 21 with item height 18 gives 30.
                    int middleY = y + (itemHeight >> 1);
                    Rectangle glyphRect = Rectangle.Empty;
                    if (node.HasChildren && style.ShowPlusMinus)
                    {
                        Size size = this.GetGlyphSize(context);
                        // Centres the glyph on (centerX, middleY). A 9 by 9 glyph with centerX 47
                        // and middleY 30 gets its top-left corner at (43, 26).
                        glyphRect = new Rectangle(new Point(centerX - (size.Width >> 1), middleY - (size.Height >> 1)), size);
                        this.RenderGlyphCore(context.Create(glyphRect), node.NodeState);
                    }
                    if (style.ShowLines)
                    {
                        if (node.HasChildren && !glyphRect.IsEmpty)
                        {
                            // Excluding the glyph from the clip keeps the connector lines drawn
                            // next from crossing the plus/minus box.
                            context.ExcludeClip(glyphRect);
                        }
                        int right = buttonRect.Right;
                        // Moves the horizontal line's row to the same parity as y so its dots meet
                        // the vertical line's dots. For example, y 21 with item height 18 gives 21
                        // + 9 = 30; with evenRow 1, (30 + 1) & 1 = 1, so it becomes 29.
                        middleY -= (middleY + evenRow) & 1;
                        int bottom = buttonRect.Bottom;
                        // Last makes the vertical line start at the connector row instead of at y.
                        // LastInParent makes it stop there instead of at the column bottom. With
                        // both flags set, the segment runs from middleY to middleY.
                        if ((nodeFlags & NodeFlags.Last) > 0)
                        {
                            y = middleY;
                        }
                        if ((nodeFlags & NodeFlags.LastInParent) > 0)
                        {
                            bottom = middleY;
                        }
                        Pen linePen = WindowsTreeViewRenderer.LinePen;
                        // Draws the horizontal connector from the column centre to the column's
                        // right edge, then the vertical line at the column centre.
                        context.DrawLine(linePen, centerX, middleY, right, middleY);
                        context.DrawLine(linePen, centerX, y, centerX, bottom);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the label area from CalcTextRect to the part renderer's RenderNodeForeground,
        /// which draws the check box, icon and text there. Nothing is drawn when that rectangle
        /// misses the clip.
        /// </summary>
        private void RenderTreeViewNodeForegroundImpl(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            var buttonWidth = this.renderer.ButtonWidth;
            TreeViewStyle style = props.Style;
            var rect = WindowsTreeViewRenderer.CalcTextRect(node, context.Rect, props.Offset, buttonWidth, props.ItemHeight, style.ShowRootLines);
            if (context.IsIntersectWithClip(rect))
            {
                this.renderer.RenderNodeForeground(context.Create(rect), node, props);
            }
        }

        /// <summary>
        /// Works out the area filled by the node background. With FullRowSelect it is the whole row
        /// width at item height. Otherwise it starts after the button column (when the node shows
        /// one), then after the check box and then the glyph, each taking its width plus twice
        /// ItemSpacing, which is also taken off TextWidth. The width is the smaller of the space
        /// left in the row and the reduced TextWidth.
        /// </summary>
        private static Rectangle CalcBackRect(ITreeViewNode node, TreeViewNodeRenderProps props, Rectangle rect, int buttonWidth)
        {
            TreeViewStyle style = props.Style;
            if (style.FullRowSelect)
            {
                return new Rectangle(rect.X, rect.Y, rect.Width, props.ItemHeight);
            }
            int offset = props.Offset;
            if (!node.IsRoot || style.ShowRootLines)
            {
                offset += buttonWidth;
            }
            int textWidth = node.TextWidth;
            int checkBoxWidth = props.CheckBoxSize.Width;
            // Spacing on both sides of an item; an ItemSpacing of 2 gives 4.
            int doubleSpacing = props.ItemSpacing << 1;
            if (checkBoxWidth > 0)
            {
                // Example: with a check box width of 13 and a spacing of 2, checkBoxSpace = 13 + 4 = 17.
                // The rectangle moves right by 17 and its width shrinks by 17, so TextWidth is
                // taken to include the check box and icon.
                int checkBoxSpace = checkBoxWidth + doubleSpacing;
                offset += checkBoxSpace;
                textWidth -= checkBoxSpace;
            }
            int glyphWidth = props.GlyphWidth;
            if (glyphWidth > 0)
            {
                int glyphSpace = glyphWidth + doubleSpacing;
                offset += glyphSpace;
                textWidth -= glyphSpace;
            }
            // Example: rect X 0 and width 200, offset 19 plus a 19-wide button gives 38. Check box
            // space 17 raises that to 55, with no glyph, and TextWidth 100 minus 17 is 83. The
            // width is Math.Min(200 - 55, 83) = 83, so the rectangle spans 55 to 138.
            return new Rectangle(rect.X + offset, rect.Y, Math.Min(rect.Width - offset, textWidth), props.ItemHeight);
        }

        /// <summary>
        /// Gives the label area. It starts after the button column like CalcBackRect, but it keeps
        /// the check box and glyph inside, because RenderNodeText lays them out from its left edge.
        /// For offset 19, button width 19 and TextWidth 100 in a 200-wide row at X 0, it returns X
        /// 38 with width Math.Min(162, 100) = 100.
        /// </summary>
        public static Rectangle CalcTextRect(ITreeViewNode node, Rectangle rect, int offset, int buttonWidth, int itemHeight, bool showRootLines)
        {
            if (!node.IsRoot | showRootLines)
            {
                offset += buttonWidth;
            }
            return new Rectangle(rect.X + offset, rect.Y, Math.Min(rect.Width - offset, node.TextWidth), itemHeight);
        }

        /// <summary>
        /// Flat selection fill. It is used by the classic renderer and by themed renderers whose
        /// theme lacks the item background states. It fills Highlight when focused, fills Control
        /// when unfocused unless hideSelection is set, and draws nothing for an unselected node.
        /// </summary>
        private static void RenderNodeBackground(DrawingContext context, ITreeViewNode node, bool hideSelection, bool focused)
        {
            if (context.CanDraw && node.NodeState.IsSelected)
            {
                if (focused)
                {
                    context.FillRectangle(SystemBrushes.Highlight, null);
                }
                else if (!hideSelection)
                {
                    context.FillRectangle(SystemBrushes.Control, null);
                }
            }
        }

        /// <summary>
        /// Lays out the check box, the optional glyph and the label from left to right, starting at
        /// the rectangle's left edge. Each item is inset by ItemSpacing and followed by twice that
        /// spacing. The three flags turn on the highlight text color, the hot-tracking underline
        /// and color, and the focus rectangle. The classic and XP renderers pass true for all
        /// three; Vista and Win7 pass false for all three.
        /// </summary>
        private static void RenderNodeText(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props, bool canHighlight, bool canHot, bool canFocus)
        {
            if (context.CanDraw)
            {
                TreeViewStyle style = props.Style;
                Rectangle rect = context.Rect;
                int x = rect.X;
                int itemSpacing = props.ItemSpacing;
                int doubleSpacing = itemSpacing << 1;
                if (style.CheckBoxes)
                {
                    Size glyphSize = WindowsCheckBoxRenderer.GlyphSize;
                    // Centres the check box vertically: a 13-high glyph in an 18-high rect sits
                    // (18 - 13) >> 1 = 2 below the top. Then x moves past the glyph width plus
                    // twice the spacing.
                    Rectangle checkBoxRect = new Rectangle(x + itemSpacing, rect.Y + ((rect.Height - glyphSize.Height) >> 1), glyphSize.Width, glyphSize.Height);
                    WindowsCheckBoxRenderer.RenderGlyph(context.Create(checkBoxRect), node);
                    x += glyphSize.Width + doubleSpacing;
                }
                TreeViewNodeState nodeState = node.NodeState;
                Color textColor = ControlBase.DefaultColor;
                bool isSelected = nodeState.IsSelected;
                bool focused = (props.Flags & NodeFlags.Focused) > 0;
                // Highlight text color needs canHighlight, a selected node and the Focused flag.
                // Otherwise the default color stays unless hot tracking below changes it.
                if ((canHighlight && isSelected) && focused)
                {
                    textColor = SystemColors.HighlightText;
                }
                // Falls back to the message box font when props gives none. That font is not
                // disposed here; only the derived underline font is.
                Font font = props.Font ?? SystemFonts.MessageBoxFont;
                Font underlineFont = null;
                // A hot label is drawn with an underlined copy of the font. Its color becomes
                // HotTrack only when the node is unselected, so a selected hot label keeps
                // whichever color it already had.
                if ((canHot && style.HotTracking) && nodeState.IsHotText)
                {
                    underlineFont = new Font(font, font.Style | FontStyle.Underline);
                    if (!isSelected)
                    {
                        textColor = SystemColors.HotTrack;
                    }
                }
                ITreeViewNodeGlyphRenderer glyphRenderer = props.GlyphRenderer;
                if (glyphRenderer != null)
                {
                    Size glyphSize = glyphRenderer.GlyphSize;
                    Rectangle glyphRect = new Rectangle(x + itemSpacing, rect.Y + ((rect.Height - glyphSize.Height) >> 1), glyphSize.Width, glyphSize.Height);
                    // The glyph renderer receives the text color chosen above, so its drawing can
                    // follow selection and hot state.
                    glyphRenderer.Render(context, node, textColor, glyphRect);
                    x += glyphSize.Width + doubleSpacing;
                }
                // focusRect spans from x to the right edge and is used for the focus rectangle. textRect
                // is inset by one spacing and is used for the text.
                Rectangle focusRect = new Rectangle(x, rect.Y, rect.Right - x, rect.Height);
                Rectangle textRect = new Rectangle(x + itemSpacing, rect.Y, (rect.Right - x) - itemSpacing, rect.Height);
                try
                {
                    // Draws on one line, vertically centred, with an ellipsis at the end when the
                    // text is wider than textRect. The graphics clip and translate transform are
                    // kept.
                    context.RenderText(node.Text, underlineFont ?? font, System.Drawing.ContentAlignment.MiddleLeft, textColor, null, textRect, null, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform | TextFormatFlags.NoPadding, null);
                }
                finally
                {
                    // The underline font is created for this call only, so it is disposed here
                    // even when RenderText throws.
                    if (underlineFont != null)
                    {
                        underlineFont.Dispose();
                    }
                }
                // The focus rectangle needs canFocus, selection and focus, and it is skipped under
                // FullRowSelect. It covers focusRect, which starts after the check box and glyph.
                if ((canFocus && isSelected && focused) && !style.FullRowSelect)
                {
                    context.RenderFocusRect(focusRect, 0, 0);
                }
            }
        }

        /// <summary>
        /// Forwards to the part renderer; every part renderer in this file returns 0x13.
        /// </summary>
        int ITreeViewRenderer.ButtonWidth =>
            this.renderer.ButtonWidth;

        /// <summary>
        /// Centres the glyph in the context rectangle. A 9 by 9 glyph in a 19 by 18 rect at (0, 0)
        /// lands at (5, 4), since (19 - 9) &gt;&gt; 1 = 5 and (18 - 9) &gt;&gt; 1 = 4.
        /// </summary>
        void ITreeViewRenderer.RenderTreeViewNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
        {
            Size glyphSize = this.GetGlyphSize(context);
            Rectangle rect = context.Rect;
            Rectangle glyphRect = new Rectangle(new Point(rect.X + ((rect.Width - glyphSize.Width) >> 1), rect.Y + ((rect.Height - glyphSize.Height) >> 1)), glyphSize);
            this.RenderGlyphCore(context.Create(glyphRect), nodeState);
        }

        /// <summary>
        /// Runs the background first so the label, check box and icon are painted over the
        /// selection fill and the lines.
        /// </summary>
        void ITreeViewRenderer.RenderTreeViewNode(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            if (context.CanDraw)
            {
                this.RenderTreeViewNodeBackgroundImpl(context, node, props);
                this.RenderTreeViewNodeForegroundImpl(context, node, props);
            }
        }

        /// <summary>
        /// Runs only the background pass; RenderTreeViewNode runs both passes in order.
        /// </summary>
        void ITreeViewRenderer.RenderTreeViewNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            this.RenderTreeViewNodeBackgroundImpl(context, node, props);
        }

        void ITreeViewRenderer.RenderTreeViewNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            this.RenderTreeViewNodeForegroundImpl(context, node, props);
        }

        /// <summary>
        /// Paints the whole control background through the part renderer, only when the context can
        /// draw.
        /// </summary>
        void ITreeViewRenderer.RenderBackground(DrawingContext context, ITreeView view)
        {
            if (context.CanDraw)
            {
                this.renderer.RenderBackground(context, view);
            }
        }

        /// <summary>
        /// These return the shared instance for one style, whatever the current visual style or OS.
        /// </summary>
        public static ITreeViewRenderer Win7 =>
            WindowsTreeViewRenderer.Win7Impl;

        public static ITreeViewRenderer Vista =>
            WindowsTreeViewRenderer.VistaImpl;

        public static ITreeViewRenderer Xp =>
            WindowsTreeViewRenderer.XpImpl;

        public static ITreeViewRenderer Classic =>
            WindowsTreeViewRenderer.ClassicImpl;

        /// <summary>
        /// Chooses a renderer on every access. Classic is used when visual styles are off.
        /// Otherwise Win7 is chosen when IsWin7OrLater holds, Xp when IsVistaOrLater does not, and
        /// Vista in the remaining case.
        /// </summary>
        public static ITreeViewRenderer Current
        {
            get
            {
                if (Application.RenderWithVisualStyles)
                {
                    if (OsHelper.IsWin7OrLater)
                    {
                        return WindowsTreeViewRenderer.Win7;
                    }
                    if (!OsHelper.IsVistaOrLater)
                    {
                        return WindowsTreeViewRenderer.Xp;
                    }
                    return WindowsTreeViewRenderer.Vista;
                }
                return WindowsTreeViewRenderer.Classic;
            }
        }

        /// <summary>
        /// Resolved through Current, so it follows the style at the time of the call.
        /// </summary>
        public static int ButtonWidth =>
            WindowsTreeViewRenderer.Current.ButtonWidth;

        /// <summary>
        /// Pen for the dotted connector lines, taken from WindowsRendererHelper under LinePenKey
        /// with CreateLinePen as the factory.
        /// </summary>
        private static Pen LinePen =>
            WindowsRendererHelper.GetThreadLocalPen(WindowsTreeViewRenderer.LinePenKey, new Func<Pen>(WindowsTreeViewRenderer.CreateLinePen));

        /// <summary>
        /// If setting DashPattern throws, the finally block disposes the half-built pen. Once it
        /// succeeds, tempPen is cleared so the returned pen is not disposed.
        /// </summary>
        private static Pen CreateLinePen()
        {
            Pen pen;
            Pen tempPen = new Pen(WindowsTreeViewRenderer.LineColor, 1f);
            try
            {
                // A pattern of one unit on and one off at width 1 draws dotted lines. This is why
                // the background code aligns line ends to even or odd rows.
                tempPen.DashPattern = new float[] { 1f, 1f };
                pen = tempPen;
                tempPen = null;
            }
            finally
            {
                if (tempPen != null)
                {
                    tempPen.Dispose();
                }
            }
            return pen;
        }

        /// <summary>
        /// Each static entry point resolves Current again and forwards to that instance's explicit
        /// ITreeViewRenderer member.
        /// </summary>
        public static void RenderTreeViewNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
        {
            WindowsTreeViewRenderer.Current.RenderTreeViewNodeGlyph(context, nodeState);
        }

        public static void RenderTreeViewNode(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            WindowsTreeViewRenderer.Current.RenderTreeViewNode(context, node, props);
        }

        public static void RenderTreeViewNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            WindowsTreeViewRenderer.Current.RenderTreeViewNodeBackground(context, node, props);
        }

        public static void RenderTreeViewNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
        {
            WindowsTreeViewRenderer.Current.RenderTreeViewNodeForeground(context, node, props);
        }

        public static void RenderBackground(DrawingContext context, ITreeView view)
        {
            WindowsTreeViewRenderer.Current.RenderBackground(context, view);
        }

        /// <summary>
        /// Style-specific drawing that WindowsTreeViewRenderer delegates to. It supplies
        /// ButtonWidth and the glyph size for layout, and it paints inside the rectangles it is
        /// given.
        /// </summary>
        private interface IPartRenderer
        {
            Size CalculateGlyphSize(DrawingContext context);
            void RenderBackground(DrawingContext context, ITreeView view);
            void RenderNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewStyle style, TreeViewNodeRenderProps props);
            void RenderNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props);
            void RenderNodeGlyph(DrawingContext context, TreeViewNodeState nodeState);

            int ButtonWidth { get; }
        }

        /// <summary>
        /// Non-themed style: a window-colored background with a sunken border, the flat selection
        /// fill, and a plus/minus box drawn with pens.
        /// </summary>
        private class ClassicPartRenderer : WindowsTreeViewRenderer.IPartRenderer
        {
            /// <summary>
            /// Width of the button column; all the part renderers here use this same value.
            /// </summary>
            private const int ButtonWidthValue = 0x13;
            /// <summary>
            /// Identity keys passed to GetThreadLocalPen for the box pen and the cross pen.
            /// </summary>
            private static readonly object BoxPenKey = new object();
            private static readonly object CrossPenKey = new object();
            /// <summary>
            /// Unconverted glyph size. It must stay declared above GlyphSize, because static fields
            /// initialise in textual order and CalculateGlyphSize reads this field.
            /// </summary>
            private static readonly Size GlyphSizeDefault = new Size(8, 8);
            /// <summary>
            /// Converted once when the type is initialised; CreateCrossPen also reads it to pick
            /// the bar width.
            /// </summary>
            private static readonly Size GlyphSize = CalculateGlyphSize();

            private static Pen BoxPen =>
                WindowsRendererHelper.GetThreadLocalPen(WindowsTreeViewRenderer.ClassicPartRenderer.BoxPenKey, new Func<Pen>(WindowsTreeViewRenderer.ClassicPartRenderer.CreateBoxPen));

            private static Pen CrossPen =>
                WindowsRendererHelper.GetThreadLocalPen(WindowsTreeViewRenderer.ClassicPartRenderer.CrossPenKey, new Func<Pen>(WindowsTreeViewRenderer.ClassicPartRenderer.CreateCrossPen));

            int WindowsTreeViewRenderer.IPartRenderer.ButtonWidth =>
                WindowsTreeViewRenderer.ClassicPartRenderer.ButtonWidthValue;

            /// <summary>
            /// Ignores the context and returns the size converted at type initialisation.
            /// </summary>
            Size WindowsTreeViewRenderer.IPartRenderer.CalculateGlyphSize(DrawingContext context) =>
                WindowsTreeViewRenderer.ClassicPartRenderer.GlyphSize;

            /// <summary>
            /// Fills the area with the window color, then draws a sunken 3D border on all four
            /// sides.
            /// </summary>
            void WindowsTreeViewRenderer.IPartRenderer.RenderBackground(DrawingContext context, ITreeView view)
            {
                context.FillRectangle(SystemBrushes.Window, null);
                context.DrawBorder3D(null, Border3DStyle.Sunken, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
            }

            /// <summary>
            /// Always uses the flat selection fill, taking HideSelection from the style and the
            /// focus from props.Flags.
            /// </summary>
            void WindowsTreeViewRenderer.IPartRenderer.RenderNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewStyle style, TreeViewNodeRenderProps props)
            {
                bool focused = (props.Flags & NodeFlags.Focused) > 0;
                WindowsTreeViewRenderer.RenderNodeBackground(context, node, style.HideSelection, focused);
            }

            void WindowsTreeViewRenderer.IPartRenderer.RenderNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
            {
                WindowsTreeViewRenderer.RenderNodeText(context, node, props, true, true, true);
            }

            /// <summary>
            /// Draws a box with a horizontal bar, plus a vertical bar when the node is collapsed,
            /// each inset 2 from the box sides. For a 9 by 9 rect at (43, 26) and a 1-wide pen, the
            /// horizontal bar runs at y 30 from x 45 to 50, and the vertical one at x 47 from y 28
            /// to 33.
            /// </summary>
            void WindowsTreeViewRenderer.IPartRenderer.RenderNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
            {
                Rectangle rect = context.Rect;
                int halfHeight = rect.Height >> 1;
                Pen crossPen = WindowsTreeViewRenderer.ClassicPartRenderer.CrossPen;
                // Extra length at the far end of each bar for wider pens: width 1 gives 0, width 3
                // gives 1.
                int armExtension = (((int) crossPen.Width) - 1) >> 1;
                // The fill comes first so the outline and bars are drawn on top of it.
                context.FillRectangle(SystemBrushes.Window, null);
                context.DrawRectangle(WindowsTreeViewRenderer.ClassicPartRenderer.BoxPen, null, false);
                context.DrawLine(crossPen, rect.Left + 2, rect.Y + halfHeight, (rect.Right - 2) + armExtension, rect.Y + halfHeight);
                if (!nodeState.IsExpanded)
                {
                    int halfWidth = rect.Width >> 1;
                    context.DrawLine(crossPen, rect.X + halfWidth, rect.Top + 2, rect.X + halfWidth, (rect.Bottom - 2) + armExtension);
                }
            }

            private static Pen CreateBoxPen() =>
                new Pen(WindowsTreeViewRenderer.LineColor, 1f);

            /// <summary>
            /// Sets the pen width to one eighth of the glyph width, raised to the next odd number.
            /// Width 8 gives 1; width 16 gives 2, then 3; a width below 8 gives 0, then 1.
            /// </summary>
            private static Pen CreateCrossPen()
            {
                int width = WindowsTreeViewRenderer.ClassicPartRenderer.GlyphSize.Width >> 3;
                if ((width & 1) == 0)
                {
                    width++;
                }
                return new Pen(Color.Black, width) { Alignment = PenAlignment.Center };
            }

            private static Size CalculateGlyphSize()
            {
                return GraphicsResolution.Convert(GlyphSizeDefault, GraphicsResolution.Screen, GraphicsResolution.DefaultResolution);
            }
        }

        /// <summary>
        /// Themed style using the Explorer::TREEVIEW class. It passes false for all three
        /// RenderNodeText flags, so labels get no highlight color, no hot underline and no focus
        /// rectangle.
        /// </summary>
        private class Win7PartRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            private const int ButtonWidthValue = 0x13;

            int IPartRenderer.ButtonWidth =>
                ButtonWidthValue;

            /// <summary>
            /// Measures the Opened, non-hot button element at its draw size through the context;
            /// GetGlyphSize stores the result on the outer instance.
            /// </summary>
            Size IPartRenderer.CalculateGlyphSize(DrawingContext context)
            {
                VisualStyleElement button = Theme.GetButton(false, false);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                return context.GetPartSize(renderer, ThemeSizeType.Draw);
            }

            /// <summary>
            /// Draws the parent's background first, then the theme background over it. The view is
            /// passed as a Control, which is null when the view is not one.
            /// </summary>
            void IPartRenderer.RenderBackground(DrawingContext context, ITreeView view)
            {
                VisualStyleRenderer renderer = base.GetRenderer(Theme.GetBackground());
                context.DrawParentBackground(renderer, view as System.Windows.Forms.Control);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// When all five item background states are defined, draws the state chosen by
            /// ItemBackground.Get, or nothing when Get returns null. Otherwise it falls back to the
            /// flat selection fill.
            /// </summary>
            void IPartRenderer.RenderNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewStyle style, TreeViewNodeRenderProps props)
            {
                bool focused = (props.Flags & NodeFlags.Focused) > 0;
                if (Theme.ItemBackgroundSupported)
                {
                    VisualStyleElement itemBackground = Theme.GetItemBackground(node.NodeState, style.HotTracking, (props.Flags & NodeFlags.Disabled) > 0, focused);
                    if (itemBackground != null)
                    {
                        VisualStyleRenderer renderer = base.GetRenderer(itemBackground);
                        context.DrawBackground(renderer, null);
                    }
                }
                else
                {
                    WindowsTreeViewRenderer.RenderNodeBackground(context, node, style.HideSelection, focused);
                }
            }

            void IPartRenderer.RenderNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
            {
                WindowsTreeViewRenderer.RenderNodeText(context, node, props, false, false, false);
            }

            /// <summary>
            /// A node that is not expanded gets the closed element; IsHotButton asks for the hot
            /// variant.
            /// </summary>
            void IPartRenderer.RenderNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
            {
                VisualStyleElement button = Theme.GetButton(!nodeState.IsExpanded, nodeState.IsHotButton);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// Resolves the theme elements this renderer draws with. Each nested class creates its
            /// elements once, when that class is initialised.
            /// </summary>
            private static class Theme
            {
                private const string Class = "Explorer::TREEVIEW";

                public static bool ItemBackgroundSupported =>
                    WindowsTreeViewRenderer.Win7PartRenderer.Theme.ItemBackground.Supported;

                public static VisualStyleElement GetBackground() =>
                    WindowsTreeViewRenderer.Win7PartRenderer.Theme.Background.Get();

                public static VisualStyleElement GetButton(bool closed, bool hot) =>
                    WindowsTreeViewRenderer.Win7PartRenderer.Theme.Button.Get(closed, hot);

                public static VisualStyleElement GetItemBackground(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused) =>
                    WindowsTreeViewRenderer.Win7PartRenderer.Theme.ItemBackground.Get(state, supportHot, disabled, focused);

                private static class Background
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 0, 0);

                    public static VisualStyleElement Get() =>
                        Element;
                }

                private static class Button
                {
                    private const int Glyph = 2;
                    private const int HotGlyph = 4;
                    private static readonly VisualStyleElement Closed = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 2, 1);
                    private static readonly VisualStyleElement Opened = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 2, 2);
                    private static readonly VisualStyleElement HotClosed = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 4, 1);
                    private static readonly VisualStyleElement HotOpened = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 4, 2);

                    /// <summary>
                    /// Returns a hot variant only when hot is requested and both hot elements are
                    /// defined in the current theme, which is checked on every call. Otherwise it
                    /// returns the plain closed or opened element.
                    /// </summary>
                    public static VisualStyleElement Get(bool closed, bool hot)
                    {
                        if (hot && (WindowsVisualStyleRenderer.IsElementDefined(HotClosed)) && (WindowsVisualStyleRenderer.IsElementDefined(HotOpened)))
                        {
                            if (!closed)
                            {
                                return HotOpened;
                            }
                            return HotClosed;
                        }
                        if (!closed)
                        {
                            return Opened;
                        }
                        return Closed;
                    }
                }

                private static class ItemBackground
                {
                    private const int Part = 1;
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 2);
                    private static readonly VisualStyleElement Selected = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 4);
                    private static readonly VisualStyleElement SelectedNotFocus = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 5);
                    private static readonly VisualStyleElement HotSelected = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 6);
                    private static bool? SupportedValue;

                    /// <summary>
                    /// Worked out on first access and stored. Nothing here resets it, so the answer
                    /// stays fixed for the process.
                    /// </summary>
                    public static bool Supported =>
                        (SupportedValue ?? (SupportedValue = new bool?(CheckSupported()))).Value;

                    /// <summary>
                    /// Precedence is disabled first, then hot (only when supportHot), then
                    /// selected. A hot selected node gets HotSelected whatever the focus. A
                    /// selected node that isn't hot gets Selected when focused and SelectedNotFocus
                    /// otherwise. Any other node gets null, and no item background is drawn.
                    /// </summary>
                    public static VisualStyleElement Get(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused)
                    {
                        if (disabled)
                        {
                            return Disabled;
                        }
                        if (supportHot && state.IsHot)
                        {
                            if (!state.IsSelected)
                            {
                                return Hot;
                            }
                            return HotSelected;
                        }
                        if (state.IsSelected)
                        {
                            if (!focused)
                            {
                                return SelectedNotFocus;
                            }
                            return Selected;
                        }
                        return null;
                    }

                    /// <summary>
                    /// True only when all five item states are defined; a single missing state
                    /// sends RenderNodeBackground to the flat fill.
                    /// </summary>
                    private static bool CheckSupported() =>
                        ((((WindowsVisualStyleRenderer.IsElementDefined(Hot) && WindowsVisualStyleRenderer.IsElementDefined(Selected)) && WindowsVisualStyleRenderer.IsElementDefined(Disabled)) && WindowsVisualStyleRenderer.IsElementDefined(SelectedNotFocus)) && WindowsVisualStyleRenderer.IsElementDefined(HotSelected));
                }
            }
        }

        /// <summary>
        /// Themed style using the TREEVIEW class. Like the classic renderer, it passes true to
        /// RenderNodeText for highlight color, hot underline and focus rectangle.
        /// </summary>
        private class XpPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            private const int ButtonWidthValue = 0x13;

            int IPartRenderer.ButtonWidth =>
                ButtonWidthValue;

            /// <summary>
            /// Measures the Opened, non-hot button at its draw size; GetGlyphSize keeps the first
            /// result.
            /// </summary>
            Size IPartRenderer.CalculateGlyphSize(DrawingContext context)
            {
                VisualStyleElement button = Theme.GetButton(false, false);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                return context.GetPartSize(renderer, ThemeSizeType.Draw);
            }

            /// <summary>
            /// Draws the parent's background, then the TREEVIEW background element on top.
            /// </summary>
            void IPartRenderer.RenderBackground(DrawingContext context, ITreeView view)
            {
                VisualStyleRenderer renderer = base.GetRenderer(Theme.GetBackground());
                context.DrawParentBackground(renderer, view as System.Windows.Forms.Control);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// Uses the themed item state when all five are defined, drawing nothing for a null
            /// state; otherwise it uses the flat selection fill.
            /// </summary>
            void IPartRenderer.RenderNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewStyle style, TreeViewNodeRenderProps props)
            {
                bool focused = (props.Flags & NodeFlags.Focused) > 0;
                if (Theme.ItemBackgroundSupported)
                {
                    VisualStyleElement itemBackground = Theme.GetItemBackground(node.NodeState, style.HotTracking, (props.Flags & NodeFlags.Disabled) > 0, focused);
                    if (itemBackground != null)
                    {
                        VisualStyleRenderer renderer = base.GetRenderer(itemBackground);
                        context.DrawBackground(renderer, null);
                    }
                }
                else
                {
                    WindowsTreeViewRenderer.RenderNodeBackground(context, node, style.HideSelection, focused);
                }
            }

            void IPartRenderer.RenderNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
            {
                WindowsTreeViewRenderer.RenderNodeText(context, node, props, true, true, true);
            }

            /// <summary>
            /// The expanded state selects the opened or closed button; the hot variant is used when
            /// the theme defines it.
            /// </summary>
            void IPartRenderer.RenderNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
            {
                VisualStyleElement button = Theme.GetButton(!nodeState.IsExpanded, nodeState.IsHotButton);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// Same lookup structure as the Win7 Theme, but with elements from the TREEVIEW class.
            /// </summary>
            private static class Theme
            {
                private const string Class = "TREEVIEW";

                public static bool ItemBackgroundSupported =>
                    WindowsTreeViewRenderer.XpPartRenderer.Theme.ItemBackground.Supported;

                public static VisualStyleElement GetBackground() =>
                    WindowsTreeViewRenderer.XpPartRenderer.Theme.Background.Get();

                public static VisualStyleElement GetButton(bool closed, bool hot) =>
                    WindowsTreeViewRenderer.XpPartRenderer.Theme.Button.Get(closed, hot);

                public static VisualStyleElement GetItemBackground(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused) =>
                    WindowsTreeViewRenderer.XpPartRenderer.Theme.ItemBackground.Get(state, supportHot, disabled, focused);

                private static class Background
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement("TREEVIEW", 0, 0);

                    public static VisualStyleElement Get() =>
                        Element;
                }

                private static class Button
                {
                    private const int Glyph = 2;
                    private const int HotGlyph = 4;
                    private static readonly VisualStyleElement Closed = VisualStyleElement.CreateElement("TREEVIEW", 2, 1);
                    private static readonly VisualStyleElement Opened = VisualStyleElement.CreateElement("TREEVIEW", 2, 2);
                    private static readonly VisualStyleElement HotClosed = VisualStyleElement.CreateElement("TREEVIEW", 4, 1);
                    private static readonly VisualStyleElement HotOpened = VisualStyleElement.CreateElement("TREEVIEW", 4, 2);

                    /// <summary>
                    /// Falls back to the plain element when either hot element is undefined, so a
                    /// partial theme never mixes the two kinds.
                    /// </summary>
                    public static VisualStyleElement Get(bool closed, bool hot)
                    {
                        if (hot && (WindowsVisualStyleRenderer.IsElementDefined(HotClosed)) && (WindowsVisualStyleRenderer.IsElementDefined(HotOpened)))
                        {
                            if (!closed)
                            {
                                return HotOpened;
                            }
                            return HotClosed;
                        }
                        if (!closed)
                        {
                            return Opened;
                        }
                        return Closed;
                    }
                }

                private static class ItemBackground
                {
                    private const int Part = 1;
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement("TREEVIEW", 1, 2);
                    private static readonly VisualStyleElement Selected = VisualStyleElement.CreateElement("TREEVIEW", 1, 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement("TREEVIEW", 1, 4);
                    private static readonly VisualStyleElement SelectedNotFocus = VisualStyleElement.CreateElement("TREEVIEW", 1, 5);
                    private static readonly VisualStyleElement HotSelected = VisualStyleElement.CreateElement("TREEVIEW", 1, 6);
                    private static bool? SupportedValue;

                    public static bool Supported =>
                        (SupportedValue ?? (SupportedValue = new bool?(CheckSupported()))).Value;

                    /// <summary>
                    /// Same precedence as the Win7 version: disabled, then hot when supportHot,
                    /// then selected by focus, else null.
                    /// </summary>
                    public static VisualStyleElement Get(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused)
                    {
                        if (disabled)
                        {
                            return Disabled;
                        }
                        if (supportHot && state.IsHot)
                        {
                            if (!state.IsSelected)
                            {
                                return Hot;
                            }
                            return HotSelected;
                        }
                        if (state.IsSelected)
                        {
                            if (!focused)
                            {
                                return SelectedNotFocus;
                            }
                            return Selected;
                        }
                        return null;
                    }

                    /// <summary>
                    /// Requires all five item states; the result is stored by Supported on first
                    /// access.
                    /// </summary>
                    private static bool CheckSupported() =>
                        ((((WindowsVisualStyleRenderer.IsElementDefined(Hot) && WindowsVisualStyleRenderer.IsElementDefined(Selected)) && WindowsVisualStyleRenderer.IsElementDefined(Disabled)) && WindowsVisualStyleRenderer.IsElementDefined(SelectedNotFocus)) && WindowsVisualStyleRenderer.IsElementDefined(HotSelected));
                }
            }
        }

        /// <summary>
        /// Uses the same Explorer::TREEVIEW class and the same drawing steps as Win7PartRenderer;
        /// Current returns it when the Vista test passes but the Win7 test does not.
        /// </summary>
        private class VistaPartRenderer : WindowsVisualStyleRenderer, IPartRenderer
        {
            private const int ButtonWidthValue = 0x13;

            int IPartRenderer.ButtonWidth =>
                ButtonWidthValue;

            /// <summary>
            /// Measures the Opened, non-hot button element; the size feeds glyph centring in the
            /// outer class.
            /// </summary>
            Size IPartRenderer.CalculateGlyphSize(DrawingContext context)
            {
                VisualStyleElement button = Theme.GetButton(false, false);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                return context.GetPartSize(renderer, ThemeSizeType.Draw);
            }

            /// <summary>
            /// Parent background first, then the theme background, the same as the other themed
            /// renderers.
            /// </summary>
            void IPartRenderer.RenderBackground(DrawingContext context, ITreeView view)
            {
                VisualStyleRenderer renderer = base.GetRenderer(Theme.GetBackground());
                context.DrawParentBackground(renderer, view as System.Windows.Forms.Control);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// Draws a themed item state when the theme defines all five, and otherwise the flat
            /// fill shared with the classic renderer.
            /// </summary>
            void IPartRenderer.RenderNodeBackground(DrawingContext context, ITreeViewNode node, TreeViewStyle style, TreeViewNodeRenderProps props)
            {
                bool focused = (props.Flags & NodeFlags.Focused) > 0;
                if (Theme.ItemBackgroundSupported)
                {
                    VisualStyleElement itemBackground = Theme.GetItemBackground(node.NodeState, style.HotTracking, (props.Flags & NodeFlags.Disabled) > 0, focused);
                    if (itemBackground != null)
                    {
                        VisualStyleRenderer renderer = base.GetRenderer(itemBackground);
                        context.DrawBackground(renderer, null);
                    }
                }
                else
                {
                    WindowsTreeViewRenderer.RenderNodeBackground(context, node, style.HideSelection, focused);
                }
            }

            /// <summary>
            /// Passes false for all three flags, so the label keeps its default or glyph-driven
            /// look with no focus rectangle.
            /// </summary>
            void IPartRenderer.RenderNodeForeground(DrawingContext context, ITreeViewNode node, TreeViewNodeRenderProps props)
            {
                WindowsTreeViewRenderer.RenderNodeText(context, node, props, false, false, false);
            }

            /// <summary>
            /// Picks the opened or closed button from the expanded state, using the hot variant
            /// when requested and defined.
            /// </summary>
            void IPartRenderer.RenderNodeGlyph(DrawingContext context, TreeViewNodeState nodeState)
            {
                VisualStyleElement button = Theme.GetButton(!nodeState.IsExpanded, nodeState.IsHotButton);
                VisualStyleRenderer renderer = base.GetRenderer(button);
                context.DrawBackground(renderer, null);
            }

            /// <summary>
            /// Same element lookups as the Win7 Theme, kept as a separate set of nested classes.
            /// </summary>
            private static class Theme
            {
                private const string Class = "Explorer::TREEVIEW";

                public static bool ItemBackgroundSupported =>
                    WindowsTreeViewRenderer.VistaPartRenderer.Theme.ItemBackground.Supported;

                public static VisualStyleElement GetBackground() =>
                    WindowsTreeViewRenderer.VistaPartRenderer.Theme.Background.Get();

                public static VisualStyleElement GetButton(bool closed, bool hot) =>
                    WindowsTreeViewRenderer.VistaPartRenderer.Theme.Button.Get(closed, hot);

                public static VisualStyleElement GetItemBackground(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused) =>
                    WindowsTreeViewRenderer.VistaPartRenderer.Theme.ItemBackground.Get(state, supportHot, disabled, focused);

                private static class Background
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 0, 0);

                    public static VisualStyleElement Get() =>
                        Element;
                }

                private static class Button
                {
                    private const int Glyph = 2;
                    private const int HotGlyph = 4;
                    private static readonly VisualStyleElement Closed = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 2, 1);
                    private static readonly VisualStyleElement Opened = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 2, 2);
                    private static readonly VisualStyleElement HotClosed = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 4, 1);
                    private static readonly VisualStyleElement HotOpened = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 4, 2);

                    /// <summary>
                    /// Hot variants need both hot elements to be defined; otherwise the plain
                    /// closed or opened element is returned.
                    /// </summary>
                    public static VisualStyleElement Get(bool closed, bool hot)
                    {
                        if (hot && (WindowsVisualStyleRenderer.IsElementDefined(HotClosed)) && (WindowsVisualStyleRenderer.IsElementDefined(HotOpened)))
                        {
                            if (!closed)
                            {
                                return HotOpened;
                            }
                            return HotClosed;
                        }
                        if (!closed)
                        {
                            return Opened;
                        }
                        return Closed;
                    }
                }

                private static class ItemBackground
                {
                    private const int Part = 1;
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 2);
                    private static readonly VisualStyleElement Selected = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 3);
                    private static readonly VisualStyleElement Disabled = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 4);
                    private static readonly VisualStyleElement SelectedNotFocus = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 5);
                    private static readonly VisualStyleElement HotSelected = VisualStyleElement.CreateElement("Explorer::TREEVIEW", 1, 6);
                    private static bool? SupportedValue;

                    public static bool Supported =>
                        (SupportedValue ?? (SupportedValue = new bool?(CheckSupported()))).Value;

                    /// <summary>
                    /// Disabled wins over hot, and hot wins over selected; an unselected, non-hot,
                    /// enabled node yields null.
                    /// </summary>
                    public static VisualStyleElement Get(Norsavex.Windows.Forms.TreeViewNodeState state, bool supportHot, bool disabled, bool focused)
                    {
                        if (disabled)
                        {
                            return Disabled;
                        }
                        if (supportHot && state.IsHot)
                        {
                            if (!state.IsSelected)
                            {
                                return Hot;
                            }
                            return HotSelected;
                        }
                        if (state.IsSelected)
                        {
                            if (!focused)
                            {
                                return SelectedNotFocus;
                            }
                            return Selected;
                        }
                        return null;
                    }

                    /// <summary>
                    /// Requires every one of the five item states to be defined before themed item
                    /// backgrounds are used.
                    /// </summary>
                    private static bool CheckSupported() =>
                        ((((WindowsVisualStyleRenderer.IsElementDefined(Hot) && WindowsVisualStyleRenderer.IsElementDefined(Selected)) && WindowsVisualStyleRenderer.IsElementDefined(Disabled)) && WindowsVisualStyleRenderer.IsElementDefined(SelectedNotFocus)) && WindowsVisualStyleRenderer.IsElementDefined(HotSelected));
                }
            }
        }
    }
}
