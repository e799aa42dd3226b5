/*
 * Looks up a child object by its name.
 */
namespace Norsavex.Xaml
{
    public interface IFindChildService
    {
        object FindChild(string name);
    }
}
