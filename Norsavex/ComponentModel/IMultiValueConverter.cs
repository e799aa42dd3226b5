/*
 * Converts an array of values plus a parameter into a single object.
 */
namespace Norsavex.ComponentModel
{
    public interface IMultiValueConverter
    {
        object Convert(object[] objs, object param);
    }
}
