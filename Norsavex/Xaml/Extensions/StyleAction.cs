/*
 * Action registered as "Style" that looks up a resource by its parameter and applies it to the
 * instance being deserialized if the resource holds a Style. Other resource values and missing
 * keys are ignored.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using ComponentModel;

    #endregion

    public sealed class StyleAction : ActionExtension
    {
        private const string Key = "Style";

        private StyleAction(string param) : base(param)
        {
        }

        public override void Run(DeserializationContext context)
        {
            Resource resource = context.GetResource(Param);
            if (resource != null && resource.Value is Style style)
                style.ApplyTo(context.Instance);
        }

        public static void Register() => Register(Key, s => new StyleAction(s));
    }
}
