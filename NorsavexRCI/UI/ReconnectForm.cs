using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Shown while the connection to the server is lost; its layout is looked up by this form's
	/// type.
	/// </summary>
	internal sealed class ReconnectForm : FormBase
	{
		public ReconnectForm() : base(new LayoutDataProvider(typeof(ReconnectForm)))
		{
		}
	}
}
