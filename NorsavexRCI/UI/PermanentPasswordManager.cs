/*
 * Asks the user for a new permanent password through the change-password dialog, with the form
 * serving as its context's service provider. Returns true with NewPassword only on OK; otherwise
 * value stays null.
 */
using System.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal class PermanentPasswordManager {
        public static bool Get(IWin32Window parent, out string value) {
            value = null;
            using (ChangePasswordForm changePasswordForm = new ChangePasswordForm()) {
                ChangePasswordFormContext context = new ChangePasswordFormContext(changePasswordForm);
                changePasswordForm.AssignContext(context);
                if (changePasswordForm.ShowDialog(parent) == DialogResult.OK) {
                    value = context.NewPassword;
                    return true;
                }
                return false;
            }
        }
    }
}
