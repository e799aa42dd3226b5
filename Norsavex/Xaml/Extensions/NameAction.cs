/*
 * Action registered as "Name" that passes its parameter to the context's SetName for the instance
 * being deserialized.
 */
namespace Norsavex.Xaml.Extensions
{
    public sealed class NameAction : ActionExtension
    {
        private const string Key = "Name";

        private NameAction(string param) : base(param)
        {
        }

        public override void Run(DeserializationContext context)
        {
            context.SetName(Param);
        }

        public static void Register() => Register(Key, s => new NameAction(s));
    }
}
