/*
 * Assigns a hint text to a Windows Forms control through an IHintProvider service taken from the
 * context. The parameter may be literal text or a markup expression.
 */
namespace Norsavex.Xaml.Extensions
{
    #region Using directives

    using Windows.Forms;

    #endregion

    public sealed class HintAction : ActionExtension
    {
        private const string Key = "Hint";

        private HintAction(string param) : base(param)
        {
        }

        public override void Run(DeserializationContext context)
        {
            var text = Param;
            var ext = MarkupExtension.Create(Param);
            object value;
            // If the parameter is a markup expression such as {Static ...} that yields a non-null
            // value, its string form replaces the raw text. Otherwise the raw parameter is used as
            // the hint.
            if (ext != null && ext.CanProvideValue(null, context) && ext.ProvideValue(null, context, out value) && value != null)
                text = value.ToString();

            IHintProvider hintProvider = ServiceProvider.GetService<IHintProvider>(context);
            if (hintProvider != null)
            {
                if (context.Instance is System.Windows.Forms.Control control)
                    hintProvider.SetHint(control, text);
            }
        }

        public static void Register() => Register(Key, s => new HintAction(s));
    }
}
