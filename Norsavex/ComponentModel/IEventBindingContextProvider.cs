/*
 * Lets an object expose a read-only EventBindingContext.
 */
namespace Norsavex.ComponentModel
{
    public interface IEventBindingContextProvider
    {
        EventBindingContext EventBindingContext { get; }
    }
}
