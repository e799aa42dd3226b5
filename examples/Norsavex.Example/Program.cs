using System;
using System.Windows.Forms;

namespace Norsavex.Example
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ListsForm(new ListsContext(1000)));
        }
    }
}
