/*
 * Returns a FontIcon for a key and a proposed fore colour, alongside an optional scale.
 */
using System.Drawing;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public interface IFontIconProvider
    {
        float? Scale { get; }
        FontIcon GetFontIconFor(object key, Color proposedForeColor);
    }
}
