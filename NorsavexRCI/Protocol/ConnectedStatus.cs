using System;

namespace Norsavex.RCI.Protocol
{
  /// <summary>
  /// Flags may combine; Success has no bits set, so it means no flag is raised.
  /// </summary>
  [Flags]
  public enum ConnectedStatus
  {
    Success = 0, // Operation succeeded
    /// <summary>
    /// Kept in the high bit so it does not collide with the detail flags.
    /// </summary>
    Failure = 1 << 7,
    Update = 1 << 0, // Update required
    UserConnected = 1 << 1, // Another user connected
    LicenseNotFound = 1 << 2, // License does not exist
    LicenseExpired = 1 << 3 // License expired
  }
}
