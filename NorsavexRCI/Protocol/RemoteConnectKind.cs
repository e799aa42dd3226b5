/*
 * Byte-sized purpose of a remote connection: control or file transfer.
 */
namespace Norsavex.RCI.Protocol
{
  public enum RemoteConnectKind : byte
  {
    Control = 0,
    FileTransfer = 1
  }
}
