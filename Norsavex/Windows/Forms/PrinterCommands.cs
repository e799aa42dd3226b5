/*
 * Exposes a single shared command key for the printer Properties command, captioned from SR, with
 * Keys.None and default image and string arguments.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public static class PrinterCommands
    {
        public static CommandKey Properties
        {
            get { return PropertiesKey; }
        }

        private static readonly CommandKey PropertiesKey =
            new CommandKey(
                SR.PropertiesCommandCaption,
                Keys.None,
                default(Image),
                default(string));
    }
}
