using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Norsavex.ComponentModel;
using Norsavex.Windows.Forms.Interop;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Представляет элемент управления, отображающий звёздочки (*) вместо пароля.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(TextBox), "Images.PasswordBox.bmp")]
    public sealed class PasswordBox : TextBoxBase {
        private const string HasValueString = "**********";
        private const bool HidePasswordLengthDefault = true;

        private static readonly EventKey ValueChangedKey = new EventKey(nameof(ValueChanged));

        private String value;
        private bool focusWithIn;
        private bool lockChanged;
        private bool valueChanged;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="PasswordBox"/>.
        /// </summary>
        public PasswordBox() {
            this.HidePasswordLength = HidePasswordLengthDefault;
        }

        #region Properties

        /// <summary>
        /// Получает или задаёт признак сокрытия длины пароля. Отключение скрытия длины рекомендуется для первоначального ввода пароля, а затем включить скрытие,
        /// для защиты длины пароля, если необходимо отображения его на экране.
        /// </summary>
        [DefaultValue(HidePasswordLengthDefault)]
        public bool HidePasswordLength { get; set; }

        /// <summary>
        /// Получает или задаёт пароль.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [BindingMode(BindingMode.TwoWay)]
        [UpdateMode(ComponentModel.UpdateMode.PropertyChanged)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new String Value {
            get {
                // Once the user has typed, the edit text is the password; until then it is the
                // value set in code, while the box shows a placeholder.
                return this.valueChanged ? base.Text : this.value;
            }
            set {
                // A new value set in code replaces user input and brings back the placeholder
                // display.
                if(!String.Equals(this.value, value)) {
                    this.valueChanged = false;
                    this.value = value;
                    // While focused, the box shows user input, so the text is left alone until
                    // focus is lost.
                    if(!this.FocusWithIn) {
                        this.UpdateTextString();
                    }
                }
            }
        }

        /// <summary>
        /// Не используется: всегда возвращает <see langword="null"/>, задание значения игнорируется.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override String Text {
            // Returns null so the shown placeholder cannot be read as the password.
            get { return null; }
            set { }
        }

        private bool FocusWithIn {
            get { return this.focusWithIn; }
            set {
                if(this.focusWithIn == value) {
                    return;
                }

                this.focusWithIn = value;
                // Entering shows an empty box when the length is hidden; leaving shows the fixed
                // placeholder again.
                UpdateTextString();
            }
        }
        #endregion

        #region Overrides of TextBoxBase

        /// <inheritdoc/>
        protected override EditPreferences CreatePreferences() {
            // 0x20 is ES_PASSWORD: the box shows a password character for every letter.
            return new EditPreferences(
                borderless: false,
                autoHorizontalScroll: true,
                autoVerticalScroll: false,
                styles: 0x0020,
                exStyles: 0
            );
        }

        /// <inheritdoc/>
        protected override void OnTextChanged(EventArgs e) {
            base.OnTextChanged(e);

            OnValueChanged(EventArgs.Empty);
        }

        /// <inheritdoc/>
        protected override void OnEnter(EventArgs e) {
            base.OnEnter(e);
            FocusWithIn = true;
        }

        /// <inheritdoc/>
        protected override void OnLeave(EventArgs e) {
            this.FocusWithIn = false;
            base.OnLeave(e);
        }

        #endregion

        #region Events

        /// <summary>
        /// Добавляет обработчик события, возникающего при изменении свойства <see cref="Value"/>.
        /// </summary>
        public event EventHandler ValueChanged {
            add { this.AddEventHandler(ValueChangedKey, value); }
            remove { this.RemoveEventHandler(ValueChangedKey, value); }
        }

        #endregion

        private void UpdateTextString() {
            // The text already holds real user input that must not be overwritten.
            if(valueChanged) {
                return;
            }

            this.lockChanged = true;
            try {
                if(String.IsNullOrEmpty(this.value)) {
                    // Nothing to mask: an empty value set in code clears the shown text.
                    base.Text = String.Empty;
                }
                else if(HidePasswordLength) {
                    // A fixed ten-star placeholder so the password length cannot be seen.
                    base.Text = FocusWithIn ? String.Empty : PasswordBox.HasValueString;
                }
                else {
                    base.Text = new String('*', this.value.Length);
                }
            }
            finally {
                this.lockChanged = false;
            }
        }

        /// <summary>
        /// Вызывается при возникновении события <see cref="ValueChanged"/>.
        /// </summary>
        /// <param name="e">
        /// Объект <see cref="EventArgs"/>, содержащий данные о событии.
        /// </param>
        private void OnValueChanged(EventArgs e) {
            // Text changes made by UpdateTextString are placeholders, not user input.
            if(this.lockChanged) {
                return;
            }

            this.valueChanged = true;
            this.value = base.Text;

            RaiseEvent(ValueChangedKey, e);
        }
    }
}
