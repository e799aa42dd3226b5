/*
 * Base for values that serialize as a single XML piece. The ISerializable methods reject a null
 * reader or writer and then call the protected Read and Write supplied by subclasses. Those
 * methods get and set the value through the accessor instead of holding it.
 */
using System;
using System.Xml;

namespace Norsavex.Xml
{
    public abstract class PrimitiveSerializableProperty<TValue> : ISerializable
    {
        private readonly string name;
        private readonly Accessor<TValue> accessor;

        protected PrimitiveSerializableProperty(string name, Accessor<TValue> accessor)
        {
            this.name = name;
            this.accessor = accessor;
        }

        protected string Name { get { return this.name; } }
        /// <summary>
        /// Every get and set goes through the accessor, so reads always see the owner's current
        /// value.
        /// </summary>
        protected TValue Value { get { return this.accessor.Value; } set { this.accessor.Value = value; } }

        void ISerializable.Read(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            this.Read(reader);
        }

        void ISerializable.Write(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }
            this.Write(writer);
        }

        protected abstract void Read(XmlReader reader);
        protected abstract void Write(XmlWriter writer);
    }
}
