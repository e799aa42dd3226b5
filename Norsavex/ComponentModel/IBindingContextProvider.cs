/*
 * Lets an object expose a read-only BindingContext.
 */
namespace Norsavex.ComponentModel
{
    public interface IBindingContextProvider
    {
        BindingContext BindingContext { get; }
    }
}
