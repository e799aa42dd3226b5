using System.ComponentModel;

namespace Norsavex.Windows.Forms
{
	/// <summary>
	/// Raised before a label editor opens on an item; setting Cancel keeps it closed.
	/// </summary>
	public class BeforeLabelEditingEventArgs : CancelEventArgs
	{
		public BeforeLabelEditingEventArgs(object item, string member)
		{
			Item = item;
			Member = member;
		}

		/// <summary>
		/// The object whose member is edited.
		/// </summary>
		public object Item { get; private set; }

		/// <summary>
		/// The name of the edited member.
		/// </summary>
		public string Member { get; private set; }
	}
}
