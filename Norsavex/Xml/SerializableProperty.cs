/*
 * Serializes a nested ISerializable object as a child element named name, getting and setting that
 * object through an accessor.
 */
using System;
using System.Xml;

namespace Norsavex.Xml
{
    public sealed class SerializableProperty<TValue> : ISerializable
        where TValue : class, ISerializable, new()
    {
        private readonly string name;
        private readonly Accessor<TValue> accessor;

        public SerializableProperty(string name, Accessor<TValue> accessor)
        {
            this.name = name;
            this.accessor = accessor;
        }

        private TValue Value { get { return this.accessor.Value; } set { this.accessor.Value = value; } }

        private bool CheckName(XmlReader reader) { return string.Equals(reader.Name, this.name); }

        void ISerializable.Read(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }

            // Only an element whose name matches exactly, by ordinal comparison, is read;
            // otherwise the current value stays.
            if (this.CheckName(reader))
            {
                // A fresh instance is filled and then assigned, which replaces the previous object
                // instead of updating it.
                var value = new TValue();
                value.Read(reader);
                this.Value = value;
            }
        }

        void ISerializable.Write(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }

            var value = this.Value;
            // A null value writes no element at all.
            if (value != null)
            {
                writer.WriteStartElement(this.name);
                value.Write(writer);
                writer.WriteEndElement();
            }
        }
    }
}
