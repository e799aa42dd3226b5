/*
 * Declares a single Assign method that accepts any object.
 */
namespace Norsavex
{
    public interface IAssignable
    {
        void Assign(object item);
    }
}
