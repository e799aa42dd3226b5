using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <content>
    /// Classic rendering.
    /// </content>
    public sealed partial class WindowsListViewRenderer
    {
        /// <summary>
        /// Gets view renderer that draws in classic style.
        /// </summary>
        public static IListViewRenderer Classic { get; } = new WindowsListViewRenderer(new ClassicPartRenderer());

        /// <summary>
        /// List view renderer for Classic.
        /// </summary>
        private class ClassicPartRenderer : IListViewPartRenderer
        {
            /// <summary>
            /// Button state value for a hot button.
            /// </summary>
            private const System.Windows.Forms.ButtonState HotButtonState = (System.Windows.Forms.ButtonState)4096;

            /// <summary>
            /// Gets control border color.
            /// </summary>
            Color IListViewPartRenderer.BorderColor
            {
                // The plain system border colour, as classic mode has no theme to query.
                get { return SystemColors.ActiveBorder; }
            }

            /// <summary>
            /// Gets header foreground color.
            /// </summary>
            public Color HeaderForeground
            {
                get { return SystemColors.WindowText; }
            }

            /// <summary>
            /// Gets a value indicating whether the renderer should render sort arrow.
            /// </summary>
            bool IListViewPartRenderer.ShouldRenderSortArrow
            {
                // Classic has no themed arrow, so the shared code draws the glyph.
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
                // A 16 pixel font gives a horizontal padding of 4 and a vertical padding of 5.
                var padding = font.Height >> 2;
                return new Padding(padding, padding + 1, padding, padding + 1);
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
                // A change only in the filter button's hot state does not repaint, since the
                // classic button looks the same there.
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
                // Only selection and focus changes repaint, as classic items draw no hot state.
                return changed.IsSelected || changed.IsActive;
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
                var buttonState = GetHeaderButtonState(state);
                // The button is drawn for a hot or pressed state or when filtered; with a normal,
                // unfiltered state nothing is drawn, as ButtonState.Normal is zero.
                if (buttonState != 0 || state.IsFiltered)
                {
                    drawingContext.DrawButton(buttonState);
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
                drawingContext.DrawButton(GetHeaderState(state, sortable));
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
                RenderItemImpl(drawingContext, item, CalculateItemPaddingImpl(props.Font), props);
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
                RenderItemBackgroundImpl(drawingContext, state, focused, hideSelection);
            }

            /// <summary>
            /// Render header background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void IListViewPartRenderer.RenderHeaderBackground(DrawingContext drawingContext)
            {
                // The header strip is a raised button.
                drawingContext.DrawButton(System.Windows.Forms.ButtonState.Normal);
            }

            /// <summary>
            /// Render list view background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            void IListViewPartRenderer.RenderBackground(DrawingContext drawingContext)
            {
                drawingContext.FillRectangle(SystemBrushes.Window);
                // The sunken border is drawn after the fill so it stays on top.
                drawingContext.DrawBorder3D(null, Border3DStyle.Sunken, Border3DSide.Left | Border3DSide.Top | Border3DSide.Right | Border3DSide.Bottom);
            }

            /// <summary>
            /// Renders item background.
            /// </summary>
            /// <param name="drawingContext">
            /// Drawing context.
            /// </param>
            /// <param name="state">
            /// State of item.
            /// </param>
            /// <param name="focused">
            /// Whether focused.
            /// </param>
            /// <param name="hideSelection">
            /// Whether hided selection.
            /// </param>
            public static void RenderItemBackgroundImpl(DrawingContext drawingContext, ListViewItemState state, bool focused, bool hideSelection)
            {
                if (state.IsSelected)
                {
                    // A selected item without focus keeps a light background unless selection is
                    // hidden.
                    if (focused || !hideSelection)
                    {
                        var brush = focused ? SystemBrushes.Highlight : SystemBrushes.ControlLight;
                        drawingContext.FillRectangle(brush);
                    }
                }
            }

            /// <summary>
            /// Renders item background.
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
            /// <param name="props">
            /// Render props.
            /// </param>
            public static void RenderItemImpl(DrawingContext drawingContext, IListViewItem item, Padding padding, RenderListViewItemProps props)
            {
                Color foreColor = SystemColors.WindowText;

                var state = item.State;
                if (state.IsSelected)
                {
                    Brush backBrush;
                    if (props.Focused)
                    {
                        backBrush = SystemBrushes.Highlight;
                        // Highlight text colour is used only with focus; otherwise the normal text
                        // colour stays on the light background.
                        foreColor = SystemColors.HighlightText;
                    }
                    else
                    {
                        backBrush = SystemBrushes.ControlLight;
                    }

                    if (!props.HideSelection || props.Focused)
                    {
                        drawingContext.FillRectangle(backBrush);
                    }
                }

                // An item colour from props overrides even the highlight text colour.
                foreColor = props.GetItemForeColor(item.Obj) ?? foreColor;
                WindowsListViewRenderer.RenderCells(drawingContext, item, padding, foreColor, props);

                // The focus rectangle is drawn last, over the cells.
                if (props.Focused && state.IsActive)
                {
                    drawingContext.RenderFocusRect();
                }
            }

            /// <summary>
            /// Gets header states, from collection of state flags.
            /// </summary>
            /// <param name="state">
            /// State of item.
            /// </param>
            /// <param name="sortable">
            /// Whether the item is sortable.
            /// </param>
            /// <returns>
            /// ButtonState value.
            /// </returns>
            private static System.Windows.Forms.ButtonState GetHeaderState(ListViewHeaderState state, bool sortable)
            {
                // A pressed header shows pushed even without hover, unlike the themed renderers.
                if (state.IsPressed)
                {
                    return System.Windows.Forms.ButtonState.Pushed;
                }

                if (state.IsHot && sortable)
                {
                    return HotButtonState;
                }

                return System.Windows.Forms.ButtonState.Normal;
            }

            /// <summary>
            /// Gets button state, from collection of state flags.
            /// </summary>
            /// <param name="state">
            /// State of item.
            /// </param>
            /// <returns>
            /// ButtonState value.
            /// </returns>
            private static System.Windows.Forms.ButtonState GetHeaderButtonState(ListViewHeaderState state)
            {
                if (state.IsFilterPressed)
                {
                    return System.Windows.Forms.ButtonState.Pushed;
                }

                if (state.IsHot)
                {
                    return HotButtonState;
                }

                return System.Windows.Forms.ButtonState.Normal;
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
                // An eighth of the font height; a 16 pixel font gives 2 on each side.
                var padding = font.Height >> 3;
                return new Padding(padding, padding, padding, padding);
            }
        }
    }
}
