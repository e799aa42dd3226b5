/*
 * Exposes a settable object that the item carries.
 */
namespace Norsavex.Windows.Forms
{
    public interface IVirtualItem
    {
        object Obj { get; set; }
    }
}
