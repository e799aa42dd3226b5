/*
 * Describes a text box item with observable Text and Enabled properties and their change events,
 * plain TextAlign and DesiredWidth properties, and key handling that defers to an optional
 * delegate. ProcessKeyDown and ProcessKeyUp call that delegate with true or false for the key
 * direction. When no delegate was given, they fall back to a method that returns false.
 */
namespace Norsavex.Windows.Forms {
    using ComponentModel;
    using System;
    using System.ComponentModel;

    public sealed class TextBoxItemSource : ItemSource {
        /// <summary>
        /// This matches the DefaultValue attribute on DesiredWidth, and the constructor assigns it.
        /// </summary>
        private const int DesiredWidthDefault = 100;
        private const bool EnabledDefault = true;
        private string text;
        private bool enabled;
        /// <summary>
        /// Optional; when it is null, both key methods return false.
        /// </summary>
        private readonly Func<bool, System.Windows.Forms.KeyEventArgs, bool> keyProcess;

        public TextBoxItemSource(Func<bool, System.Windows.Forms.KeyEventArgs, bool> keyProcess = null) {
            DesiredWidth = DesiredWidthDefault;
            this.keyProcess = keyProcess;
            enabled = EnabledDefault;
        }

        /// <summary>
        /// This and DesiredWidth are auto-properties with no property key, so unlike Text and
        /// Enabled, no change event is tied to them.
        /// </summary>
        public System.Windows.Forms.HorizontalAlignment TextAlign { get; set; }

        [BindingMode (ComponentModel.BindingMode.TwoWay)]
        [UpdateMode (ComponentModel.UpdateMode.Auto)]
        public string Text {
            get { return text; }

            set { AssignPropertyValue (ref text, value, Comparand.Compare, ItemSourcePropertyKeys.Text); }
        }

        [DefaultValue (true)]
        [BindingMode (ComponentModel.BindingMode.TwoWay)]
        [UpdateMode (ComponentModel.UpdateMode.Auto)]
        public bool Enabled {
            get { return enabled; }

            set { AssignPropertyValue (ref enabled, value, Comparand.Compare, ItemSourcePropertyKeys.Enabled); }
        }

        [DefaultValue (DesiredWidthDefault)]
        public int DesiredWidth { get; set; }

        public event EventHandler TextChanged {
            add { AddHandler (ItemSourcePropertyKeys.Text, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Text, value); }
        }

        public event EventHandler EnabledChanged {
            add { AddHandler (ItemSourcePropertyKeys.Enabled, value); }
            remove { RemoveHandler (ItemSourcePropertyKeys.Enabled, value); }
        }

        public bool ProcessKeyDown(System.Windows.Forms.KeyEventArgs e) { return (keyProcess ?? ProcessKey) (true, e); }

        public bool ProcessKeyUp(System.Windows.Forms.KeyEventArgs e) { return (keyProcess ?? ProcessKey) (false, e); }

        private static bool ProcessKey(bool down, System.Windows.Forms.KeyEventArgs e) { return false; }
    }
}
