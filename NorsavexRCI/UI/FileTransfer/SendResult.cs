namespace Norsavex.RCI.UI.FileTransfer
{
    /// <summary>
    /// Outcome of a send step, chosen when a transfer needs a decision.
    /// </summary>
    enum SendResult
    {
        Ok,
        Abort,
        Retry,
        Ignore
    }
}
