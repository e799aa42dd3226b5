/*
 * Password-change dialog whose layout is loaded through a LayoutDataProvider for this type.
 */
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal class ChangePasswordForm : FormBase {
        public ChangePasswordForm() : base(new LayoutDataProvider(typeof(ChangePasswordForm))) { }
    }
}
