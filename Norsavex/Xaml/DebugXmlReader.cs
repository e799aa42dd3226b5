/*
 * Wraps another XmlReader and forwards every member to it unchanged, while remembering the
 * qualified name of the last element start tag that Read moved onto. The wrapped reader holds all
 * position and parsing state, and this class adds only ElementName. A caller can read ElementName
 * at any point to learn which element the reader last entered.
 */
using System;
using System.Xml;

namespace Norsavex.Xaml
{
    internal class DebugXmlReader : XmlReader
    {
        /// <summary>
        /// The wrapped reader holds all position and state, and Close closes it too.
        /// </summary>
        private readonly XmlReader reader;

        /// <summary>
        /// Holds the qualified name, with any prefix, as XmlReader.Name gives it for the last
        /// element node. It stays null until the first element is read. End tags, text and
        /// attribute moves leave it unchanged, so after reading &lt;a&gt;&lt;b/&gt;&lt;/a&gt; it
        /// still holds "b" when the reader stands on &lt;/a&gt;.
        /// </summary>
        public string ElementName { get; private set; }

        /// <summary>
        /// A null reader throws ArgumentNullException here, so every forwarding member below can
        /// use the field without a check.
        /// </summary>
        public DebugXmlReader(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            this.reader = reader;
        }

        public override int AttributeCount
        {
            get { return reader.AttributeCount; }
        }

        public override string BaseURI
        {
            get { return reader.BaseURI; }
        }

        public override void Close()
        {
            reader.Close();
        }

        public override int Depth
        {
            get { return reader.Depth; }
        }

        public override bool EOF
        {
            get { return reader.EOF; }
        }

        public override string GetAttribute(int i)
        {
            return reader.GetAttribute(i);
        }

        public override string GetAttribute(string name, string namespaceUri)
        {
            return reader.GetAttribute(name, namespaceUri);
        }

        public override string GetAttribute(string name)
        {
            return reader.GetAttribute(name);
        }

        public override bool HasValue
        {
            get { return reader.HasValue; }
        }

        public override bool IsEmptyElement
        {
            get { return reader.IsEmptyElement; }
        }

        public override string LocalName
        {
            get { return reader.LocalName; }
        }

        public override string LookupNamespace(string prefix)
        {
            return reader.LookupNamespace(prefix);
        }

        public override bool MoveToAttribute(string name, string ns)
        {
            return reader.MoveToAttribute(name, ns);
        }

        public override bool MoveToAttribute(string name)
        {
            return reader.MoveToAttribute(name);
        }

        public override bool MoveToElement()
        {
            return reader.MoveToElement();
        }

        public override bool MoveToFirstAttribute()
        {
            return reader.MoveToFirstAttribute();
        }

        public override bool MoveToNextAttribute()
        {
            return reader.MoveToNextAttribute();
        }

        public override XmlNameTable NameTable
        {
            get { return reader.NameTable; }
        }

        public override string NamespaceURI
        {
            get { return reader.NamespaceURI; }
        }

        public override XmlNodeType NodeType
        {
            get { return reader.NodeType; }
        }

        public override string Prefix
        {
            get { return reader.Prefix; }
        }

        public override bool Read()
        {
            // Only a Read that succeeds and lands on an Element node updates ElementName. A false
            // result at the end of input keeps the last name. Every other member forwards without
            // touching the name.
            var result = reader.Read();
            if (result && reader.NodeType == XmlNodeType.Element)
            {
                ElementName = reader.Name;
            }
            return result;
        }

        public override bool ReadAttributeValue()
        {
            return reader.ReadAttributeValue();
        }

        public override ReadState ReadState
        {
            get { return reader.ReadState; }
        }

        public override void ResolveEntity()
        {
            reader.ResolveEntity();
        }

        public override string Value
        {
            get { return reader.Value; }
        }
    }
}
