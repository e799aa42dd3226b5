/*
 * Toolbar button that takes its state either from a ButtonItemSource or from an
 * ICommandController. Each setter refuses while the other is present, so only one can be attached
 * at a time. With a source, the Source setter copies the source's properties once and then
 * subscribes to its change events, whose handlers copy single properties again; mouse events are
 * forwarded to the source. With a command, Bind receives a property list and returns a cookie that
 * Unbind needs later. Clicks and matching shortcuts both go through Exec, and most
 * layout-affecting setters ask the host to re-measure.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public sealed class ButtonItem : ToolStripButton, IRenderableItem, IItemSourceConsumer, IToolStripItem
    {
        /// <summary>
        /// Image-only is the starting style: the constructor writes it to base.DisplayStyle, and
        /// the DefaultValue attribute on DisplayStyle matches it.
        /// </summary>
        private const ToolStripItemDisplayStyle DisplayStyleDefault = ToolStripItemDisplayStyle.Image;

        /// <summary>
        /// -1 in desiredWidth means no width cap: GetPreferredSize then leaves the measured width
        /// alone, and IsAutoSize reports true.
        /// </summary>
        private const int DesiredWidthAuto = -1;
        private const int DesiredWidthDefault = -1;

        /// <summary>
        /// Changed only through Source, which also wires or unwires its events; while it is
        /// non-null, Command cannot be set.
        /// </summary>
        private ButtonItemSource source;

        private ICommandController command;
        private IButtonItemRenderer renderer;
        /// <summary>
        /// Whatever Command.Bind returned; it is passed back to Unbind and then cleared.
        /// </summary>
        private object bindCookie;
        private int desiredWidth;

        public ButtonItem() : this(null)
        {
        }

        public ButtonItem(ButtonItemSource source)
        {
            ShortcutKeys = Keys.None;

            base.DisplayStyle = DisplayStyleDefault;
            desiredWidth = DesiredWidthDefault;

            // Source is assigned after the defaults, so a non-null source overwrites them and a
            // null source keeps them.
            Source = source;

            Margin = new Padding(0);
        }

        /// <summary>
        /// Property list handed to Command.Bind; every instance shares this one array.
        /// </summary>
        private static readonly PropertyLink[] Props = new[]
        {
            new PropertyLink("Enabled", "IsReady"),
            new PropertyLink("Image"),
            new PropertyLink("Text"),
            new PropertyLink("ShortcutKeys", "Shortcut")
        };

        public IButtonItemRenderer CustomRenderer
        {
            // A renderer set on this item wins; otherwise the source's CustomRenderer is used, and
            // the result is null when neither exists.
            get
            {
                var v = renderer;

                if (v == null)
                {
                    var s = source;

                    if (s == null)
                    {
                        return null;
                    }

                    v = s.CustomRenderer;
                }

                return v;
            }

            set
            {
                if (Equals(renderer, value))
                {
                    return;
                }

                renderer = value;

                Invalidate();
            }
        }

        [DefaultValue(DesiredWidthDefault)]
        public int DesiredWidth
        {
            get
            {
                return desiredWidth;
            }
            set
            {
                // Values below 10 are ignored, and -1 is among them, so a source reporting -1
                // leaves the current width unchanged.
                if (desiredWidth == value || value < 10)
                {
                    return;
                }

                desiredWidth = value;
                StripHelper.NotifyHostPreferredSizeChanged(this);
            }
        }

        [DefaultValue(DisplayStyleDefault)]
        public override ToolStripItemDisplayStyle DisplayStyle
        {
            get
            {
                return base.DisplayStyle;
            }
            set
            {
                if (base.DisplayStyle != value)
                {
                    base.DisplayStyle = value;
                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(null)]
        public override Image Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                if (Equals(base.Image, value))
                {
                    return;
                }

                base.Image = value;
                StripHelper.NotifyHostPreferredSizeChanged(this);
            }
        }

        [DefaultValue(TextImageRelation.ImageBeforeText)]
        public TextImageRelation TextImageRelation
        {
            get
            {
                return base.TextImageRelation;
            }
            set
            {
                if (base.TextImageRelation != value)
                {
                    base.TextImageRelation = value;
                    StripHelper.NotifyHostPreferredSizeChanged(this);
                }
            }
        }

        [DefaultValue(null)]
        public ICommandController Command
        {
            get
            {
                return command;
            }
            set
            {
                if (command == value)
                {
                    return;
                }

                // While a source is attached, a new command is dropped silently; Source drops a
                // new source in the same way while a command is set.
                if (source != null)
                {
                    return;
                }

                // The old binding is released with its own cookie before the new command is bound,
                // so the item is never bound to two commands at once.
                if (command != null)
                {
                    command.Unbind(this, bindCookie);
                    bindCookie = null;
                }

                command = value;

                if (command != null)
                {
                    bindCookie = command.Bind(this, Props);
                }
            }
        }

        [DefaultValue(null)]
        public object CommandParameter
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public IRenderable Renderable
        {
            get;
            set;
        }

        [DefaultValue(null)]
        public ButtonItemSource Source
        {
            get
            {
                return source;
            }
            set
            {
                if (source == value)
                {
                    return;
                }

                if (command != null)
                {
                    return;
                }

                WireSourceEvents(false);

                source = value;

                WireSourceEvents(true);

                if (source != null)
                {
                    // Copy order matters for the tooltip: ShortcutKeys is set before Text, so the
                    // OnTextChanged raised by the Text assignment builds the tooltip from the new
                    // shortcut.
                    Checked = source.IsChecked;
                    DesiredWidth = source.DesiredWidth;
                    DisplayStyle = source.DisplayStyle;
                    Enabled = source.Enabled;
                    Image = source.Image;
                    ShortcutKeys = source.Shortcut;
                    ShortcutString = source.ShortcutString;
                    SizeStrategy = source.SizeStrategy;
                    Overflow = source.Overflow;
                    Text = source.Text;
                    TextImageRelation = source.TextImageRelation;
                }
            }
        }

        [DefaultValue(Keys.None)]
        public Keys ShortcutKeys
        {
            get;
            set;
        }

        public string ShortcutString
        {
            get;
            set;
        }

        internal bool IsAutoSize
        {
            get
            {
                return desiredWidth == -1;
            }
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            var result = base.GetPreferredSize(constrainingSize);

            var strip = Owner;

            // With image-only style and no image yet, the item is sized as if it held an image of
            // the strip's ImageScalingSize. For example, 16x16 scaling, horizontal padding 4 and
            // margin 0 give width 20.
            if (strip != null && Image == null && DisplayStyle == ToolStripItemDisplayStyle.Image)
            {
                var imageSize = strip.ImageScalingSize;
                result.Width = imageSize.Width + Padding.Horizontal + Margin.Horizontal;
                result.Height = Math.Max(result.Height, imageSize.Height);
            }

            // desiredWidth acts only as a maximum: with desiredWidth 80 a measured 120 becomes 80,
            // while a measured 60 stays 60.
            if (desiredWidth != DesiredWidthAuto && result.Width > desiredWidth)
            {
                result.Width = desiredWidth;
            }

            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // The try makes base.Dispose run even if Unbind or the unwiring throws.
            try
            {
                if (command != null)
                {
                    command.Unbind(this, bindCookie);
                    bindCookie = null;
                }

                WireSourceEvents(false);
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Enter and Leave receive plain EventArgs, so mea can be null when it reaches the
            // source.
            ProcessMouseEvents(MouseEventType.Enter, e as MouseEventArgs);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            ProcessMouseEvents(MouseEventType.Down, e);
        }

        protected override void OnMouseMove(MouseEventArgs mea)
        {
            base.OnMouseMove(mea);

            ProcessMouseEvents(MouseEventType.Move, mea);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            ProcessMouseEvents(MouseEventType.Up, e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            ProcessMouseEvents(MouseEventType.Leave, e as MouseEventArgs);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            StripHelper.NotifyHostPreferredSizeChanged(this);

            // The tooltip is rebuilt only here, on a text change, and only when a shortcut exists;
            // changing ShortcutKeys alone leaves the tooltip as it was.
            if (ShortcutKeys != Keys.None)
            {
                ToolTipText = "{0} ({1})".Fmt(Text, StripHelper.ShortcutToText(ShortcutKeys, ShortcutString));
            }
        }

        protected override void OnClick(EventArgs e)
        {
            // A button on a drop-down closes that drop-down before its action executes.
            if (IsOnDropDown)
            {
                var ts = Parent;

                if (ts != null)
                {
                    ts.Hide();
                }
            }

            // Click subscribers are notified only when Exec returns false: the item is disabled,
            // nothing is attached, or Run returned false.
            if (!Exec())
            {
                base.OnClick(e);
            }
        }

        private void WireSourceEvents(bool wire)
        {
            // Source calls this once for the old value and once for the new one, so either may be
            // null here.
            if (source == null)
            {
                return;
            }

            if (wire)
            {
                source.DesiredWidthChanged += SourceDesiredWidthChanged;
                source.DisplayStyleChanged += SourceDisplayStyleChanged;
                source.EnabledChanged += SourceEnabledChanged;
                source.ImageChanged += SourceImageChanged;
                source.IsCheckedChanged += SourceIsCheckedChanged;
                source.ShortcutChanged += SourceShortcutChanged;
                source.SizeStrategyChanged += SourceSizeStrategyChanged;
                source.OverflowChanged += SourceOverflowChanged;
                source.TextChanged += SourceTextChanged;
                source.TextImageRelationChanged += SourceTextImageRelationChanged;
            }
            else
            {
                source.DesiredWidthChanged -= SourceDesiredWidthChanged;
                source.DisplayStyleChanged -= SourceDisplayStyleChanged;
                source.EnabledChanged -= SourceEnabledChanged;
                source.ImageChanged -= SourceImageChanged;
                source.IsCheckedChanged -= SourceIsCheckedChanged;
                source.ShortcutChanged -= SourceShortcutChanged;
                source.SizeStrategyChanged -= SourceSizeStrategyChanged;
                source.OverflowChanged -= SourceOverflowChanged;
                source.TextChanged -= SourceTextChanged;
                source.TextImageRelationChanged -= SourceTextImageRelationChanged;
            }
        }

        /// <summary>
        /// Runs whichever of command or source is attached and returns its Run result, so callers
        /// can tell whether anything handled the action.
        /// </summary>
        private bool Exec()
        {
            if (!Enabled)
            {
                return false;
            }

            if (command == null)
            {
                if (source == null)
                {
                    return false;
                }

                return source.Run();
            }

            return command.Run(CommandParameter);
        }

        private void ProcessMouseEvents(MouseEventType type, MouseEventArgs mea)
        {
            if (source != null)
            {
                source.ProcessMouseEvents(type, mea);
            }
        }

        /// <summary>
        /// Each handler below copies one property through the normal setter, so the same change
        /// checks and host notifications apply. source is non-null here because the handlers are
        /// removed before source changes.
        /// </summary>
        private void SourceDesiredWidthChanged(object sender, EventArgs e)
        {
            DesiredWidth = source.DesiredWidth;
        }

        private void SourceDisplayStyleChanged(object sender, EventArgs e)
        {
            DisplayStyle = source.DisplayStyle;
        }

        private void SourceEnabledChanged(object sender, EventArgs e)
        {
            Enabled = source.Enabled;
        }

        private void SourceImageChanged(object sender, EventArgs e)
        {
            Image = source.Image;
        }

        private void SourceIsCheckedChanged(object sender, EventArgs e)
        {
            Checked = source.IsChecked;
        }

        private void SourceShortcutChanged(object sender, EventArgs e)
        {
            ShortcutKeys = source.Shortcut;
        }

        private void SourceOverflowChanged(object sender, EventArgs e)
        {
            Overflow = source.Overflow;
        }

        private void SourceTextChanged(object sender, EventArgs e)
        {
            Text = source.Text;
        }

        private void SourceTextImageRelationChanged(object sender, EventArgs e)
        {
            TextImageRelation = source.TextImageRelation;
        }

        private void SourceSizeStrategyChanged(object sender, EventArgs e)
        {
            // SizeStrategy is a plain auto-property with no notification, so layout is requested
            // here explicitly.
            SizeStrategy = source.SizeStrategy;
            StripHelper.HostPerformLayout(this);
        }

        #region IItemSourceConsumer Members

        ItemSource IItemSourceConsumer.Source
        {
            get { return Source; }
        }

        #endregion

        #region IToolStripItem Members

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IToolStripItemHost Host { get; set; }

        [DefaultValue(null)]
        public ToolStripItemSizeStrategy SizeStrategy { get; set; }

        /// <summary>
        /// Returns true only when the item is enabled, a shortcut is set and equals keyData
        /// exactly, and Exec succeeds; otherwise the key is left to other handlers.
        /// </summary>
        bool IToolStripItem.ProcessShortcut(Keys keyData)
        {
            if (Enabled)
            {
                var shortcut = ShortcutKeys;

                if (shortcut != Keys.None && shortcut == keyData)
                {
                    if (Exec())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region IRenderableItem Members

        /// <summary>
        /// Exposes CustomRenderer, so the fallback to the source's renderer applies here too.
        /// </summary>
        IButtonItemRenderer IRenderableItem.Renderer
        {
            get { return CustomRenderer; }
        }

        #endregion
    }
}
