/*
 * Turns any object into display text with its ToString and returns an empty string for null; one
 * shared instance serves the IFormatter interface.
 */
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    public sealed class FormatterImpl : IFormatter
    {
        public static readonly IFormatter Default = new FormatterImpl();

        private FormatterImpl()
        {
        }

        string IFormatter.Format(object obj) => Format(obj);

        public static string Format(object obj) => obj?.ToString() ?? string.Empty;
    }
}
