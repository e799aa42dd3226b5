using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// The progress window of a copy or move. Context: FileTransferProgressFormContext.
    /// </summary>
    internal sealed class FileTransferProgressForm : FormBase
    {
        public FileTransferProgressForm()
            : base(new LayoutDataProvider(typeof(FileTransferProgressForm)))
        {
        }
    }
}
