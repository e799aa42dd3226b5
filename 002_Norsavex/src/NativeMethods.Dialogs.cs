using System.Drawing.Printing;

namespace Norsavex
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Name of the default printer; a new PrinterSettings starts on it.
        /// </summary>
        internal static string DefaultPrinter
        {
            get { return new PrinterSettings().PrinterName; }
        }
    }
}
