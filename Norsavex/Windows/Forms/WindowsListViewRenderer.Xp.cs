using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <content>
    /// Windows XP and later rendering.
    /// </content>
    public sealed partial class WindowsListViewRenderer
    {
        /// <summary>
        /// Gets view renderer that draws in Windows XP and later style.
        /// </summary>
        public static IListViewRenderer Xp { get; } = new WindowsListViewRenderer(new XpPartRenderer());

        /// <summary>
        /// List view renderer for Windows XP and later.
        /// </summary>
        private class XpPartRenderer : WindowsVisualStyleRenderer, IListViewPartRenderer
        {
            /// <summary>
            /// Gets control border color.
            /// </summary>
            Color IListViewPartRenderer.BorderColor
            {
                // Read from the list view background element's border colour.
                get { return GetRenderer(Theme.GetBackground()).GetColor(ColorProperty.BorderColor); }
            }

            /// <summary>
            /// Gets header foreground color.
            /// </summary>
            public Color HeaderForeground
            {
                get
                {
                    return GetRenderer(Theme.GetHeaderItemBackground()).GetColor(ColorProperty.TextColor);
                }
            }

            /// <summary>
            /// Gets a value indicating whether the renderer should render sort arrow.
            /// </summary>
            bool IListViewPartRenderer.ShouldRenderSortArrow
            {
                // The XP header has no sort arrow element here, so the shared code draws the
                // glyph.
                get { return true; }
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
            Padding IListViewPartRenderer.CalculateHeaderPadding(Font font)
            {
                return CalculateHeaderPaddingImpl(font);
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
            Padding IListViewPartRenderer.CalculateItemPadding(Font font)
            {
                return CalculateItemPaddingImpl(font);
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
            bool IListViewPartRenderer.ShouldHeaderInvalidate(ListViewHeaderState changed)
            {
                // A change only in the filter button's hot state does not repaint.
                return changed != ListViewHeaderState.FilterHot;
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
            bool IListViewPartRenderer.ShouldItemInvalidate(ListViewItemState changed)
            {
                // Unlike classic, checkbox hover and press changes repaint, since the themed
                // checkbox changes look.
                return changed.IsSelected || changed.IsActive || changed.IsHotCheck || changed.IsMouseCheckPressed;
            }

            /// <summary>
            /// Render filter button.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="item">
            /// Item to render.
            /// </param>
            void IListViewPartRenderer.RenderFilterButton(DrawingContext drawingContext, IListViewHeader item)
            {
                var state = item.State;
                var sortable = item.Sortable;
                // The separator and glyph show only while the header is hot or filtered, so an
                // idle unfiltered header has no visible button.
                if (state.IsHot || state.IsFilterHot || state.IsFiltered)
                {
                    var visual = Theme.GetHeaderItemBackground(state, sortable);
                    using (var borderPen = new Pen(GetRenderer(visual).GetColor(ColorProperty.EdgeFillColor)))
                    {
                        var padding = CalculateHeaderPaddingImpl(item.Font);
                        var rect = drawingContext.Rect;
                        // A vertical separator on the button's left edge, inset by the header's
                        // top and bottom padding.
                        drawingContext.DrawLine(borderPen, rect.X, rect.Y + padding.Top, rect.X, rect.Bottom - padding.Bottom);
                    }

                    DrawHeaderButtonText(drawingContext, state.IsFiltered);
                }
            }

            /// <summary>
            /// Render header item background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="item">
            /// Item to render.
            /// </param>
            void IListViewPartRenderer.RenderHeaderItemBackground(DrawingContext drawingContext, IListViewHeader item)
            {
                var state = item.State;
                var sortable = item.Sortable;
                var visual = Theme.GetHeaderItemBackground(state, sortable);
                var renderer = GetRenderer(visual);
                drawingContext.DrawBackground(renderer);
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
            void IListViewPartRenderer.RenderItem(DrawingContext drawingContext, IListViewItem item, RenderListViewItemProps props)
            {
                // Items use the classic drawing with XP padding.
                ClassicPartRenderer.RenderItemImpl(drawingContext, item, CalculateItemPaddingImpl(props.Font), props);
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
            void IListViewPartRenderer.RenderItemBackground(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection)
            {
                ClassicPartRenderer.RenderItemBackgroundImpl(drawingContext, state, focused, hideSelection);
            }

            /// <summary>
            /// Render header background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void IListViewPartRenderer.RenderHeaderBackground(DrawingContext drawingContext)
            {
                var visual = Theme.GetHeaderBackground();
                var renderer = GetRenderer(visual);
                if (renderer != null)
                {
                    drawingContext.DrawBackground(renderer);
                }
            }

            /// <summary>
            /// Render list view background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void IListViewPartRenderer.RenderBackground(DrawingContext drawingContext)
            {
                var visual = Theme.GetBackground();
                var renderer = GetRenderer(visual);
                drawingContext.DrawBackground(renderer);
            }

            /// <summary>
            /// Calculates header padding.
            /// </summary>
            /// <param name="font">
            /// Font for item.
            /// </param>
            /// <returns>
            /// Header padding.
            /// </returns>
            private static Padding CalculateHeaderPaddingImpl(Font font)
            {
                // A 16 pixel font gives a horizontal padding of 4 and a vertical padding of 6.
                var padding = font.Height >> 2;
                return new Padding(padding, padding + 2, padding, padding + 2);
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
            private static Padding CalculateItemPaddingImpl(Font font)
            {
                // Vertical padding is one less than horizontal; a 16 pixel font gives 4 and 3.
                // Fonts under 4 pixels high get a negative vertical padding.
                var padding = font.Height >> 2;
                return new Padding(padding, padding - 1, padding, padding - 1);
            }

            /// <summary>
            /// Thin wrapper classes giving access to "LISTVIEW" theme visual elements.
            /// </summary>
            private static class Theme
            {
                /// <summary>
                /// Name of "LISTVIEW" visual style class.
                /// </summary>
                private const string ListViewClass = "LISTVIEW";

                /// <summary>
                /// Name of "HEADER" visual style class.
                /// </summary>
                private const string HeaderClass = "HEADER";

                /// <summary>
                /// Gets visual element for control background.
                /// </summary>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetBackground()
                {
                    return Background.Get();
                }

                /// <summary>
                /// Gets visual element for header background.
                /// </summary>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetHeaderBackground()
                {
                    return HeaderBackground.Get();
                }

                /// <summary>
                /// Gets visual element for header item background.
                /// </summary>
                /// <param name="state">
                /// State of item.
                /// </param>
                /// <param name="sortable">
                /// Whether the item is sortable.
                /// </param>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetHeaderItemBackground(ListViewHeaderState state, bool sortable)
                {
                    return HeaderItemBackground.Get(state, sortable);
                }

                /// <summary>
                /// Gets visual element for header item background.
                /// </summary>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetHeaderItemBackground()
                {
                    return HeaderItemBackground.Get();
                }

                private static class Background
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(ListViewClass, 0, 0);

                    public static VisualStyleElement Get()
                    {
                        return Element;
                    }
                }

                private static class HeaderBackground
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(HeaderClass, 0, 0);

                    public static VisualStyleElement Get()
                    {
                        return Element;
                    }
                }

                private static class HeaderItemBackground
                {
                    private const int Part = 1;

                    private static readonly VisualStyleElement Default = VisualStyleElement.CreateElement(HeaderClass, Part, 0);
                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(HeaderClass, Part, 1);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(HeaderClass, Part, 2);
                    private static readonly VisualStyleElement Pressed = VisualStyleElement.CreateElement(HeaderClass, Part, 3);

                    /// <summary>
                    /// Pressed needs hot too; there are no sorted variants here, as the arrow is
                    /// drawn separately.
                    /// </summary>
                    public static VisualStyleElement Get(ListViewHeaderState state, bool sortable)
                    {
                        if (state.IsPressed && state.IsHot)
                        {
                            return Pressed;
                        }

                        if (sortable && state.IsHot)
                        {
                            return Hot;
                        }

                        return Normal;
                    }

                    public static VisualStyleElement Get()
                    {
                        return Default;
                    }
                }
            }
        }
    }
}
