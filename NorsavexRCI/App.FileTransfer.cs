using System;
using System.IO;
using Norsavex.RCI.FileTransfer;
using Norsavex.RCI.Protocol;
using Norsavex.RCI.UI;

namespace Norsavex.RCI
{
	/// <summary>
	/// The file transfer session's window: opened when the server accepts
	/// BeginFileTransferControl, fed with the answers to its file requests, and closed by the
	/// user (which sends EndStream) or when the connection is lost.
	/// </summary>
	internal sealed partial class App
	{
		private FileTransferForm fileTransferForm;
		private RemoteFileSystem remoteFiles;

		/// <summary>
		/// The open file transfer window's context; null while none is open.
		/// </summary>
		public FileTransferFormContext FileTransfer { get; private set; }

		private void OpenFileTransfer(RemoteConnectResult result)
		{
			if (result.Status != RemoteConnectStatus.Success || result.Kind != RemoteConnectKind.FileTransfer)
				return;

			Manager.AddToHistory(result.RemoteId);
			CloseFileTransfer();
			var form = new FileTransferForm();
			var files = new RemoteFileSystem(Send);
			var context = new FileTransferFormContext(form, new LocalFileSystem(), Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), files);
			form.AssignContext(context);
			form.Text = RESX.FileTransferFormCaption + " " + new IdentifierFormatter().Format(result.RemoteId);
			form.FormClosed += (s, e) =>
			{
				files.Dispose();
				if (fileTransferForm != s)
					return;
				fileTransferForm = null;
				remoteFiles = null;
				FileTransfer = null;
				Send(new EndStream());
			};
			fileTransferForm = form;
			remoteFiles = files;
			FileTransfer = context;
			form.Show();
		}

		private void ProcessFiles(FileSystemMessage message) => remoteFiles?.Process(message);

		private void CloseFileTransfer()
		{
			var form = fileTransferForm;
			fileTransferForm = null;
			remoteFiles?.Dispose();
			remoteFiles = null;
			FileTransfer = null;
			form?.Close();
		}
	}
}
