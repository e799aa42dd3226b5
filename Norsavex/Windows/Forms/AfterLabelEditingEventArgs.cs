using System.ComponentModel;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Raised when a label edit ends, with the text typed and whether it is committed or rolled
	/// back; setting Cancel keeps the editor open.
	/// </summary>
	public class AfterLabelEditingEventArgs : CancelEventArgs
	{
		public AfterLabelEditingEventArgs(object item, string member, string text, EndLabelEditContext context)
		{
			Item = item;
			Member = member;
			Text = text;
			Context = context;
		}

		public object Item { get; private set; }

		public string Member { get; private set; }

		/// <summary>
		/// The editor's text when the edit ended.
		/// </summary>
		public string Text { get; private set; }

		public EndLabelEditContext Context { get; private set; }
	}
}
