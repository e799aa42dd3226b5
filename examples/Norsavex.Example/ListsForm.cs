using Norsavex.Windows.Forms;

namespace Norsavex.Example
{
    /// <summary>
    /// A layout form (ListsForm.xml) with a ListView over a virtual items provider, a ListBox and
    /// a GridView, all bound to a ListsContext.
    /// </summary>
    public class ListsForm : FormBase
    {
        /// <summary>
        /// The context is assigned before the layout is read, so the ListView's one-way-to-source
        /// bindings (columns, data provider) read their first value from it.
        /// </summary>
        public ListsForm(ListsContext context)
            : base(null)
        {
            AssignContext(context);
            InitializeLayout(new LayoutDataProvider(typeof(ListsForm)));
        }
    }
}
