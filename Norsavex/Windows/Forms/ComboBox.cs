using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Shows the selected item of <see cref="ItemsSource"/> and lets the user pick another from a
    /// drop-down list (a click, Alt+Down or F4 opens it; Up and Down step through the items).
    /// </summary>
    [DefaultProperty("SelectedItem")]
    [DefaultEvent("SelectedItemChanged")]
    [ToolboxItem(true)]
    public class ComboBox : ControlBase, IComboBox, IDropDownConsumer
    {
        private const int DropDownRowCountDefault = 8;

        private static readonly EventKey SelectedItemChangedKey = new EventKey("SelectedItemChanged");

        private object itemsSource;
        private IEnumerablePropertyConnection connection;
        private IFormatter formatter;
        private ComboBoxStyle style;
        private ComboBoxState state;
        private IDropDown dropDown;
        private DropDownListBox listBox;
        private int desiredWidth;

        public ComboBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            state = ComboBoxState.Normal;
            desiredWidth = 10;
            DropDownRowCount = DropDownRowCountDefault;
            connection = Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(null);
        }

        [DefaultValue(ComboBoxStyle.DropDownList)]
        public virtual ComboBoxStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                Invalidate();
            }
        }

        [BindingMode(BindingMode.OneWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(null)]
        public object ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (Equals(itemsSource, value))
                    return;
                object selected = SelectedItem;
                itemsSource = value;
                connection = Norsavex.ComponentModel.BindingContext.CreateEnumerablePropertyConnection(value);
                if (selected != null && connection.Contains(selected))
                    connection.Current = selected;
                OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(null)]
        [Browsable(false)]
        public object SelectedItem
        {
            get { return connection.Position < 0 ? null : connection.Current; }
            set
            {
                if (Equals(SelectedItem, value))
                    return;
                if (value == null)
                    connection.Position = -1;
                else
                    connection.Current = value;
                OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(null)]
        public IFormatter Formatter
        {
            get { return formatter; }
            set
            {
                formatter = value;
                Invalidate();
            }
        }

        [DefaultValue(DropDownRowCountDefault)]
        public int DropDownRowCount { get; set; }

        /// <summary>
        /// Desired width in font heights (em).
        /// </summary>
        [DefaultValue(10)]
        public int DesiredWidth
        {
            get { return desiredWidth; }
            set
            {
                desiredWidth = value;
                UpdateLayoutSize();
            }
        }

        /// <summary>
        /// The shown text: the formatted selected item.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                object item = SelectedItem;
                return item == null ? string.Empty : formatter != null ? formatter.Format(item) : Convert.ToString(item);
            }
            set { }
        }

        public ComboBoxState State
        {
            get { return state; }
        }

        protected override LayoutItemType LayoutItemType
        {
            get { return LayoutItemType.Field; }
        }

        public event EventHandler SelectedItemChanged
        {
            add { AddEventHandler(SelectedItemChangedKey, value); }
            remove { RemoveEventHandler(SelectedItemChangedKey, value); }
        }

        public void ShowDropDown()
        {
            if (dropDown != null || !Enabled)
                return;
            Focus();
            listBox = CreateDropDownListBox(this, Math.Min(connection.Count, DropDownRowCount), connection, Font);
            ChangeState(ComboBoxState.Opened, true);
            dropDown = DropDownService.Create(this);
            dropDown.Show(this, listBox, DropDownHint.Empty);
        }

        public void CloseDropDown()
        {
            if (dropDown != null)
                ((IDropDownConsumer)this).NotifyClose(null);
        }

        protected virtual DropDownListBox CreateDropDownListBox(IDropDownConsumer consumer, int count, IEnumerablePropertyConnection source, Font font)
        {
            return new DropDownListBox(consumer, formatter, count, source.Source, source.Current, font);
        }

        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            Invalidate();
            RaiseEvent(SelectedItemChangedKey, e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            WindowsComboBoxRenderer.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        protected override Size CalculateLayoutSize()
        {
            return new Size(desiredWidth.EmToPixel(Font), TypeExtensions.CalculateTextBoxHeight(Font, 1, true));
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            UpdateLayoutSize();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            ChangeState(ComboBoxState.Disabled, !Enabled);
            base.OnEnabledChanged(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            ChangeState(ComboBoxState.Focused, true);
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            ChangeState(ComboBoxState.Focused, false);
            base.OnLostFocus(e);
        }

        protected override void OnMouseEnterImpl(EventArgs e)
        {
            ChangeState(ComboBoxState.Hot, true);
            base.OnMouseEnterImpl(e);
        }

        protected override void OnMouseMoveImpl(MouseEventArgs e)
        {
            ChangeState(ComboBoxState.ButtonHot, WindowsComboBoxRenderer.CalculateButtonBounds(ClientRectangle).Contains(e.Location));
            base.OnMouseMoveImpl(e);
        }

        protected override void OnMouseLeaveImpl(EventArgs e)
        {
            ChangeState(ComboBoxState.Hot | ComboBoxState.ButtonHot, false);
            base.OnMouseLeaveImpl(e);
        }

        protected override void OnMouseDownImpl(MouseEventArgs e)
        {
            base.OnMouseDownImpl(e);
            if (e.Button != MouseButtons.Left)
                return;
            if (dropDown == null)
                ShowDropDown();
            else
                CloseDropDown();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While the list is open it gets the keys.
            if (listBox != null && dropDown != null && keyData != (Keys.Down | Keys.Alt) && keyData != (Keys.Up | Keys.Alt) && keyData != Keys.F4)
            {
                Message m = Message.Create(listBox.Handle, msg.Msg, msg.WParam, msg.LParam);
                if (listBox.PreProcessMessage(ref m))
                    return true;
            }
            switch (keyData)
            {
                case Keys.Down | Keys.Alt:
                case Keys.Up | Keys.Alt:
                case Keys.F4:
                    if (dropDown == null)
                        ShowDropDown();
                    else
                        CloseDropDown();
                    return true;
                case Keys.Up:
                case Keys.Down:
                    if (dropDown == null)
                    {
                        int position = connection.Position + (keyData == Keys.Up ? -1 : 1);
                        if (position >= 0 && position < connection.Count)
                        {
                            connection.Position = position;
                            OnSelectedItemChanged(EventArgs.Empty);
                        }
                        return true;
                    }
                    break;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                CloseDropDown();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list passes itself to commit its selected item, and null to cancel; the pop-up passes
        /// null once it closed.
        /// </summary>
        void IDropDownConsumer.NotifyClose(object cookie)
        {
            DropDownListBox list = listBox;
            if (cookie != null && ReferenceEquals(cookie, list))
                SelectedItem = list.SelectedItem;

            IDropDown open = dropDown;
            dropDown = null;
            listBox = null;
            ChangeState(ComboBoxState.Opened, false);
            if (open == null)
                return;
            // The pop-up (and the list in it) goes away once the current message is done, since
            // the call may come from the list's own mouse or key handling.
            if (IsHandleCreated)
                BeginInvoke(new Action(open.Dispose));
            else
                open.Dispose();
        }

        private void ChangeState(ComboBoxState flag, bool include)
        {
            ComboBoxState old = state;
            state = include ? (state | flag) : (state & ~flag);
            if (old != state && WindowsComboBoxRenderer.ShouldInvalidate(old ^ state, style))
                Invalidate();
        }
    }
}
