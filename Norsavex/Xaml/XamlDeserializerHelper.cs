/*
 * Reads one XML element into the context's instance, attributes first and then child nodes. Each
 * attribute is a namespace declaration, which is skipped, an action in the extensions namespace, a
 * property set from a string or a markup extension, or an event bound through an event-binding
 * service. Child elements are property elements such as "Type.Prop", attached properties, or
 * children added through IAddChild. Each nested element is read by a new helper that recurses into
 * Deserialize, and markup extensions that cannot resolve yet are queued on the context instead of
 * being set.
 */
namespace Norsavex.Xaml
{
    #region Using directives

    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Xml;

    using Extensions;
    using ComponentModel;
    using Windows.Forms;

    #endregion

    internal sealed class XamlDeserializerHelper
    {
        #region Constants

        private const string XmlnsDefault = "xmlns";
        /// <summary>
        /// Attributes whose namespace URI equals this string are treated as actions rather than
        /// properties.
        /// </summary>
        private const string ExtensionsUri = "norsavex-xaml-extensions";

        #endregion

        #region Static

        public static CultureInfo Culture => CultureInfo.InvariantCulture;

        #endregion

        /// <summary>
        /// Depth of the element this helper was created on; reading of children stops once the
        /// reader is no deeper than this.
        /// </summary>
        private readonly int depth;
        private readonly XmlTextReader reader;

        #region Methods

        public XamlDeserializerHelper(XmlTextReader reader)
        {
            this.depth = reader.Depth;
            this.reader = reader;
        }

        /// <summary>
        ///     Deserializes the reader into an object.
        /// </summary>
        /// <param name="context">The <see cref="DeserializationContext"/>.</param>
        /// <returns>An object.</returns>
        public object Deserialize(DeserializationContext context)
        {
            object instance = context.Instance;

            // BeginInit and EndInit bracket all assignments, and EndInit sits in finally so it
            // runs even when reading throws.
            ISupportInitialize supportInitialize = instance as ISupportInitialize;
            if (supportInitialize != null)
                supportInitialize.BeginInit();

            try
            {
                if (this.reader.MoveToFirstAttribute())
                {
                    // Events are looked up lazily, only when an attribute is neither an action nor
                    // a property, and are then reused for the remaining attributes.
                    EventDescriptorCollection events = null;

                    do
                    {
                        // Both "xmlns" and "xmlns:x" declarations are skipped. In a do-while,
                        // continue jumps to the MoveToNextAttribute condition, so the reader still
                        // advances.
                        if (this.reader.Prefix == XmlnsDefault || this.reader.Name == XmlnsDefault)
                            continue;

                        PropertyDescriptor property;
                        if (string.Equals(reader.NamespaceURI, ExtensionsUri))
                        {
                            ActionExtension action;
                            // Unknown action names are ignored: TryCreate returns false and
                            // nothing runs.
                            if (ActionExtension.TryCreate(this.reader.LocalName, this.reader.Value, out action))
                                action.Run(context);
                        }
                        else if (TryGetPropertyDescriptor(this.reader, context, out property))
                        {
                            string value = this.reader.Value;
                            MarkupExtension ext = MarkupExtension.Create(value);
                            // A plain string is converted through the property's converter, while
                            // a markup value such as "{Static A.B}" is either queued for later or
                            // set at once.
                            if (ext == null)
                            {
                                SetStringProperty(context, property, instance, value);
                            }
                            else if (ext.ShouldDelay(property, context))
                            {
                                context.AddDelayedMarkup(property, ext);
                            }
                            else
                            {
                                object obj;
                                if (ext.CanProvideValue(property, context) && ext.ProvideValue(property, context, out obj) && property != null)
                                    property.SetValue(instance, obj);
                            }
                        }
                        else
                        {
                            if (events == null)
                                events = TypeDescriptor.GetEvents(instance);

                            EventDescriptor evt = events.Find(this.reader.Name, true);
                            if (evt != null)
                            {
                                // Binding needs an IEventBindingContextProvider among the
                                // services, and the attribute value is passed to it as given.
                                // Without that service the event is only traced.
                                IEventBindingContextProvider service = ServiceProvider.GetService<IEventBindingContextProvider>(context);
                                if (service != null)
                                    service.EventBindingContext.Bind(instance, evt, this.reader.Value);
                                else
                                    Trace.WriteLine("EventBindingContextProvider not found.");
                            }
                            else
                            {
                                Trace.WriteLine($@"Property or event ""{this.reader.Name}"" was not found, type ""{context.InstanceType}""");
                            }
                        }
                    }
                    while (this.reader.MoveToNextAttribute());
                }

                // Child nodes are read after all attributes, so attribute values are already on
                // the instance when child elements are processed.
                this.DeserializeProperties(context);
            }
            finally
            {
                if (supportInitialize != null)
                    supportInitialize.EndInit();
            }

            return instance;
        }

        private void DeserializeProperties(DeserializationContext context)
        {
            object instance = context.Instance;

            if (!this.reader.MoveToNextNodeByType(IsElementOrText))
                return;

            // Text content, as in <Item>Hello</Item>, is passed whole to AddChild when the
            // instance supports it and is ignored otherwise; the element then ends.
            if (this.reader.NodeType != XmlNodeType.Element)
            {
                IAddChild hasChildrenA = instance as IAddChild;
                if (hasChildrenA != null)
                    hasChildrenA.AddChild(reader.ReadContentAsString());

                this.reader.MoveToNextElement();
                return;
            }

            // The loop runs while the reader is inside this helper's element, that is, deeper than
            // the depth captured at construction.
            while (this.depth < this.reader.Depth)
            {
                PropertyDescriptor descriptor;
                if (TryGetPropertyDescriptor(this.reader, context, out descriptor))
                {
                    // The helper is created while the reader is on the property element, so its
                    // depth bound is that element's depth and nested reading stops when the
                    // property element ends.
                    XamlDeserializerHelper helper = new XamlDeserializerHelper(this.reader);

                    // A read-only property, such as a collection, is not replaced; the property
                    // element's attributes and children are read into the existing value instead.
                    // A null value leaves nothing to fill, so the element is skipped.
                    if (descriptor.IsReadOnly)
                    {
                        object obj = descriptor.GetValue(instance);
                        if (obj == null)
                        {
                            this.reader.MoveToNextElement();
                            continue;
                        }

                        helper.Deserialize(new DeserializationContext(obj, context));
                        continue;
                    }

                    int depth = this.reader.Depth;
                    // An empty property element, with no content deeper than itself, sets nothing,
                    // and the loop re-checks the depth from wherever the reader now stands.
                    if (!this.reader.MoveToNextNodeByType(IsElementOrText) || depth >= this.reader.Depth)
                        continue;

                    if (this.reader.NodeType == XmlNodeType.Text)
                    {
                        // Text inside a property element, as in <Button.Text>OK</Button.Text>, is
                        // converted the same way as an attribute value.
                        SetStringProperty(context, descriptor, instance, this.reader.ReadContentAsString());
                        this.reader.MoveToNextElement();
                        continue;
                    }

                    // A new context is built from the nested element's prefix and local name, and
                    // its instance becomes the property value unless it is a markup extension that
                    // is delayed or provides nothing.
                    object value = helper.Deserialize(new DeserializationContext(this.reader.Prefix, this.reader.LocalName, context));
                    if (CheckMarkup(value, descriptor, context, out value))
                        descriptor.SetValue(instance, value);
                    continue;
                }

                // Elements that are not properties are treated as children; if the instance lacks
                // IAddChild they are traced and skipped.
                IAddChild hasChildrenB = instance as IAddChild;
                if (hasChildrenB == null)
                {
                    Trace.WriteLine($@"Property or event ""{this.reader.Name}"" was not found, type ""{context.InstanceType}""");
                    this.reader.MoveToNextElement();
                    continue;
                }

                XamlDeserializerHelper xamlHelper = new XamlDeserializerHelper(this.reader);
                object result = xamlHelper.Deserialize(new DeserializationContext(this.reader.Prefix, this.reader.LocalName, context));
                // Child markup is checked against an AddChildPropertyDescriptor, which becomes the
                // target when the child is queued for later.
                if (CheckMarkup(result, new AddChildPropertyDescriptor(), context, out result))
                    hasChildrenB.AddChild(result);
            }
        }

        /// <summary>
        /// Resolves a node name to a property of the current instance. For elements,
        /// &lt;Button.Text&gt; on a Button gives Button's Text property, while &lt;Grid.Row&gt; on
        /// a Button resolves Grid, reads its static Row property and wraps the AttachedProperty it
        /// holds. For attributes, Text="OK" is a plain property and Grid.Row="1" is attached.
        /// Element names without a dot, and any name with more than one dot, yield false.
        /// </summary>
        private static bool TryGetPropertyDescriptor(XmlReader xmlReader, DeserializationContext context, out PropertyDescriptor property)
        {
            string name = xmlReader.LocalName;
            string[] parts = name.Split('.');

            property = null;

            switch (xmlReader.NodeType)
            {
                case XmlNodeType.Element:
                    if (parts.Length == 2)
                    {
                        Type type = context.ResolveType(xmlReader.Prefix, parts[0]);
                        if (context.InstanceType == type)
                        {
                            property = context.GetProperty(parts[1]);
                        }
                        else
                        {
                            System.Reflection.PropertyInfo info;
                            if (type != null && StaticPropertyDescriptor.TryResolve(context, type, parts[1], out info))
                            {
                                AttachedProperty attachedProperty = info.GetValue(null, null) as AttachedProperty;
                                property = AttachedPropertyDescriptor.FromProperty(attachedProperty, context.InstanceType);
                            }
                        }
                    }
                    break;

                case XmlNodeType.Attribute:
                    switch (parts.Length)
                    {
                        case 1:
                            property = context.GetProperty(name);
                            break;

                        case 2:
                            Type type = context.ResolveType(xmlReader.Prefix, parts[0]);
                            System.Reflection.PropertyInfo info;
                            if (type != null && StaticPropertyDescriptor.TryResolve(context, type, parts[1], out info))
                            {
                                AttachedProperty attachedProperty = info.GetValue(null, null) as AttachedProperty;
                                property = AttachedPropertyDescriptor.FromProperty(attachedProperty, context.InstanceType);
                            }
                            break;
                    }
                    break;
            }
            return property != null;
        }

        private static bool IsElementOrText(XmlNodeType type)
        {
            return type == XmlNodeType.Element || type == XmlNodeType.Text;
        }

        /// <summary>
        /// Returns true together with the value to assign. A non-markup value passes through
        /// unchanged. A markup extension is either queued on the context, giving false, or replaced
        /// by its provided value, giving false when it cannot provide one.
        /// </summary>
        private static bool CheckMarkup(object value, PropertyDescriptor descriptor, DeserializationContext context, out object outValue)
        {
            outValue = value;
            MarkupExtension markup = value as MarkupExtension;
            if (markup == null)
                return true;

            if (markup.ShouldDelay(descriptor, context))
            {
                context.AddDelayedMarkup(descriptor, markup);
                return false;
            }

            return markup.CanProvideValue(descriptor, context) && markup.ProvideValue(descriptor, context, out outValue);
        }

        /// <summary>
        /// Converts with the invariant culture, so "1.5" reads the same on every machine. Without a
        /// string converter, the text is assigned only to properties whose type accepts a string;
        /// otherwise nothing is set.
        /// </summary>
        private static void SetStringProperty(ITypeDescriptorContext context, PropertyDescriptor property, object obj, string value)
        {
            TypeConverter converter = property.Converter;
            if (converter != null && converter.CanConvertFrom(typeof(string)))
            {
                property.SetValue(obj, converter.ConvertFrom(context, Culture, value));
                return;
            }

            if (property.PropertyType.IsAssignableFrom(typeof(string)))
            {
                property.SetValue(obj, value);
            }
        }

        #endregion
    }
}
