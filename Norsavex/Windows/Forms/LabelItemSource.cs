/*
 * Holds a label's text, can show it with a trailing colon, and offers a change event tied to the
 * text property's key.
 */
using System;

namespace Norsavex.Windows.Forms
{
    public sealed class LabelItemSource : ItemSource
    {
        string text;

        public LabelItemSource(string text)
        {
            this.text = text;
        }

        public bool ShowColon
        {
            get;
            set;
        }

        public event EventHandler TextChanged
        {
            // Handlers are stored under the same key that the Text setter passes on, which links
            // this event to text assignments.
            add => AddHandler(ItemSourcePropertyKeys.Text, value);
            remove => RemoveHandler(ItemSourcePropertyKeys.Text, value);
        }

        public string Text
        {
            get
            {
                // The colon is added only when the text is read, so the stored text never holds
                // it.
                if (!ShowColon)
                    return text;

                return StringExtensions.Fmt("{0}:", this.text);
            }
            set => this.AssignPropertyValue(ref text,
                value,
                Comparand.Compare,
                ItemSourcePropertyKeys.Text);
        }
    }
}
