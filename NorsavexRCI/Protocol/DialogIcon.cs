/*
 * Byte-sized choice of icon shown in a dialog; None is zero.
 */
namespace Norsavex.RCI.Protocol
{
  public enum DialogIcon : byte
  {
    None,
    Application,
    Error,
    Information,
    Question,
    Warning,
  }
}
