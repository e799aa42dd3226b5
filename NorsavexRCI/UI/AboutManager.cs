using System.Windows.Forms;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// Shows the about box: the application caption, its version and the tech support text.
	/// </summary>
	internal static class AboutManager
	{
		public static void Show(IWin32Window owner)
		{
			using (AboutForm form = new AboutForm())
			{
				form.AssignContext(new AboutFormContext());
				form.ShowDialog(owner);
			}
		}
	}
}
