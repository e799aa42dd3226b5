/*
 * Byte-sized tag separating a per-session password from a permanent one.
 */
namespace Norsavex.RCI.Protocol
{
  public enum PasswordKind : byte
  {
    Session = 0,
    Permanent = 1
  }
}
