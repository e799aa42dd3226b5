using System.Windows.Forms;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Shows the licence the server reported in its answer to RequestLicenseInfo.
	/// </summary>
	internal static class LicenseInfoManager
	{
		public static void Show(IWin32Window owner, ResponseLicenseInfo info)
		{
			using (LicenseInfoForm form = new LicenseInfoForm())
			{
				form.AssignContext(new LicenseInfoFormContext(info.License));
				form.ShowDialog(owner);
			}
		}
	}
}
