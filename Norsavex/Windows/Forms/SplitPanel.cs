using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Two contents side by side (Vertical: a vertical splitter between left and right) or one above
    /// the other (Horizontal), divided by a splitter the user drags. A content may be collapsed to a
    /// strip of <see cref="CollapsedSize"/> or hidden, and the distance may follow a ratio.
    /// </summary>
    [ToolboxItem(true)]
    public class SplitPanel : ControlBase, IAddChild
    {
        private SplitPanelOrientation orientation;
        private SplitPanelContent collapsed;
        private SplitPanelContent hidden;
        private Control content1;
        private Control content2;
        private int distance;
        private double ratio;
        private int realDistance;
        private int collapsedSize;
        private int contentMinimumSize;
        private int? dragOffset;

        public SplitPanel()
        {
            SetStyle(ControlStyles.Selectable, false);
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            distance = -1;
            ratio = double.NaN;
        }

        [DefaultValue(SplitPanelOrientation.Vertical)]
        public SplitPanelOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (orientation == value)
                    return;
                orientation = value;
                Cursor = value == SplitPanelOrientation.Vertical ? Cursors.VSplit : Cursors.HSplit;
                UpdateLayoutSize();
                PerformLayout();
            }
        }

        public Control Content1
        {
            get { return content1; }
            set { SetContent(ref content1, value); }
        }

        public Control Content2
        {
            get { return content2; }
            set { SetContent(ref content2, value); }
        }

        /// <summary>
        /// Size of the first content in pixels; -1 gives each content half.
        /// </summary>
        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(-1)]
        public int Distance
        {
            get { return distance; }
            set { Set(ref distance, value, SplitPanelEventKeys.DistanceChanged); }
        }

        /// <summary>
        /// Share of the first content (0..1); when set it wins over Distance.
        /// </summary>
        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        public double Ratio
        {
            get { return ratio; }
            set
            {
                if (ratio.Equals(value))
                    return;
                ratio = value;
                PerformLayout();
                RaiseEvent(SplitPanelEventKeys.RatioChanged, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The size the first content really got in the last layout.
        /// </summary>
        [Browsable(false)]
        public int RealDistance
        {
            get { return realDistance; }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(SplitPanelContent.None)]
        public SplitPanelContent Collapsed
        {
            get { return collapsed; }
            set
            {
                if (collapsed == value)
                    return;
                collapsed = value;
                PerformLayout();
                RaiseEvent(SplitPanelEventKeys.CollapsedChanged, EventArgs.Empty);
            }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(SplitPanelContent.None)]
        public SplitPanelContent Hidden
        {
            get { return hidden; }
            set
            {
                if (hidden == value)
                    return;
                hidden = value;
                UpdateLayoutSize();
                PerformLayout();
                RaiseEvent(SplitPanelEventKeys.HiddenChanged, EventArgs.Empty);
            }
        }

        [DefaultValue(0)]
        public int CollapsedSize
        {
            get { return collapsedSize; }
            set { Set(ref collapsedSize, value, SplitPanelEventKeys.CollapsedSizeChanged); }
        }

        /// <summary>
        /// The smallest size a content may be dragged to.
        /// </summary>
        [DefaultValue(0)]
        public int ContentMinimumSize
        {
            get { return contentMinimumSize; }
            set { Set(ref contentMinimumSize, value, SplitPanelEventKeys.MinimumSizeChanged); }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Group; }
        }

        private bool IsVertical
        {
            get { return orientation == SplitPanelOrientation.Vertical; }
        }

        private int SplitterSize
        {
            get { return Tools.CalculateSplitterSize(Font); }
        }

        private int Length
        {
            get { return IsVertical ? ClientSize.Width : ClientSize.Height; }
        }

        public event EventHandler DistanceChanged
        {
            add { AddEventHandler(SplitPanelEventKeys.DistanceChanged, value); }
            remove { RemoveEventHandler(SplitPanelEventKeys.DistanceChanged, value); }
        }

        public event EventHandler CollapsedChanged
        {
            add { AddEventHandler(SplitPanelEventKeys.CollapsedChanged, value); }
            remove { RemoveEventHandler(SplitPanelEventKeys.CollapsedChanged, value); }
        }

        public event EventHandler HiddenChanged
        {
            add { AddEventHandler(SplitPanelEventKeys.HiddenChanged, value); }
            remove { RemoveEventHandler(SplitPanelEventKeys.HiddenChanged, value); }
        }

        public event EventHandler RatioChanged
        {
            add { AddEventHandler(SplitPanelEventKeys.RatioChanged, value); }
            remove { RemoveEventHandler(SplitPanelEventKeys.RatioChanged, value); }
        }

        public event EventHandler RealDistanceChanged
        {
            add { AddEventHandler(SplitPanelEventKeys.RealDistanceChanged, value); }
            remove { RemoveEventHandler(SplitPanelEventKeys.RealDistanceChanged, value); }
        }

        void IAddChild.AddChild(object child)
        {
            var control = child as Control;
            if (control == null)
                throw new ArgumentOutOfRangeException("child");
            if (content1 == null)
                Content1 = control;
            else if (content2 == null)
                Content2 = control;
            else
                throw new InvalidOperationException("SplitPanel holds two contents.");
        }

        /// <summary>
        /// The size of the first content for the current state: 0 when hidden, the collapsed strip,
        /// the whole length when the other is hidden, else the ratio or distance kept within the
        /// minimum sizes.
        /// </summary>
        public int CalculateDistance(int length)
        {
            int splitter = SplitterSize;
            if (hidden == SplitPanelContent.Content1 || content1 == null)
                return 0;
            if (hidden == SplitPanelContent.Content2 || content2 == null)
                return length;
            if (collapsed == SplitPanelContent.Content1)
                return collapsedSize;
            if (collapsed == SplitPanelContent.Content2)
                return Math.Max(length - splitter - collapsedSize, 0);
            int value = !double.IsNaN(ratio) ? (int)Math.Round((length - splitter) * ratio) : distance < 0 ? (length - splitter) / 2 : distance;
            int max = length - splitter - contentMinimumSize;
            return Math.Max(Math.Min(value, max), Math.Min(contentMinimumSize, Math.Max(max, 0)));
        }

        protected override Size CalculateLayoutSize()
        {
            Size size1 = SizeOf(content1, SplitPanelContent.Content1);
            Size size2 = SizeOf(content2, SplitPanelContent.Content2);
            int splitter = size1.IsEmpty || size2.IsEmpty ? 0 : SplitterSize;
            return IsVertical
                ? new Size(size1.Width + splitter + size2.Width, Math.Max(size1.Height, size2.Height))
                : new Size(Math.Max(size1.Width, size2.Width), size1.Height + splitter + size2.Height);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle rect = ClientRectangle;
            int length = Length;
            int first = CalculateDistance(length);
            int secondStart = first >= length ? length : first + SplitterSize;
            if (first == 0 && hidden == SplitPanelContent.Content1)
                secondStart = 0;
            Place(content1, hidden != SplitPanelContent.Content1, IsVertical ? new Rectangle(0, 0, first, rect.Height) : new Rectangle(0, 0, rect.Width, first));
            Place(content2, hidden != SplitPanelContent.Content2, IsVertical
                ? new Rectangle(secondStart, 0, Math.Max(length - secondStart, 0), rect.Height)
                : new Rectangle(0, secondStart, rect.Width, Math.Max(length - secondStart, 0)));
            if (realDistance != first)
            {
                realDistance = first;
                RaiseEvent(SplitPanelEventKeys.RealDistanceChanged, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && collapsed == SplitPanelContent.None && hidden == SplitPanelContent.None)
            {
                dragOffset = (IsVertical ? e.X : e.Y) - realDistance;
                Capture = true;
            }
            base.OnMouseDownImpl(e);
        }

        protected override void OnMouseMoveImpl(MouseEventArgs e)
        {
            if (dragOffset != null)
            {
                int value = (IsVertical ? e.X : e.Y) - dragOffset.Value;
                if (!double.IsNaN(ratio))
                    Ratio = Math.Max(0, Math.Min(1, value / (double)Math.Max(Length - SplitterSize, 1)));
                else
                    Distance = Math.Max(value, 0);
            }
            base.OnMouseMoveImpl(e);
        }

        protected override void OnMouseUpImpl(MouseEventArgs e)
        {
            dragOffset = null;
            Capture = false;
            base.OnMouseUpImpl(e);
        }

        private void SetContent(ref Control field, Control value)
        {
            if (field == value)
                return;
            if (field != null)
            {
                UnwireLayoutSize(field);
                Controls.Remove(field);
            }
            field = value;
            if (value != null)
            {
                Controls.Add(value);
                var layout = value as ILayoutControl;
                if (layout != null)
                    layout.LayoutSizeChanged += ContentLayoutSizeChanged;
            }
            UpdateLayoutSize();
            PerformLayout();
        }

        private void UnwireLayoutSize(Control control)
        {
            var layout = control as ILayoutControl;
            if (layout != null)
                layout.LayoutSizeChanged -= ContentLayoutSizeChanged;
        }

        private void ContentLayoutSizeChanged(object sender, EventArgs e)
        {
            UpdateLayoutSize();
        }

        private Size SizeOf(Control content, SplitPanelContent which)
        {
            if (content == null || hidden == which)
                return Size.Empty;
            if (collapsed == which)
                return IsVertical ? new Size(collapsedSize, 0) : new Size(0, collapsedSize);
            var layout = content as ILayoutControl;
            return layout != null ? layout.LayoutSize : content.PreferredSize;
        }

        private static void Place(Control content, bool visible, Rectangle bounds)
        {
            if (content == null)
                return;
            content.Visible = visible && bounds.Width > 0 && bounds.Height > 0;
            Tools.UpdateControlBounds(content, bounds);
            var item = content as IItem;
            if (item != null)
                item.Arrange(bounds);
        }

        private void Set(ref int field, int value, EventKey key)
        {
            if (field == value)
                return;
            field = value;
            UpdateLayoutSize();
            PerformLayout();
            RaiseEvent(key, EventArgs.Empty);
        }
    }
}
