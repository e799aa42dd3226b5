/*
 * Extends the non-generic IList with a cursor (Position, Current), a pending new item (New,
 * HasNew, IsNewDirty, AddNew, CreateNew), Support flags including SupportNew, a Move with a
 * nullable old index, Validate, and events for position, current, item and list changes.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface IEnumerablePropertyConnection : 
        System.Collections.IList
    {
        object Source { get; }
        
        object New { get; }

        object Current { get; set; }
        
        int Position { get; set; }

        bool HasNew { get; }

        bool IsNewDirty { get; }

        bool SupportNew { get; }

        bool SupportInsert { get; }

        bool SupportRemove { get; }

        bool SupportSet { get; }

        bool SupportMove { get; }

        /// <summary>
        /// When omitted, positioned is true.
        /// </summary>
        void AddNew(bool positioned = true);

        object CreateNew();

        void Move(int newIndex, int? oldIndex, object item);

        void Validate();

        event EventHandler PositionChanged;

        event EventHandler CurrentChanged;

        event EventHandler<CollectionItemChangedEventArgs> ListItemChanged;

        event EventHandler<ObservableEnumerableChangedEventArgs> ListChanged;
    }
}
