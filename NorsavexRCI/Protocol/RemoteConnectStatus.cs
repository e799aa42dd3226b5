/*
 * Byte-sized connection outcome codes; Success is zero, and the license errors are 4 and 5.
 */
namespace Norsavex.RCI.Protocol
{
  public enum RemoteConnectStatus : byte
  {
    Success,
    InvalidIdentificator,
    InvalidPassword,
    ClientIsBusy,
    LicenseNotFound = 4,
    LicenseExpired = 5,
  }
}
