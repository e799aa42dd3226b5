/*
 * Form whose layout comes from a provider keyed to its own type.
 */
namespace Norsavex.RCI.UI
{
    using Norsavex.Windows.Forms;

    class AboutForm : FormBase
    {
        public AboutForm() : base(new LayoutDataProvider(typeof(AboutForm)))
        {
        }
    }
}
