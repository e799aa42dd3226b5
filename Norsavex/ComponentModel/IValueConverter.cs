/*
 * Converts a value forward and back, with each direction taking an extra parameter.
 */
namespace Norsavex.ComponentModel
{
    public interface IValueConverter
    {
        object Convert(object obj, object param);

        object ConvertBack(object obj, object param);
    }
}
