/*
 * Byte-sized code for the button a dialog closed with; None is zero.
 */
namespace Norsavex.RCI.Protocol
{
  public enum DialogResult : byte
  {
    None,
    OK,
    Cancel,
    Abort,
    Retry,
    Ignore,
    Yes,
    No
  }
}
