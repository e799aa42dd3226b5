/*
 * Base for objects that serialize as a list of attribute parts followed by a list of child element
 * parts, both registered by subclasses. Read and Write pass the same reader or writer to each part
 * in registration order.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Norsavex.Xml
{
    public abstract class Serializable : ISerializable
    {
        private readonly IList<ISerializable> attributes;
        private readonly IList<ISerializable> elements;

        protected Serializable()
        {
            this.attributes = new List<ISerializable>();
            this.elements = new List<ISerializable>();
        }
        
        protected void AddAttribute(ISerializable serializable)
        {
            this.attributes.Add(serializable);
        }

        protected void AddElement(ISerializable serializable)
        {
            this.elements.Add(serializable);
        }

        public void Read(XmlReader reader)
        {
            // read attributes
            this.attributes.ForEach(s => s.Read(reader));

            // read elements
            reader.MoveToElement();
            // The depth recorded on the element lets the check below tell whether
            // MoveToNextElement moved into a child. If it did not, the child parts are not read.
            var depth = reader.Depth;
            reader.MoveToNextElement();
            if (depth < reader.Depth)
            {
                this.elements.ForEach(s => s.Read(reader));
            }
        }

        public void Write(XmlWriter writer)
        {
            // write attributes
            this.attributes.ForEach(s => s.Write(writer));
            // write elements
            this.elements.ForEach(s => s.Write(writer));
        }

        protected static TInstance Deserialize<TInstance>(XmlReader reader)
            where TInstance : ISerializable, new()
        {
            var instance = new TInstance();
            reader.MoveToRootElement();
            instance.Read(reader);
            return instance;
        }
    }
}
