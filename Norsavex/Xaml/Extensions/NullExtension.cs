/*
 * Markup extension for "{Null}" that sets a property to null. It ignores any text after the
 * keyword, never delays and always provides a null value.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using System.ComponentModel;

    #endregion

    public sealed class NullExtension : MarkupExtension
    {
        #region Constants

        private const string KeyWord = "Null";

        #endregion

        #region Methods

        protected override void Parse(PropertyDescriptor property, DeserializationContext context, string text)
        {
        }

        protected override bool ShouldDelayCore(PropertyDescriptor property, DeserializationContext context)
        {
            return false;
        }

        protected override bool CanProvideValueCore(PropertyDescriptor propertyDescriptor, DeserializationContext context)
        {
            return true;
        }

        protected override bool ProvideValueCore(PropertyDescriptor propertyDescriptor, DeserializationContext context, out object value)
        {
            value = null;
            // Returning true together with a null value makes callers set the property to null
            // rather than skip it.
            return true;
        }

        /// <summary>
        /// The factory ignores the text, so "{Null anything}" behaves like "{Null}".
        /// </summary>
        public static void Register() => Register(KeyWord, s => new NullExtension());

        #endregion
    }
}
