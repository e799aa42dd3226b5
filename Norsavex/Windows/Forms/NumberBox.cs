using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Numeric edit box. The text is parsed (current culture) to <see cref="ValueType"/>; an empty
    /// or unreadable text gives a null <see cref="Value"/>. Only digits, signs, separators and
    /// control characters can be typed. While focused the text is left aligned for editing.
    /// </summary>
    [DefaultProperty("Value")]
    [DefaultEvent("ValueChanged")]
    public class NumberBox : TextBoxBase
    {
        public static readonly Type DefaultValueType = typeof(decimal);

        private static readonly EventKey ValueChangedKey = new EventKey("ValueChanged");

        private Type valueType;
        private object value;
        private bool lockTextChanged;

        public NumberBox()
        {
            valueType = DefaultValueType;
            TextAlignment = TextAlignmentDefault;
        }

        /// <summary>
        /// The number type of <see cref="Value"/> (int, long, decimal, double ...).
        /// </summary>
        public Type ValueType
        {
            get { return valueType; }
            set
            {
                value = value ?? DefaultValueType;
                if (valueType == value)
                    return;
                valueType = value;
                SetValue(Parse(Text, valueType), false);
            }
        }

        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(UpdateMode.PropertyChanged)]
        [DefaultValue(null)]
        public object Value
        {
            get { return value; }
            set { SetValue(value == null ? null : Convert.ChangeType(value, valueType, CultureInfo.CurrentCulture), true); }
        }

        protected virtual TextAlignment TextAlignmentDefault
        {
            get { return TextAlignment.Right; }
        }

        protected virtual bool ShouldChangeTextAlignmentOnEnter
        {
            get { return true; }
        }

        protected override int DesiredWidthDefault
        {
            get { return 8; }
        }

        /// <summary>
        /// Reads a number of the given type from the text; null when the text is empty or not a
        /// number of that type.
        /// </summary>
        public static object Parse(string text, Type type)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFrom(null, CultureInfo.CurrentCulture, text.Trim());
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex.InnerException is FormatException || ex.InnerException is OverflowException || ex is NotSupportedException)
            {
                return null;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return new Size(Math.Min(proposedSize.Width, DesiredWidthInPixel), CalculateLayoutSize().Height);
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            RaiseEvent(ValueChangedKey, e);
        }

        public event EventHandler ValueChanged
        {
            add { AddEventHandler(ValueChangedKey, value); }
            remove { RemoveEventHandler(ValueChangedKey, value); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            NumberFormatInfo format = NumberFormatInfo.CurrentInfo;
            if (!char.IsControl(c) && !char.IsDigit(c) && format.NegativeSign.IndexOf(c) < 0 && format.PositiveSign.IndexOf(c) < 0
                && format.NumberDecimalSeparator.IndexOf(c) < 0 && format.NumberGroupSeparator.IndexOf(c) < 0 && c != 'e' && c != 'E')
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!lockTextChanged)
                SetValue(Parse(Text, valueType), false);
            base.OnTextChanged(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (ShouldChangeTextAlignmentOnEnter)
                TextAlignment = TextAlignment.Left;
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            TextAlignment = TextAlignmentDefault;
            // The text is rewritten in the number's own format, or emptied when it is not a number.
            SyncText();
        }

        private void SetValue(object newValue, bool sync)
        {
            if (Equals(value, newValue))
                return;
            value = newValue;
            if (sync)
                SyncText();
            OnValueChanged(EventArgs.Empty);
        }

        private void SyncText()
        {
            lockTextChanged = true;
            try
            {
                Text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
            }
            finally
            {
                lockTextChanged = false;
            }
        }
    }
}
