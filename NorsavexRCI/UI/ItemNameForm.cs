using System.Windows.Forms;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// Asks for the name of a new folder or a new name for a row of the file transfer window.
    /// </summary>
    internal sealed class ItemNameForm : FormBase
    {
        ItemNameForm()
            : base(new LayoutDataProvider(typeof(ItemNameForm)))
        {
        }

        /// <summary>
        /// The name entered, or null when cancelled.
        /// </summary>
        public static string Ask(IWin32Window owner, string caption, string name)
        {
            using (var form = new ItemNameForm())
            {
                var context = new ItemNameFormContext(form, caption, name);
                form.AssignContext(context);
                return form.ShowDialog(owner) == DialogResult.OK ? context.Name.Trim() : null;
            }
        }
    }
}
