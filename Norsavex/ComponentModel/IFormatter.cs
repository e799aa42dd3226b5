/*
 * Turns any object into a string through a single Format method.
 */
namespace Norsavex.ComponentModel
{
    public interface IFormatter
    {
        string Format(object obj);
    }
}
