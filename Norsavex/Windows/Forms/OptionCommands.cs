/*
 * Exposes the Reset, Load and Save command keys. Each is built once from a localized resource
 * string, and its property returns that same instance on every call.
 */
using Norsavex.ComponentModel;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public static class OptionCommands
    {
        private static readonly CommandKey ResetKey = new CommandKey(SR.ResetOptionCommand);
        private static readonly CommandKey LoadKey = new CommandKey(SR.LoadOptionCommand);
        private static readonly CommandKey SaveKey = new CommandKey(SR.SaveOptionCommand);
        public static CommandKey Reset { get { return ResetKey; } }
        public static CommandKey Load { get { return LoadKey; } }
        public static CommandKey Save { get { return SaveKey; } }
    }
}
