/*
 * Kind of clipboard content: text or image, numbered from zero.
 */
namespace Norsavex.RCI.Protocol
{
  public enum ClipboardDataFormat
  {
    Text,
    Image
  }
}
