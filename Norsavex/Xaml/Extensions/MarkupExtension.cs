/*
 * Base for the "{Key text}" expressions allowed in attribute values and property elements. Create
 * strips the braces, splits off the keyword at the first space and calls the factory registered
 * under that keyword; the static constructor registers the seven built-in kinds. An instance
 * parses its text lazily, once, on the first call to ShouldDelay, CanProvideValue or ProvideValue.
 * Callers use those calls in that order: they queue the extension on the context if it must wait,
 * and otherwise set the property when a value can be provided.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using ComponentModel;
    using Windows.Forms;

    #endregion

    public abstract class MarkupExtension
    {
        #region Static Constructors

        /// <summary>
        /// Unlike the action table, this dictionary uses the default comparer, so keywords are
        /// case-sensitive and "{null}" does not match "Null".
        /// </summary>
        private static readonly Dictionary<string, Func<string, MarkupExtension>> Creators = new Dictionary<string, Func<string, MarkupExtension>>();

        static MarkupExtension()
        {
            StaticExtension.Register();
            TypeExtension.Register();
            ResourceExtension.Register();
            NullExtension.Register();
            BindingExtension.Register();
            CommandExtension.Register();
            Relative.Register();
        }

        #endregion

        #region Methods

        protected MarkupExtension()
        {
        }

        /// <summary>
        /// Only this constructor turns parsing on; instances made with the parameterless
        /// constructor keep shouldParse false and never call Parse.
        /// </summary>
        protected MarkupExtension(string value)
        {
            this.value = value;
            this.shouldParse = true;
        }

        #region ShouldDelay

        public bool ShouldDelay(PropertyDescriptor property, DeserializationContext context)
        {
            this.EnsureParsed(property, context);
            return this.ShouldDelayCore(property, context);
        }
        protected abstract void Parse(PropertyDescriptor property, DeserializationContext context, string text);
        protected abstract bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context);

        #endregion

        #region CanProvideValue

        public bool CanProvideValue(PropertyDescriptor property, DeserializationContext context)
        {
            this.EnsureParsed(property, context);
            return this.CanProvideValueCore(property, context);
        }
        protected abstract bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context);

        #endregion

        #region ProvideValue

        public bool ProvideValue(PropertyDescriptor property, DeserializationContext context, out object obj)
        {
            EnsureParsed(property, context);
            return this.ProvideValueCore(property, context, out obj);
        }
        protected abstract bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object obj);

        #endregion

        /// <summary>
        /// Parse receives the property and context of whichever call comes first, and later calls
        /// reuse the parsed state even for another property.
        /// </summary>
        private void EnsureParsed(PropertyDescriptor property, DeserializationContext context)
        {
            if (this.shouldParse)
            {
                this.Parse(property, context, this.value);
                this.shouldParse = false;
            }
        }

        #endregion

        public static MarkupExtension Create(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            int length = value.Length;
            // A value of two characters or fewer, such as "{}", cannot hold a keyword.
            if (length <= 2)
                return null;

            if (value.StartsWith("{") && value.EndsWith("}"))
            {
                value = value.Substring(1, length - 2);

                // Example: "{Static Colors.Red}" becomes "Static Colors.Red", and the space at
                // index 6 gives key "Static" and text "Colors.Red". "{Null}" has no space, so the
                // whole inner text is the key and the text is empty. A leading space gives index
                // 0, which falls to the else branch and keeps the space in the key.
                int index = value.IndexOf(' ');
                string key;

                string extValue = string.Empty;
                if (index > 0)
                {
                    key = value.Substring(0, index);
                    extValue = value.Substring(index + 1);
                }
                else
                {
                    key = value;
                }

                if (Creators.TryGetValue(key, out Func<string, MarkupExtension> creator))
                    return creator(extValue.Trim());
            }

            return null;
        }

        protected static void Register(string keyWord, Func<string, MarkupExtension> creator)
        {
            Creators.Add(keyWord, creator);
        }

        /// <summary>
        /// Returns true only when the extension was queued on the context. It returns false both
        /// when the value was applied at once and when no value could be provided.
        /// </summary>
        protected static bool ShouldDelay(MarkupExtension ext, PropertyDescriptor property, DeserializationContext context)
        {
            if (ext != null)
            {
                if (ext.ShouldDelay(property, context))
                {
                    context.AddDelayedMarkup(property, ext);
                    return true;
                }

                if (ext.CanProvideValue(property, context))
                {
                    object value;
                    if (ext.ProvideValue(property, context, out value))
                    {
                        property.SetValue(context.Instance, value);
                    }
                    return false;
                }
            }
            return false;
        }

        #region Fields

        private readonly string value;
        private bool shouldParse;

        #endregion
    }
}
