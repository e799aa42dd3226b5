/*
 * States through Support flags which edits a collection allows, and performs them; Remove and Move
 * take a nullable index alongside the item.
 */
namespace Norsavex.ComponentModel
{
    public interface IEditableEnumerable
    {
        bool SupportInsert { get; }
        bool SupportRemove { get; }
        bool SupportSet { get; }
        bool SupportMove { get; }

        void Insert(int index, object item);
        void Remove(int? index, object item);
        void Set(int index, object item);
        void Move(int newIndex, int? oldIndex, object item);
    }
}
