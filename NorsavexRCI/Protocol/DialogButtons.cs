/*
 * Byte-sized set of button combinations a dialog can show, numbered from zero.
 */
namespace Norsavex.RCI.Protocol
{
  public enum DialogButtons : byte
  {
    OK,
    OKCancel,
    AbortRetryIgnore,
    YesNoCancel,
    YesNo,
    RetryCancel,
  }
}
