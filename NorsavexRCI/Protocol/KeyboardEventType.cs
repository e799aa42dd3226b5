/*
 * Tells whether a keyboard event is key input or a layout change.
 */
namespace Norsavex.RCI.Protocol
{
  public enum KeyboardEventType
  {
    Input,
    ChangeLayout,
  }
}
