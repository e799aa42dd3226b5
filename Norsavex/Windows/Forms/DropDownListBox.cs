using System;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// The list shown in a drop-down pop-up. A click on an item or Enter commits the selected item to
    /// the consumer (the list itself is passed as the cookie); Escape closes without a choice.
    /// </summary>
    public class DropDownListBox : ListBox
    {
        private const int MaxRowCount = 8;

        private readonly IDropDownConsumer consumer;

        public DropDownListBox(IDropDownConsumer consumer, IFormatter formatter, int count, object source, object current, Font font)
        {
            this.consumer = consumer;
            Font = font;
            Formatter = formatter;
            DesiredRowCount = Math.Max(1, Math.Min(count, MaxRowCount));
            ItemsSource = source;
            SelectedItem = current;
            Active = true;
        }

        /// <summary>
        /// As wide as offered (the owner's width) and as high as its rows.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size = CalculateLayoutSize();
            int width = proposedSize.Width > 0 && proposedSize.Width < int.MaxValue ? proposedSize.Width : size.Width;
            return new Size(width, size.Height);
        }

        protected override void OnMouseDownCore(MouseEventArgs e)
        {
            base.OnMouseDownCore(e);
            consumer.NotifyClose(this);
        }

        protected override bool ProcessCmdKeyImpl(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Enter:
                    consumer.NotifyClose(this);
                    return true;
                case Keys.Escape:
                    consumer.NotifyClose(null);
                    return true;
                default:
                    return base.ProcessCmdKeyImpl(keyData);
            }
        }
    }
}
