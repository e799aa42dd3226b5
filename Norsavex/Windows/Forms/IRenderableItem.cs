/*
 * Exposes the IButtonItemRenderer used for an item.
 */
namespace Norsavex.Windows.Forms
{
    public interface IRenderableItem
    {
        IButtonItemRenderer Renderer { get; }
    }
}
