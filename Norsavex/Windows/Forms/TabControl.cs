using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Shows one of its <see cref="TabPages"/> below a strip of page headers; a click on a header or
    /// Ctrl+Tab selects another page. The pages lie on top of each other and only the selected one
    /// is enabled and in front.
    /// </summary>
    [DefaultProperty("SelectedTabPage")]
    [DefaultEvent("SelectedTabPageChanged")]
    [ToolboxItem(true)]
    public class TabControl : ControlBase, IItem, IAddChild
    {
        private const int HeaderInset = 2;

        private static readonly EventKey SelectedTabPageChangedKey = new EventKey("SelectedTabPageChanged");

        private readonly List<TabPage> pages = new List<TabPage>();
        private TabPage selected;
        private TabPage hotted;
        private IItem parent;

        public TabControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
        }

        [Editor(typeof(TabPageCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public IList<TabPage> TabPages
        {
            get { return pages.AsReadOnly(); }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TabPage SelectedTabPage
        {
            get { return selected; }
            set
            {
                if (selected == value || (value != null && (!pages.Contains(value) || !IsSelectable(value))))
                    return;
                TabPage old = selected;
                selected = value;
                TabPage.ChangeHeaderState(old, TabPageHeaderState.Selected, false);
                TabPage.Activate(old, false);
                TabPage.ChangeHeaderState(value, TabPageHeaderState.Selected, true);
                TabPage.Activate(value, true);
                Invalidate();
                RaiseEvent(SelectedTabPageChangedKey, EventArgs.Empty);
            }
        }

        public int SelectedIndex
        {
            get { return selected == null ? -1 : pages.IndexOf(selected); }
            set { SelectedTabPage = value >= 0 && value < pages.Count ? pages[value] : null; }
        }

        public event EventHandler SelectedTabPageChanged
        {
            add { AddEventHandler(SelectedTabPageChangedKey, value); }
            remove { RemoveEventHandler(SelectedTabPageChangedKey, value); }
        }

        internal ITabControlRenderer RendererImpl
        {
            get { return WindowsTabControlRenderer.Current; }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Group; }
        }

        private int HeaderHeight
        {
            get
            {
                Font font = pages.Count > 0 ? pages[0].Font : Font;
                return font.Height + HeaderInset * 3 + 4;
            }
        }

        private Rectangle PaneBounds
        {
            get
            {
                Rectangle rect = ClientRectangle;
                int header = HeaderHeight;
                return new Rectangle(rect.X, rect.Y + header, rect.Width, Math.Max(rect.Height - header, 0));
            }
        }

        public void AddTabPage(TabPage page)
        {
            if (page == null)
                throw new ArgumentNullException("page");
            pages.Add(page);
            page.TabControl = this;
            TabPage.Activate(page, false);
            Controls.Add(page);
            page.UpdateDesiredHeaderWidth(false);
            CoerceSelected(page);
            ArrangeHeaders(true);
            UpdateLayoutSize();
        }

        /// <summary>
        /// Drops the hot and, when the page can no longer be shown, the selected mark of the page;
        /// another page is then selected.
        /// </summary>
        internal void CoerceHottedAndSelected(TabPage page, bool include)
        {
            if (hotted == page && !include)
            {
                hotted = null;
                TabPage.ChangeHeaderState(page, TabPageHeaderState.Hot, false);
            }
            if (selected == page && !include)
            {
                TabPage next = null;
                foreach (TabPage candidate in pages)
                {
                    if (candidate != page && IsSelectable(candidate))
                    {
                        next = candidate;
                        break;
                    }
                }
                SelectedTabPage = next;
            }
        }

        /// <summary>
        /// Selects the page when no page is selected yet.
        /// </summary>
        internal void CoerceSelected(TabPage page)
        {
            if (selected == null && IsSelectable(page))
                SelectedTabPage = page;
        }

        /// <summary>
        /// Places the headers side by side along the top edge.
        /// </summary>
        internal void ArrangeHeaders(bool invalidate)
        {
            int x = HeaderInset;
            int height = HeaderHeight - HeaderInset;
            foreach (TabPage page in pages)
            {
                if (page.Hidden)
                {
                    page.HeaderBounds = Rectangle.Empty;
                    continue;
                }
                int width = page.DesiredHeaderWidth;
                page.HeaderBounds = new Rectangle(x, HeaderInset, width, height);
                x += width;
            }
            if (invalidate)
                Invalidate();
        }

        public void Measure()
        {
            UpdateLayoutSize();
        }

        public void Arrange(Rectangle arrangeBounds)
        {
            PerformLayout();
        }

        ILayoutOwner IItem.Owner
        {
            get { return null; }
        }

        IItem IItem.Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        void IAddChild.AddChild(object child)
        {
            var page = child as TabPage;
            if (page == null)
                throw new ArgumentOutOfRangeException("child");
            AddTabPage(page);
        }

        /// <summary>
        /// The largest page plus the pane border and the header strip, at least as wide as the
        /// headers.
        /// </summary>
        protected override Size CalculateLayoutSize()
        {
            Padding padding = RendererImpl.PagePadding;
            int width = 0;
            int height = 0;
            int headers = HeaderInset * 2;
            foreach (TabPage page in pages)
            {
                Size size = page.LayoutSize;
                width = Math.Max(width, size.Width);
                height = Math.Max(height, size.Height);
                if (!page.Hidden)
                    headers += page.DesiredHeaderWidth;
            }
            return new Size(Math.Max(width + padding.Horizontal, headers), height + padding.Vertical + HeaderHeight);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ArrangeHeaders(false);
            Rectangle pane = PaneBounds;
            Padding padding = RendererImpl.PagePadding;
            var bounds = new Rectangle(pane.X + padding.Left, pane.Y + padding.Top,
                Math.Max(pane.Width - padding.Horizontal, 0), Math.Max(pane.Height - padding.Vertical, 0));
            foreach (TabPage page in pages)
            {
                Tools.UpdateControlBounds(page, bounds);
                ((IItem)page).Arrange(bounds);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            Rectangle clip = e.ClipRectangle;
            graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
            ITabControlRenderer current = RendererImpl;
            current.RenderTabBackground(new DrawingContext(graphics, PaneBounds, clip), this);
            foreach (TabPage page in pages)
            {
                if (page.Hidden || page == selected)
                    continue;
                current.RenderTabPageHeader(new DrawingContext(graphics, page.HeaderBounds, clip), page);
            }
            if (selected != null && !selected.Hidden)
            {
                // The selected header stands out by the border size and covers the pane edge.
                Rectangle header = selected.HeaderBounds;
                header.Inflate(BorderHelper.BorderSize);
                header.Height += BorderHelper.BorderSize.Height;
                current.RenderTabPageHeader(new DrawingContext(graphics, header, clip), selected);
            }
        }

        protected override void OnMouseMoveImpl(MouseEventArgs e)
        {
            TabPage page = HitTest(e.Location);
            if (page != hotted)
            {
                TabPage.ChangeHeaderState(hotted, TabPageHeaderState.Hot, false);
                hotted = page;
                TabPage.ChangeHeaderState(hotted, TabPageHeaderState.Hot, true);
            }
            base.OnMouseMoveImpl(e);
        }

        protected override void OnMouseLeaveImpl(EventArgs e)
        {
            TabPage.ChangeHeaderState(hotted, TabPageHeaderState.Hot, false);
            hotted = null;
            base.OnMouseLeaveImpl(e);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            TabPage page = HitTest(e.Location);
            if (page != null && e.Button == MouseButtons.Left)
            {
                SelectedTabPage = page;
                if (CanFocus)
                    Focus();
            }
            base.OnMouseDownImpl(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            TabPage.ChangeHeaderState(selected, TabPageHeaderState.Focused, true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            TabPage.ChangeHeaderState(selected, TabPageHeaderState.Focused, false);
            base.OnLostFocus(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Tab) || keyData == (Keys.Control | Keys.Shift | Keys.Tab))
            {
                SelectNext(keyData == (Keys.Control | Keys.Tab) ? 1 : -1);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void SelectNext(int step)
        {
            int count = pages.Count;
            int index = SelectedIndex;
            for (int i = 1; i <= count; i++)
            {
                TabPage page = pages[((index + step * i) % count + count) % count];
                if (IsSelectable(page))
                {
                    SelectedTabPage = page;
                    return;
                }
            }
        }

        private TabPage HitTest(Point point)
        {
            foreach (TabPage page in pages)
            {
                if (!page.Hidden && page.HeaderBounds.Contains(point))
                    return page;
            }
            return null;
        }

        private static bool IsSelectable(TabPage page)
        {
            return page != null && page.Enabled && !page.Hidden;
        }
    }
}
