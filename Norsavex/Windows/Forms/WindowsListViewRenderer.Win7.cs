using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <content>
    /// Windows 7 and later rendering.
    /// </content>
    public sealed partial class WindowsListViewRenderer
    {
        /// <summary>
        /// Gets view renderer that draws in Windows 7 and later style.
        /// </summary>
        public static IListViewRenderer Win7 { get; } = new WindowsListViewRenderer(new Win7PartRenderer());

        /// <summary>
        /// List view renderer for Windows 7 and later.
        /// </summary>
        private class Win7PartRenderer : WindowsVisualStyleRenderer, IListViewPartRenderer
        {
            /// <summary>
            /// Gets control border color.
            /// </summary>
            Color IListViewPartRenderer.BorderColor
            {
                // Uses the XP renderer's themed border colour.
                get { return Xp.BorderColor; }
            }

            /// <summary>
            /// Gets header foreground color.
            /// </summary>
            public Color HeaderForeground
            {
                get
                {
                    // The header text colour is read from the default header item element, not the
                    // current state.
                    return GetRenderer(Theme.GetHeaderItemBackground()).GetColor(ColorProperty.TextColor);
                }
            }

            /// <summary>
            /// Gets a value indicating whether the renderer should render sort arrow.
            /// </summary>
            bool IListViewPartRenderer.ShouldRenderSortArrow
            {
                // The theme draws the sort arrow in RenderHeaderItemBackground, so the shared code
                // must not draw a second one.
                get { return false; }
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
                // A quarter of the font height; with a 16 pixel font the header padding is 4, 5,
                // 5, 5.
                var padding = font.Height >> 2;
                return new Padding(padding, padding + 1, padding + 1, padding + 1);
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
                // Themed states differ visually for every change, so any state change repaints.
                return true;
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
                return true;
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
                var visual = Theme.GetHeaderButton(item.State);
                var renderer = GetRenderer(visual);
                drawingContext.DrawBackground(renderer);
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

                // A window-coloured fill goes under the hot element, so a semi-transparent themed
                // part blends with the window colour rather than what was drawn before.
                if (sortable && state.IsHot)
                {
                    drawingContext.FillRectangle(SystemBrushes.Window);
                }

                drawingContext.DrawBackground(renderer);

                if (sortable && state.IsSorted)
                {
                    var arrow = Theme.GetHeaderSort(state);
                    var arrowRenderer = GetRenderer(arrow);
                    // The arrow element's true size gives its height; it is drawn along the top
                    // edge across the full cell width.
                    var arrowSize = drawingContext.GetPartSize(arrowRenderer, ThemeSizeType.True);
                    var arrowRect = drawingContext.Rect;
                    arrowRect.Height = arrowSize.Height;
                    drawingContext.DrawBackground(arrowRenderer, arrowRect);
                }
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
                var visual = Theme.GetItemBackground(item.State, props.Focused, props.HideSelection);
                Color foreColor;
                // A null element means a plain item: no background is drawn and the default window
                // text colour is used.
                if (visual != null)
                {
                    var renderer = GetRenderer(visual);
                    drawingContext.DrawBackground(renderer);
                    foreColor = renderer.GetColor(ColorProperty.TextColor);
                }
                else
                {
                    foreColor = SystemColors.WindowText;
                }

                // An item colour from props overrides the theme text colour.
                foreColor = props.GetItemForeColor(item.Obj) ?? foreColor;
                WindowsListViewRenderer.RenderCells(drawingContext, item, CalculateItemPaddingImpl(props.Font), foreColor, props);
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
                var visual = Theme.GetItemBackground(state, focused, hideSelection);
                if (visual != null)
                {
                    var renderer = GetRenderer(visual);
                    drawingContext.DrawBackground(renderer);
                }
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
                // Only the null check on the renderer is done; the element itself is always set.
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
                // The XP background is drawn first to supply the themed border, then the inside is
                // filled with this theme's fill colour.
                Xp.RenderBackground(drawingContext);

                var visual = Theme.GetBackground();
                var renderer = GetRenderer(visual);
                var rect = drawingContext.Rect;

                // The border is excluded so the fill does not cover it.
                BorderHelper.Exclude(ref rect);

                // Filling is limited to the clip, and skipped when nothing remains.
                rect.Intersect(drawingContext.Clip);
                if (!rect.IsDegenerated())
                {
                    using (var fillBrush = new SolidBrush(renderer.GetColor(ColorProperty.FillColor)))
                    {
                        drawingContext.FillRectangle(fillBrush, rect);
                    }
                }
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
                // A quarter of the font height on all sides; a 16 pixel font gives 4.
                var padding = font.Height >> 2;
                return new Padding(padding, padding, padding, padding);
            }

            /// <summary>
            /// Thin wrapper classes giving access to "ItemsView" theme visual elements.
            /// </summary>
            private static class Theme
            {
                /// <summary>
                /// Name of "ItemsView" visual style class.
                /// </summary>
                private const string ItemsViewClass = "ItemsView";

                /// <summary>
                /// Name of "ItemsView::ListView" visual style class.
                /// </summary>
                private const string ItemsViewListViewClass = "ItemsView::ListView";

                /// <summary>
                /// Name of "Header" visual style class.
                /// </summary>
                private const string HeaderClass = "ItemsView::Header";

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
                /// Gets visual element for list view background.
                /// </summary>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetBackground()
                {
                    return Background.Get();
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

                /// <summary>
                /// Gets visual element for header item sort arrow.
                /// </summary>
                /// <param name="state">
                /// State of item.
                /// </param>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetHeaderSort(ListViewHeaderState state)
                {
                    return HeaderSort.Get(state);
                }

                /// <summary>
                /// Gets visual element for list view item background.
                /// </summary>
                /// <param name="state">
                /// State of item.
                /// </param>
                /// <param name="focused">
                /// Whether focused.
                /// </param>
                /// <param name="hideSelection">
                /// Whether hided selection.
                /// </param>
                /// <returns>
                /// Visual element for given state.
                /// </returns>
                public static VisualStyleElement GetItemBackground(ListViewItemState state, bool focused, bool hideSelection)
                {
                    return ItemBackground.Get(state, focused, hideSelection);
                }

                /// <summary>
                /// Filtered and unfiltered buttons use separate theme parts with the same three
                /// states.
                /// </summary>
                public static VisualStyleElement GetHeaderButton(ListViewHeaderState state)
                {
                    if (state.IsFiltered)
                    {
                        return HeaderFilter.Get(state);
                    }
                    else
                    {
                        return HeaderButton.Get(state);
                    }
                }

                private static class Background
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(ItemsViewClass, 0, 0);

                    public static VisualStyleElement Get()
                    {
                        return Element;
                    }
                }

                private static class ItemBackground
                {
                    private static readonly VisualStyleElement ActiveFocused = VisualStyleElement.CreateElement(ItemsViewClass, 3, 1);
                    private static readonly VisualStyleElement Selected = VisualStyleElement.CreateElement(ItemsViewListViewClass, 1, 3);
                    private static readonly VisualStyleElement HotSelected = VisualStyleElement.CreateElement(ItemsViewListViewClass, 1, 6);
                    private static readonly VisualStyleElement HotActive = VisualStyleElement.CreateElement(ItemsViewClass, 3, 2);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(ItemsViewListViewClass, 1, 2);
                    private static readonly VisualStyleElement SelectedNotFocused = VisualStyleElement.CreateElement(ItemsViewListViewClass, 1, 5);

                    /// <summary>
                    /// Focus is checked first; without focus, a hot item wins over a selected one,
                    /// and a selected item shows only when selection is not hidden.
                    /// </summary>
                    public static VisualStyleElement Get(ListViewItemState state, bool focused, bool hideSelection)
                    {
                        if (focused)
                        {
                            if (state.IsSelected)
                            {
                                // An active selected item uses the hot selected look even when the
                                // mouse is not over it.
                                if (state.IsActive || state.IsHot)
                                {
                                    return HotSelected;
                                }
                                else
                                {
                                    return Selected;
                                }
                            }
                            else if (state.IsActive)
                            {
                                if (state.IsHot)
                                {
                                    return HotActive;
                                }
                                else
                                {
                                    return ActiveFocused;
                                }
                            }
                        }

                        if (state.IsHot)
                        {
                            return Hot;
                        }

                        if (state.IsSelected && !hideSelection)
                        {
                            return SelectedNotFocused;
                        }

                        return null;
                    }
                }

                private static class HeaderBackground
                {
                    private static readonly VisualStyleElement Element = VisualStyleElement.CreateElement(HeaderClass, 0, 1);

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
                    private static readonly VisualStyleElement SortedNormal = VisualStyleElement.CreateElement(HeaderClass, Part, 4);
                    private static readonly VisualStyleElement SortedHot = VisualStyleElement.CreateElement(HeaderClass, Part, 5);
                    private static readonly VisualStyleElement SortedPressed = VisualStyleElement.CreateElement(HeaderClass, Part, 6);

                    public static VisualStyleElement Get(ListViewHeaderState state, bool sortable)
                    {
                        // Pressed needs hot too, so dragging off a pressed header shows it normal
                        // again.
                        if (state.IsPressed && state.IsHot)
                        {
                            if (!state.IsSorted)
                            {
                                return Pressed;
                            }
                            else
                            {
                                return SortedPressed;
                            }
                        }

                        // Hover highlighting applies to sortable headers only.
                        if (sortable && state.IsHot)
                        {
                            if (!state.IsSorted)
                            {
                                return Hot;
                            }
                            else
                            {
                                return SortedHot;
                            }
                        }

                        if (!state.IsSorted)
                        {
                            return Normal;
                        }
                        else
                        {
                            return SortedNormal;
                        }
                    }

                    public static VisualStyleElement Get()
                    {
                        return Default;
                    }
                }

                private static class HeaderButton
                {
                    private const int Part = 5;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(HeaderClass, Part, 1);
                    private static readonly VisualStyleElement SoftHot = VisualStyleElement.CreateElement(HeaderClass, Part, 2);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(HeaderClass, Part, 3);

                    public static VisualStyleElement Get(ListViewHeaderState state)
                    {
                        if (state.IsFilterHot)
                        {
                            return Hot;
                        }
                        else if (state.IsHot)
                        {
                            return SoftHot;
                        }
                        else
                        {
                            return Normal;
                        }
                    }
                }

                private static class HeaderFilter
                {
                    private const int Part = 6;

                    private static readonly VisualStyleElement Normal = VisualStyleElement.CreateElement(HeaderClass, Part, 1);
                    private static readonly VisualStyleElement SoftHot = VisualStyleElement.CreateElement(HeaderClass, Part, 2);
                    private static readonly VisualStyleElement Hot = VisualStyleElement.CreateElement(HeaderClass, Part, 3);

                    public static VisualStyleElement Get(ListViewHeaderState state)
                    {
                        if (state.IsFilterHot)
                        {
                            return Hot;
                        }
                        else if (state.IsHot)
                        {
                            return SoftHot;
                        }
                        else
                        {
                            return Normal;
                        }
                    }
                }

                private static class HeaderSort
                {
                    private const int Part = 4;

                    private static readonly VisualStyleElement Up = VisualStyleElement.CreateElement(HeaderClass, Part, 1);
                    private static readonly VisualStyleElement Down = VisualStyleElement.CreateElement(HeaderClass, Part, 2);

                    public static VisualStyleElement Get(ListViewHeaderState state)
                    {
                        // Returns null when unsorted; callers ask only for sorted headers.
                        if (!state.IsSorted)
                        {
                            return null;
                        }

                        if (!state.IsSortedDown)
                        {
                            return Up;
                        }
                        else
                        {
                            return Down;
                        }
                    }
                }
            }
        }
    }
}
