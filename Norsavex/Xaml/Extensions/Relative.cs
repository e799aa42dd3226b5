/*
 * Markup extension "{Relative ...}" that refers either to another object by name or, with Self, to
 * an enclosing object. Parse reads the Name key, or the parser's default value, from key-value
 * text, and the value "Self" in any letter case selects the enclosing-object form. The object that
 * is found is cached in the value field and returned by ProvideValueCore, so CanProvideValue must
 * succeed first.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System;
    using System.ComponentModel;

    #endregion

    public sealed class Relative : MarkupExtension
    {
        #region Constants

        private const string KeyWord = "Relative";
        private const string NameProp = "Name";
        private const string SelfName = "Self";

        #endregion

        #region Properties

        public string Name { get; set; }

        public bool IsSelf { get; set; }

        #endregion

        #region Methods

        public Relative()
        {
        }

        private Relative(string value) : base(value)
        {
        }

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text)
        {
            KeyValueParser parser = new KeyValueParser();
            parser.Parse(text);

            string value = parser.GetString(NameProp, parser.Default);
            this.IsSelf = string.Equals(SelfName, value, StringComparison.InvariantCultureIgnoreCase);
            this.Name = this.IsSelf ? null : value;
        }

        protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context)
        {
            // A named reference delays while the context does not know the name yet, and a
            // successful lookup here also fills the cache. Self and empty names never delay.
            return !(this.IsSelf || string.IsNullOrEmpty(this.Name)) && (context.TryGetObject(this.Name, out this.value) == false);
        }

        protected override bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context)
        {
            if (this.IsSelf)
            {
                // The predicate rejects objects that are themselves markup extensions.
                this.value = context.FindAncestor(NotMarkupExtension);
                return this.value != null;
            }

            // With no name and no Self, for example "{Relative}" with empty text, no value can be
            // provided.
            if (string.IsNullOrEmpty(this.Name))
                return false;

            return this.value != null || context.TryGetObject(this.Name, out this.value);
        }

        protected override bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object obj)
        {
            obj = this.value;
            return true;
        }

        public static void Register() => Register(KeyWord, s => new Relative(s));

        #endregion

        #region Fields

        private object value;

        #endregion

        #region Static members

        private static bool NotMarkupExtension(object obj) => !(obj is MarkupExtension);

        #endregion
    }
}
