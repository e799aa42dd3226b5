/*
 * Hands out layout data as a Stream.
 */
using System.IO;

namespace Norsavex.Windows.Forms
{
    public interface ILayoutDataProvider
    {
        Stream GetLayoutData();
    }
}
