using System;
using System.Linq;
using System.Xml;

namespace Norsavex.ComponentModel {
    /// <summary>
    /// A group of properties stored under a fixed Guid, written as
    /// &lt;Object Id="..."&gt; with one child element per property that should be serialized.
    /// Children are matched back by their Id when read, so their order may change.
    /// </summary>
    public class StableObject : IProperty {
        private readonly PropertyCollection properties = new PropertyCollection();

        public StableObject() : this(Guid.Empty) {
        }

        public StableObject(Guid id) {
            this.Id = id;
        }

        public Guid Id { get; protected set; }

        public PropertyCollection Properties {
            get { return this.properties; }
        }

        public virtual bool ShouldSerialize {
            get { return this.properties.Any(p => p.ShouldSerialize); }
        }

        public virtual void Reset() {
            foreach (var property in this.properties) {
                property.Reset();
            }
        }

        public void Write(XmlWriter writer) {
            writer.WriteStartElement(Names.Element.Object);
            writer.WriteAttributeString(Names.Attribute.Id, XmlConvert.ToString(this.Id));
            foreach (var property in this.properties) {
                if (property.ShouldSerialize) {
                    property.Write(writer);
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Starts on this object's element and ends on the next element after it (or at the end).
        /// Unknown children are skipped.
        /// </summary>
        public void Read(XmlReader reader) {
            var depth = reader.Depth;
            if (!reader.MoveToNextElement()) {
                return;
            }

            while (reader.NodeType == XmlNodeType.Element && reader.Depth > depth) {
                var property = this.Find(reader.GetAttribute(Names.Attribute.Id));
                if (property != null) {
                    property.Read(reader);
                    continue;
                }

                reader.Skip();
                if (reader.NodeType != XmlNodeType.Element && !reader.MoveToNextElement()) {
                    return;
                }
            }
        }

        private IProperty Find(string id) {
            Guid guid;
            if (!Guid.TryParse(id, out guid)) {
                return null;
            }
            return this.properties.FirstOrDefault(p => p.Id == guid);
        }
    }
}
