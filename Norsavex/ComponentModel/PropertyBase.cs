using System;
using System.Collections.Generic;
using System.Xml;

namespace Norsavex.ComponentModel {
    /// <summary>
    /// A single value written as &lt;ElementName Id="..." Value="..."/&gt;. Without a handler it is
    /// written only when it differs from its default value.
    /// </summary>
    public abstract class PropertyBase<T> : IProperty {
        private readonly ShouldSerializePropertyHandler shouldSerialize;
        private readonly T defaultValue;

        protected PropertyBase(Guid id, ShouldSerializePropertyHandler shouldSerialize) {
            this.Id = id;
            this.shouldSerialize = shouldSerialize;
        }

        protected PropertyBase(Guid id, T defaultValue) {
            this.Id = id;
            this.defaultValue = defaultValue;
            this.Value = defaultValue;
        }

        public Guid Id { get; private set; }

        public T Value { get; set; }

        protected abstract string ElementName { get; }

        /// <summary>
        /// The value as the text of the Value attribute.
        /// </summary>
        protected abstract string ValueInternal { get; set; }

        public bool ShouldSerialize {
            get {
                return this.shouldSerialize != null
                    ? this.shouldSerialize(this)
                    : !EqualityComparer<T>.Default.Equals(this.Value, this.defaultValue);
            }
        }

        public void Reset() {
            this.Value = this.defaultValue;
        }

        public void Write(XmlWriter writer) {
            writer.WriteStartElement(this.ElementName);
            writer.WriteAttributeString(Names.Attribute.Id, XmlConvert.ToString(this.Id));
            var text = this.ValueInternal;
            if (text != null) {
                writer.WriteAttributeString(Names.Attribute.Value, text);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Starts on this property's element and ends on the next element after it.
        /// </summary>
        public void Read(XmlReader reader) {
            var text = reader.GetAttribute(Names.Attribute.Value);
            if (text != null) {
                this.ValueInternal = text;
            }
            reader.MoveToNextElement();
        }
    }
}
