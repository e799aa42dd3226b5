using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Push button. A bound <see cref="Command"/> gives it its enabled state (IsReady), text and
    /// image, and is run on click.
    /// </summary>
    [DefaultEvent("Click")]
    [DefaultProperty("Text")]
    [ToolboxItem(true)]
    public class Button : ButtonBase, IButton, IButtonControl
    {
        private static readonly PropertyLink[] Props = new[]
        {
            new PropertyLink("Enabled", "IsReady"),
            new PropertyLink("Image"),
            new PropertyLink("Text")
        };

        private ICommandController command;
        private object bindCookie;
        private Image image;

        [DefaultValue(null)]
        public ICommandController Command
        {
            get { return command; }
            set
            {
                if (command == value)
                    return;
                if (command != null)
                {
                    command.Unbind(this, bindCookie);
                    bindCookie = null;
                }
                command = value;
                if (command != null)
                    bindCookie = command.Bind(this, Props);
            }
        }

        [DefaultValue(null)]
        public object CommandParameter { get; set; }

        [DefaultValue(DialogResult.None)]
        public DialogResult DialogResult { get; set; }

        [DefaultValue(null)]
        public Image Image
        {
            get { return image; }
            set
            {
                if (image == value)
                    return;
                image = value;
                UpdateLayoutSize();
                Invalidate();
            }
        }

        private IButtonRenderer CurrentRenderer
        {
            get { return WindowsButtonRenderer.Current; }
        }

        public void NotifyDefault(bool value)
        {
            ChangeState(ButtonState.Default, value);
        }

        public void PerformClick()
        {
            if (CanSelect)
                OnClick(EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!Enabled)
                return;
            Form form = FindForm();
            if (form != null && DialogResult != DialogResult.None)
                form.DialogResult = DialogResult;
            command?.Run(CommandParameter);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.None)
            {
                OnClick(EventArgs.Empty);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void StateChanged(ButtonState old, ButtonState @new)
        {
            if (CurrentRenderer.ShouldInvalidate(old ^ @new))
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CurrentRenderer.Render(new DrawingContext(e.Graphics, ClientRectangle, e.ClipRectangle), this);
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            UpdateLayoutSize();
        }

        /// <summary>
        /// Text (and image) plus padding, at least the minimum button size of the font.
        /// </summary>
        protected override Size CalculateLayoutSize()
        {
            Size text = TextSize;
            Padding padding = ((IButton)this).Padding;
            int width = text.Width + padding.Horizontal + (image == null ? 0 : image.Width);
            int height = Math.Max(text.Height, image == null ? 0 : image.Height) + padding.Vertical;
            Size minimum = Tools.CalculateButtonMinimumSize(Font);
            return new Size(Math.Max(width, minimum.Width), Math.Max(height, minimum.Height));
        }

        Padding IButton.Padding
        {
            get { return Padding == Padding.Empty ? Tools.CalculateButtonPadding(Font) : Padding; }
        }

        Image IButton.Image
        {
            get { return image; }
        }
    }
}
