/*
 * Declares TrackBar as an empty public class with no members.
 */
namespace Norsavex.Windows.Forms
{
    public class TrackBar
    {
    }
}
