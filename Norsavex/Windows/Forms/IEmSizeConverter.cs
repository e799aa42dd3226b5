/*
 * Converts between float em sizes and int pixel sizes.
 */
namespace Norsavex.Windows.Forms
{
    public interface IEmSizeConverter
    {
        int ToPixel(float emSize);
        float ToEm(int pixelSize);
    }
}
