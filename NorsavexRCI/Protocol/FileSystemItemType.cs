/*
 * Byte-sized file-or-directory tag starting at 1, so zero matches neither member.
 */
namespace Norsavex.RCI.Protocol
{
  public enum FileSystemItemType : byte
  {
    File = 1,
    Directory,
  }
}
