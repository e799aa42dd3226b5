/*
 * Returns an image for a key and exposes an ImageSize.
 */
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface IImageProvider
    {
        Size ImageSize { get; }
        Image GetImageFor(object key);
    }
}
