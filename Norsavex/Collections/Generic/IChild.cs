/*
 * Lets an object expose and change a reference to its parent of type T.
 */
namespace Norsavex.Collections.Generic
{
    public interface IChild<T>
    {
        T Parent { get; set; }
    }
}
