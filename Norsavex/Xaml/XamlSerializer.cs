/*
 * Public entry points for writing an object graph as XAML-style XML and reading it back. Writing
 * first collects every non-default Mapping in the graph, emits one processing instruction per
 * mapping ahead of the root element, and then writes the root with its namespace declarations.
 * Reading reverses this: it gathers those processing instructions into a MappingCollection, builds
 * a type resolver and a service provider around the caller's services, and runs a
 * XamlDeserializerHelper over the root element between context.Begin and context.End. One reading
 * form creates the root object from the element name, and the other fills an existing target.
 */
namespace Norsavex.Xaml
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using Extensions;

    #endregion

    public static class XamlSerializer
    {
        #region Methods

        #region Serialize

        public static void Serialize(TextWriter writer, object source)
        {
            // Objects whose Mapping equals this default mapping are written without a prefix.
            Serialize(writer, source, new Mapping(typeof(object)));
        }

        public static void Serialize(TextWriter writer, object source, Mapping defaultMapping)
        {
            // Both arguments are required; a null throws ArgumentNullException before any output
            // is written.
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            using (XmlTextWriter xmlWriter = new XmlTextWriter(writer))
            {
                xmlWriter.Formatting = Formatting.Indented;
                Serialize(xmlWriter, source, defaultMapping);
            }
        }

        public static void Serialize(XmlTextWriter writer, object source)
        {
            Serialize(writer, source, new Mapping(typeof(object)));
        }

        public static void Serialize(XmlTextWriter writer, object source, Mapping defaultMapping)
        {
            var helper = new XamlSerializerHelper(source, defaultMapping);
            // Mappings are collected before anything is written, because the processing
            // instructions must precede the root element and element names look up their prefixes
            // in this list.
            List<Mapping> mappings = XamlSerializerHelper.GetTableMapping(helper);

            foreach (Mapping mapping in mappings)
                mapping.WriteProcessingInstruction(writer);

            helper.Serialize(writer, mappings, true);
        }

        #endregion

        #region Deserialize

        public static object Deserialize(string xml, IServiceProvider serviceProvider)
        {
            using (StringReader reader = new StringReader(xml))
                return Deserialize(reader, serviceProvider);
        }

        public static object Deserialize(TextReader reader, IServiceProvider serviceProvider)
        {
            using (XmlTextReader xmlReader = new XmlTextReader(reader))
            {
                // Only significant whitespace is reported, so indentation between elements does
                // not appear as text nodes.
                xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
                // A null XmlResolver stops the reader from resolving external resources such as
                // DTDs.
                xmlReader.XmlResolver = null;
                return Deserialize(xmlReader, serviceProvider);
            }
        }

        public static object Deserialize(XmlTextReader reader, IServiceProvider serviceProvider)
        {
            MappingCollection mappingCollection = CreateMappingCollection(reader);

            // A type resolver already offered by the caller's services is passed on to the new
            // resolver.
            ITypeResolver existingResolver = serviceProvider != null ? ServiceProvider.GetService<ITypeResolver>(serviceProvider) : null;
            ITypeResolver typeResolver = TypeResolver.Create(mappingCollection, reader, existingResolver);
            IInstanceCache cache = InstanceCache.Create();

            // The context's services combine the caller's provider with a descriptor that
            // registers the new resolver under ITypeResolver.
            ServiceProviderImpl contextServices = new ServiceProviderImpl(serviceProvider, new ServiceDescriptor(typeof(ITypeResolver), typeResolver));
            // The root context is created from the root element's prefix and local name; the
            // target overload wraps the given object instead.
            DeserializationContext context = new DeserializationContext(cache, reader.Prefix, reader.LocalName, contextServices);

            // Begin and End bracket the whole read on the shared context and instance cache.
            context.Begin();
            object instance = new XamlDeserializerHelper(reader).Deserialize(context);
            context.End();

            return instance;
        }

        public static void Deserialize(string xml, object target, IServiceProvider serviceProvider)
        {
            using (StringReader reader = new StringReader(xml))
                Deserialize(reader, target, serviceProvider);
        }

        public static void Deserialize(TextReader reader, object target, IServiceProvider serviceProvider)
        {
            using (XmlTextReader xmlReader = new XmlTextReader(reader))
            {
                xmlReader.WhitespaceHandling = WhitespaceHandling.Significant;
                xmlReader.XmlResolver = null;
                Deserialize(xmlReader, target, serviceProvider);
            }
        }

        public static void Deserialize(XmlTextReader reader, object target, IServiceProvider serviceProvider)
        {
            MappingCollection mappingCollection = CreateMappingCollection(reader);

            ITypeResolver existingResolver = serviceProvider != null ? ServiceProvider.GetService<ITypeResolver>(serviceProvider) : null;
            ITypeResolver typeResolver = TypeResolver.Create(mappingCollection, reader, existingResolver);
            IInstanceCache cache = InstanceCache.Create();

            ServiceProviderImpl contextServices = new ServiceProviderImpl(serviceProvider, new ServiceDescriptor(typeof(ITypeResolver), typeResolver));
            DeserializationContext context = new DeserializationContext(cache, target, contextServices);

            context.Begin();
            new XamlDeserializerHelper(reader).Deserialize(context);
            context.End();
        }

        /// <summary>
        /// Reads forward to the first element and turns each processing instruction met on the way
        /// into a Mapping, then takes the default xmlns value, which is empty when absent.
        /// MoveToElement moves the reader back from that attribute to the element, so the helper
        /// captures the element's depth and reads its attributes from the first one.
        /// </summary>
        private static MappingCollection CreateMappingCollection(XmlTextReader reader)
        {
            List<Mapping> mappings = new List<Mapping>();
            do
            {
                reader.Read();
                if (reader.NodeType == XmlNodeType.ProcessingInstruction)
                    mappings.Add(Mapping.ReadXml(reader));
            }
            while (reader.NodeType != XmlNodeType.Element);

            string defaultNamespace = string.Empty;
            if (reader.MoveToAttribute("xmlns"))
                defaultNamespace = reader.Value;

            reader.MoveToElement();
            return new MappingCollection(mappings, defaultNamespace);
        }

        #endregion

        #endregion
    }
}
