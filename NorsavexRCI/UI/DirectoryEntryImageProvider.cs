using System.Collections.Generic;
using System.Drawing;
using Norsavex.RCI.FileTransfer;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI
{
    /// <summary>
    /// Images of the file transfer rows, cut from the square frames of RESX.Strips: frame 0 the
    /// parent row, 1 a folder, 2 a file (a remote row gives its ImageIndex). A strip shorter than
    /// the index gives its first frame.
    /// </summary>
    internal sealed class DirectoryEntryImageProvider : IImageProvider
    {
        readonly Bitmap strip = RESX.Strips;
        readonly Dictionary<int, Image> frames = new Dictionary<int, Image>();

        public Size ImageSize => new Size(strip.Height, strip.Height);

        public Image GetImageFor(object key)
        {
            if (!(key is DirectoryEntry entry))
                return null;
            var index = entry is RemoteFileEntry remote ? remote.ImageIndex : (int)entry.Type;
            if (index < 0 || (index + 1) * strip.Height > strip.Width)
                index = 0;
            if (!frames.TryGetValue(index, out var frame))
            {
                frame = strip.Clone(new Rectangle(index * strip.Height, 0, strip.Height, strip.Height), strip.PixelFormat);
                frames.Add(index, frame);
            }
            return frame;
        }
    }
}
