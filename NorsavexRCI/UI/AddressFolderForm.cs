/*
 * Runs the folder dialog modally to add or edit a Folder, and passes the form itself to the
 * context as its service provider. The Folder is written only when the dialog closes with OK. Any
 * other result leaves it untouched (Edit) or null (Add), and the using block disposes the form in
 * every case.
 */
using System.Windows.Forms;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal sealed class AddressFolderForm : FormBase {
        private AddressFolderForm() : base(new LayoutDataProvider(typeof(AddressFolderForm))) { }

        public static bool Add(IWin32Window parent, out Folder folder) {
            folder = null;
            using (AddressFolderForm form = new AddressFolderForm()) {
                AddressFolderFormContext context = new AddressFolderFormContext(form);
                form.AssignContext(context);
                if (form.ShowDialog(parent) == DialogResult.OK) {
                    folder = new Folder();
                    context.Assign(folder);
                }
                return folder != null;
            }
        }

        public static bool Edit(IWin32Window parent, Folder folder) {
            using (AddressFolderForm form = new AddressFolderForm()) {
                AddressFolderFormContext context = new AddressFolderFormContext(form, folder.Name, folder.Comment);
                form.AssignContext(context);
                if (form.ShowDialog(parent) == DialogResult.OK) {
                    context.Assign(folder);
                    return true;
                }
                return false;
            }
        }
    }
}
