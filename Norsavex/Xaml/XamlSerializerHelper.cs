/*
 * Builds a tree that describes how an object is written as XML, then writes it. Each node holds
 * either a whole object, with no descriptor, or one property of its parent, with a descriptor. The
 * constructor reads the value, and Initialize adds child nodes for the properties worth writing
 * and for the items of IAddChild collections. Serialize writes a property as an attribute when its
 * converter converts both to and from string; otherwise it writes an "Owner.Prop" element that
 * wraps the value's own element. GetTableMapping walks the same tree to list the namespaces that
 * need prefixes.
 */
namespace Norsavex.Xaml
{
    #region Using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Xml;

    #endregion

    internal sealed class XamlSerializerHelper
    {
        #region Constants

        private const string ElementName = "{0}:{1}";
        private const string PropertyElementName = "{0}.{1}";
        private const string Xmlns = "xmlns:{0}";
        private const string XmlnsDefault = "xmlns";

        #endregion

        #region Fields

        private readonly TypeConverter converter;
        private readonly PropertyDescriptor descriptor;
        /// <summary>
        /// For a property node this holds the property's value, not the owning object.
        /// </summary>
        private readonly object source;

        #endregion

        #region Constructors

        public XamlSerializerHelper(object source, Mapping defaultMapping) : this(null, source, defaultMapping)
        {
        }

        public XamlSerializerHelper(PropertyDescriptor descriptor, object source, Mapping defaultMapping)
        {
            this.descriptor = descriptor;
            this.DefaultMapping = defaultMapping;

            if (this.descriptor == null)
            {
                this.source = source;
            }
            else
            {
                this.converter = this.descriptor.Converter;
                this.source = this.descriptor.GetValue(source);
            }

            if (this.source != null)
                this.Mapping = new Mapping(this.source.GetType());

            // Initialize runs for every node, so the whole graph is expanded when the root is
            // constructed.
            this.Initialize();
        }

        #endregion

        #region Properties

        public Mapping Mapping { get; private set; }

        public Mapping DefaultMapping { get; private set; }

        private List<XamlSerializerHelper> Properties => this.properties ?? (this.properties = new List<XamlSerializerHelper>());

        public bool HasDescriptor => this.descriptor != null;

        /// <summary>
        /// A property that cannot be written as an attribute becomes a property element; nodes
        /// without a descriptor are neither.
        /// </summary>
        public bool CanSerializeToElement => this.HasDescriptor && !this.CanSerializeToAttribute;

        public bool CanSerializeToAttribute
        {
            get
            {
                if (!this.HasDescriptor)
                    return false;

                if (this.converter == null)
                    return false;

                var sourceType = this.source.GetType();
                if (sourceType.IsByRef)
                    return false;

                // Both directions are required so the written string can be read back through the
                // same converter.
                if (this.converter.CanConvertTo(typeof(string)) && this.converter.CanConvertFrom(typeof(string)))
                    return true;

                return false;
            }
        }

        #endregion

        #region Fields

        private List<XamlSerializerHelper> properties;

        #endregion

        #region Methods

        public void Serialize(XmlTextWriter writer, List<Mapping> mappings, bool writeNamespaces = false)
        {
            // Example: a Text property holding "OK" becomes Text="OK" on the parent element, and
            // this must run while the parent's start tag is still open.
            if (this.CanSerializeToAttribute)
            {
                writer.WriteAttributeString(this.descriptor.Name, this.ConvertToString());
                return;
            }

            bool canSerializeToElement = this.CanSerializeToElement;
            if (canSerializeToElement)
            {
                // For a property Text whose ComponentType is Button, this yields "Button.Text".
                string name = string.Format(CultureInfo.InvariantCulture, PropertyElementName, this.descriptor.ComponentType.Name, this.descriptor.Name);
                writer.WriteStartElement(name);
            }

            writer.WriteStartElement(this.GetElementName(mappings));
            if (writeNamespaces)
                WriteNamespaces(writer, mappings, this.DefaultMapping);

            this.WriteProperties(writer, mappings);
            writer.WriteEndElement();

            if (canSerializeToElement)
                writer.WriteEndElement();
        }

        private string GetElementName(IList<Mapping> mapping)
        {
            // Objects in the default mapping get a bare type name such as "Button", and others get
            // "prefix:Button" from the matching entry's XmlNamespace. GetTableMapping must have
            // collected that entry; otherwise IndexOf returns -1 and the indexer throws.
            if (this.DefaultMapping.Equals(this.Mapping))
                return this.source.GetType().Name;

            return string.Format(
                CultureInfo.InvariantCulture,
                ElementName,
                mapping[mapping.IndexOf(this.Mapping)].XmlNamespace,
                this.source.GetType().Name);
        }

        private string ConvertToString()
        {
            // Uses the ConvertTo overload without a culture argument, and the as-cast gives null
            // if the converter returns a non-string.
            return this.converter.ConvertTo(this.source, typeof(string)) as string;
        }

        private void WriteProperties(XmlTextWriter writer, List<Mapping> mappings)
        {
            // Three passes keep a fixed order: attributes first, because XmlWriter rejects
            // attributes after child content, then property elements, then child objects.
            foreach (XamlSerializerHelper p in this.Properties)
            {
                if (p.CanSerializeToAttribute)
                    p.Serialize(writer, mappings, false);
            }
            foreach (XamlSerializerHelper p in this.Properties)
            {
                if (p.CanSerializeToElement)
                    p.Serialize(writer, mappings, false);
            }
            foreach (XamlSerializerHelper p in this.Properties)
            {
                if (!p.HasDescriptor)
                    p.Serialize(writer, mappings, false);
            }
        }

        private void Initialize()
        {
            // Only visible, non-null properties whose value differs from the default are written, so
            // unchanged values are left out of the output.
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(this.source))
            {
                if (descriptor.SerializationVisibility != DesignerSerializationVisibility.Visible)
                    continue;
                if (!descriptor.ShouldSerializeValue(this.source))
                    continue;
                if (descriptor.GetValue(this.source) == null)
                    continue;

                this.Properties.Add(new XamlSerializerHelper(descriptor, this.source, this.DefaultMapping));
            }

            // Only objects that are both IAddChild and IEnumerable have their items written, each
            // as a child object node without a descriptor.
            IAddChild addChild = this.source as IAddChild;
            if (addChild == null)
                return;

            if (!(addChild is IEnumerable))
                return;

            foreach (object value in addChild as IEnumerable)
                this.Properties.Add(new XamlSerializerHelper(null, value, this.DefaultMapping));
        }

        public static List<Mapping> GetTableMapping(XamlSerializerHelper serializer)
        {
            List<Mapping> mappings = new List<Mapping>();
            LoadXamlMapping(mappings, serializer);
            return mappings;
        }

        private static void LoadXamlMapping(ICollection<Mapping> mappings, XamlSerializerHelper serializer)
        {
            // Walks the tree depth-first and adds each non-default mapping once, in the order it
            // is first met.
            if (!Equals(serializer.DefaultMapping, serializer.Mapping) && !mappings.Contains(serializer.Mapping))
                mappings.Add(serializer.Mapping);

            foreach (XamlSerializerHelper helper in serializer.Properties)
                LoadXamlMapping(mappings, helper);
        }

        private static void WriteNamespaces(XmlWriter writer, IEnumerable<Mapping> mappings, Mapping defaultMapping)
        {
            // The default xmlns gets the default mapping's ClrNamespace, and each collected
            // mapping adds an xmlns:prefix attribute whose value is its XmlNamespace.
            writer.WriteAttributeString(XmlnsDefault, defaultMapping.ClrNamespace);
            foreach (Mapping mapping in mappings)
            {
                string name = string.Format(CultureInfo.InvariantCulture, Xmlns, mapping.XmlNamespace);
                writer.WriteAttributeString(name, mapping.XmlNamespace);
            }
        }

        #endregion
    }
}
