/*
 * Distinguishes a permanent license from a temporary one; zero means permanent.
 */
namespace Norsavex.RCI.Licensing
{
  public enum LicenseKind
  {
    Permanent = 0,
    Temporary = 1
  }
}
