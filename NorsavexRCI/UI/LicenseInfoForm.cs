using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// The licence information dialog; its layout is looked up by this form's type.
	/// </summary>
	internal sealed class LicenseInfoForm : FormBase
	{
		public LicenseInfoForm() : base(new LayoutDataProvider(typeof(LicenseInfoForm)))
		{
		}
	}
}
