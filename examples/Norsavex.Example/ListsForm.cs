using Norsavex.Windows.Forms;

namespace Norsavex.Example
{
    /// <summary>
    /// A layout form (ListsForm.xml) with a ListView over a virtual items provider, a ListBox and
    /// a GridView, all bound to a ListsContext.
    /// </summary>
    public class ListsForm : FormBase
    {
        public ListsForm()
            : base(new LayoutDataProvider(typeof(ListsForm)))
        {
        }

        public ListsForm(ListsContext context)
            : this()
        {
            AssignContext(context);
        }
    }
}
