using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Represents a type of panel that fills its parent with Internally Anchored controls.
    /// </summary>
	public class ContentPanel : ControlContainer
	{
		/// <summary>
		/// Passing true to the base constructor is the container's own choice; its meaning is
		/// defined by ControlContainer.
		/// </summary>
		public ContentPanel() : base(true)
		{
            // These two seem to be unrelated -- this statement is called out in the .NET docs:
            // "SupportsTransparentBackColor: when set to true, this flag allows the control to accept a color with an alpha component less than 255 to simulate transparency.
            // Transparency will be simulated only if the UserPaint bit is set to true and the parent control is derived from Control."
            // UserPaint: "When this style is set to true, the control paints itself rather than the operating system doing so."
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			// Runs after the style is set, so any setup in Initialize sees transparent back
			// colours already allowed.
			Initialize();
		}
	}
}
