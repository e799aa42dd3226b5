/*
 * Declares the application's command keys as static properties, each created once on first use of
 * AppCommands, so every reference such as AppCommands.Copy yields the same instance. Most keys
 * take their caption from the resource class. RemoteControl and FileTransfer are created with
 * empty captions.
 */
using Norsavex.Windows.Forms;
using System.Windows.Forms;

namespace Norsavex.RCI.UI
{
	public static class AppCommands
	{
		// basic commands
		public static CommandKey Exit { get; } = new CommandKey( RESX.ExitCommandCaption );
		/// <summary>
		/// Each caption is fetched once, when AppCommands initialises, and kept in its key from
		/// then on.
		/// </summary>
		public static CommandKey Reconnect { get; } = new CommandKey( RESX.ReconnectCommandCaption );

		// client commands
		public static CommandKey RemoteControl { get; } = new CommandKey( string.Empty );
		public static CommandKey FileTransfer { get; } = new CommandKey( string.Empty );

		// error handling
		public static CommandKey SwitchErrorMessage { get; } = new CommandKey( RESX.ShowErrorStackCommandCaption );

		// address book node commands
		public static CommandKey Create { get; } = new CommandKey( RESX.CreateCommandCaption );
		public static CommandKey Copy { get; } = new CommandKey( RESX.CopyCommandCaption );
		public static CommandKey Move { get; } = new CommandKey( RESX.MoveCommandCaption );
		public static CommandKey Rename { get; } = new CommandKey( RESX.RenameCommandCaption );
		public static CommandKey Delete { get; } = new CommandKey( RESX.DeleteCommandCaption );
		public static CommandKey Cancel { get; } = new CommandKey( RESX.CancelCommandCaption );
	}
}
