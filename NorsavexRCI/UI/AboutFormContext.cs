namespace Norsavex.RCI.UI
{
	/// <summary>
	/// What the about box shows besides its static captions.
	/// </summary>
	internal sealed class AboutFormContext
	{
		public string Version => $"{RESX.VersionCaption}: {Tools.GetVersion(typeof(Program))}";
	}
}
