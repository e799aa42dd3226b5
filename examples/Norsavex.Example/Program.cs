using System;
using System.Linq;
using System.Windows.Forms;
using Norsavex.Drawing.Printing;
using Norsavex.Windows.Forms;

namespace Norsavex.Example
{
    internal static class Program
    {
        // The two entries of the example's menu.
        internal static CommandKey OptionsCommand { get; } = new CommandKey("Options...");
        internal static CommandKey PrintCommand { get; } = new CommandKey("Print...");

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var form = new ListsForm(new ListsContext(1000));
            var options = new ExampleOptions();
            options.Load();
            var commands = ServiceProvider.GetService<ICommandControllerManager>(form);
            commands.InitCommandController(OptionsCommand, p => EditOptions(form, options), true);
            commands.InitCommandController(PrintCommand, p => Print(form), true);
            Application.Run(form);
        }

        /// <summary>
        /// The dialog edits a copy; OK takes the copy over and stores it.
        /// </summary>
        private static void EditOptions(IWin32Window owner, ExampleOptions options)
        {
            var copy = (ExampleOptions)options.Clone();
            if (OptionManager.Edit(owner, copy))
            {
                options.Assign(copy);
                options.Save();
            }
        }

        private static void Print(IWin32Window owner)
        {
            PrintQueue queue;
            if (PrintDialogForm.TryGetPrintQueue(owner, new PrintDialogSettings(false, true, true), out queue))
            {
                var pages = queue.PrintPage == PrintPage.Range && queue.PrintPages != null
                    ? string.Join(", ", queue.PrintPages.Select(r => r.From == r.To ? r.From.ToString() : r.From + "-" + r.To))
                    : queue.PrintPage.ToString();
                MessageBox.Show(owner, string.Format("{0}: pages {1}, {2} copies{3}", queue.PrinterName, pages, queue.CopyCount, queue.Collate ? ", collated" : ""), "Print");
            }
        }
    }
}
