/*
 * Maps an int to an XML attribute named Name, converted with XmlConvert so the text does not
 * depend on culture.
 */
using System.Xml;

namespace Norsavex.Xml
{
    public sealed class IntegerSerializableProperty : PrimitiveSerializableProperty<int>
    {
        public IntegerSerializableProperty(string name, Accessor<int> accessor)
            : base(name, accessor)
        { }

        protected override void Read(XmlReader reader)
        {
            // A missing attribute leaves the current value unchanged. When the attribute exists,
            // the reader is left positioned on it.
            if (reader.MoveToAttribute(Name))
            {
                this.Value = XmlConvert.ToInt32(reader.Value);
            }
        }

        protected override void Write(XmlWriter writer)
        {
            writer.WriteAttributeString(this.Name, XmlConvert.ToString(this.Value));
        }
    }
}
