/*
 * An immutable command description made of caption, shortcut, image and an optional display string
 * for the shortcut. Controllers fall back to its text and image, and the manager keys its cache by
 * the instance.
 */
using System.Drawing;
using System.Windows.Forms;
namespace Norsavex.Windows.Forms
{
	[System.Diagnostics.DebuggerDisplay("{text}")]
	public class CommandKey
	{
		readonly string text;
		readonly Keys shortcut;
		readonly string shortcutString;
		readonly Image image;
		public CommandKey(string text, Keys shortcut = Keys.None, Image image = null, string shortcutString = null)
		{
			this.text = text;
			this.shortcut = shortcut;
			this.image = image;
			this.shortcutString = shortcutString;
		}
		public string Text { get { return this.text; } }
		public Keys Shortcut { get { return this.shortcut; } }
		public Image Image { get { return this.image; } }
		public string ShortcutString { get { return this.shortcutString; } }
	}
}
