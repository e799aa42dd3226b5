namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System.ComponentModel;

    using ComponentModel;

    #endregion

    /// <summary>
    /// Provides the value of a resource declared earlier in the layout, written as
    /// "{Resource key}" or "{Resource Key=key}". An unknown key leaves the property unchanged.
    /// </summary>
    public sealed class ResourceExtension : MarkupExtension
    {
        #region Constants

        private const string KeyWord = "Resource";
        private const string KeyProp = "Key";

        #endregion

        #region Properties

        public string Key { get; set; }

        #endregion

        #region Methods

        private ResourceExtension(string value) : base(value)
        {
        }

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text)
        {
            KeyValueParser parser = new KeyValueParser();
            parser.Parse(text);
            this.Key = parser.GetString(KeyProp, parser.Default);
        }

        protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context)
        {
            return false;
        }

        protected override bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context)
        {
            if (this.resource == null && !string.IsNullOrEmpty(this.Key))
                this.resource = context.GetResource(this.Key);

            return this.resource != null;
        }

        protected override bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object value)
        {
            value = this.resource?.Value;
            return this.resource != null;
        }

        public static void Register() => Register(KeyWord, s => new ResourceExtension(s));

        #endregion

        #region Fields

        private Resource resource;

        #endregion
    }
}
