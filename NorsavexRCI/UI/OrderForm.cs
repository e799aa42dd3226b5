using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// The licence order dialog; its layout is looked up by this form's type.
	/// </summary>
	internal sealed class OrderForm : FormBase
	{
		public OrderForm() : base(new LayoutDataProvider(typeof(OrderForm)))
		{
		}
	}
}
