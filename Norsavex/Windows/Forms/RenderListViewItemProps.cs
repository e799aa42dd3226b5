/*
 * Immutable bundle of the settings used to render one list view item: its columns, glyph renderer
 * and font, the flags for check boxes, focus, lines, bands and hidden selection, and the window
 * width. The appearance provider is not exposed directly. The two colour methods query it and
 * return null when it is absent, which is also the case for a default instance, where every field
 * is null, false or zero. ToRenderListViewCellProps passes the same font and provider on to cell
 * rendering along with the caller's colour.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public struct RenderListViewItemProps
    {
        private readonly IEnumerable<ListViewColumn> columns;
        private readonly IListViewItemGlyphRenderer glyphRenderer;
        private readonly bool checkBoxes;
        private readonly bool focused;
        private readonly Font font;
        private readonly bool showLines;
        private readonly bool showBands;
        private readonly int windowWidth;
        private readonly IListViewAppearanceProvider appearanceProvider;
        private readonly bool hideSelection;

        public RenderListViewItemProps(IEnumerable<ListViewColumn> columns, IListViewItemGlyphRenderer glyphRenderer, bool checkBoxes, bool focused, Font font, bool showLines, bool showBands, int windowWidth, IListViewAppearanceProvider appearanceProvider, bool hideSelection)
        {
            this.columns = columns;
            this.glyphRenderer = glyphRenderer;
            this.checkBoxes = checkBoxes;
            this.focused = focused;
            this.font = font;
            this.showLines = showLines;
            this.showBands = showBands;
            this.windowWidth = windowWidth;
            this.appearanceProvider = appearanceProvider;
            this.hideSelection = hideSelection;
        }

        public IEnumerable<ListViewColumn> Columns => columns;

        public IListViewItemGlyphRenderer GlyphRenderer => glyphRenderer;

        public bool CheckBoxes => checkBoxes;

        public bool Focused => focused;

        public Font Font => font;

        public bool ShowLines => showLines;

        public bool ShowBands => showBands;

        public int WindowWidth => windowWidth;

        public bool HideSelection => hideSelection;

        public Color? GetItemForeColor(object obj)
        {
            // Null means either that there is no provider or that the provider gave no colour.
            return appearanceProvider ?.GetItemForeColor(obj);
        }

        public Color? GetItemCellForeColor(object obj, object cellValue)
        {
            return appearanceProvider ?.GetItemCellForeColor(obj, cellValue);
        }

        public RenderListViewCellProps ToRenderListViewCellProps(Color color)
        {
            return new RenderListViewCellProps(Font, color, appearanceProvider);
        }
    }
}
