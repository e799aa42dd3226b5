/*
 * Hotkey choice for switching keyboard layout; values start at 1, None included.
 */
namespace Norsavex.RCI.Protocol
{
  public enum ChangeLayoutHotKey
  {
    Alt = 1,
    Ctrl = 2,
    None = 3,
    Oemtilde = 4,
  }
}
