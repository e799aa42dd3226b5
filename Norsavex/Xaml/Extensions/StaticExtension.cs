/*
 * Markup extension "{Static Type.Member}" that supplies the value of a static property. Parse
 * splits the text into a prefix, a type name and a member, and resolves the type through the
 * context. CanProvideValue then resolves the property and caches it, and ProvideValue reads it.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System;
    using System.ComponentModel;
    using System.Reflection;

    #endregion

    public sealed class StaticExtension : MarkupExtension
    {
        #region Constants

        private const string KeyWord = "Static";

        #endregion

        #region Properties

        public Type Type { get; set; }

        public string Member { get; set; }

        #endregion

        #region Methods

        public StaticExtension()
        {
        }

        private StaticExtension(string value) : base(value)
        {
        }

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text)
        {
            StaticPropertyDescriptor descriptor;
            // If the text does not parse, Type and Member stay null and CanProvideValue returns
            // false.
            if (StaticPropertyDescriptor.TryParse(text, out descriptor))
            {
                this.Type = context.ResolveType(descriptor.Prefix, descriptor.TypeName);
                this.Member = descriptor.Member;
            }
        }

        protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context)
        {
            return false;
        }

        protected override bool CanProvideValueCore(PropertyDescriptor property, DeserializationContext context)
        {
            if (this.propertyInfo == null)
            {
                // Resolution runs only while the cache is empty; once the property is found, later
                // calls return true at once.
                if (this.Type == null || string.IsNullOrEmpty(this.Member) || !StaticPropertyDescriptor.TryResolve(context, this.Type, this.Member, out this.propertyInfo))
                    return false;
            }

            return true;
        }

        protected override bool ProvideValueCore(PropertyDescriptor property, DeserializationContext context, out object value)
        {
            // Calling ProvideValue without a successful CanProvideValue first throws here.
            if (this.propertyInfo == null)
                throw new InvalidOperationException();

            // A null target and no index arguments read a static, non-indexed property.
            value = this.propertyInfo.GetValue(null, null);
            return true;
        }

        public static void Register() => Register(KeyWord, s => new StaticExtension(s));

        #endregion

        #region Fields

        private PropertyInfo propertyInfo;

        #endregion
    }
}
