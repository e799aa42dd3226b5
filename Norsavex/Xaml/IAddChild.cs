/*
 * Adds a child object, with a contravariant generic variant that takes a typed child.
 */
namespace Norsavex.Xaml
{
    public interface IAddChild
    {
        void AddChild(object child);
    }

    public interface IAddChild<in TChild> : IAddChild
    {
        void AddChild(TChild child);
    }
}
