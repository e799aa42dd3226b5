/*
 * Exposes an ItemChanged event that carries CollectionItemChangedEventArgs.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface INotifyCollectionItemChanged
    {
        event EventHandler<CollectionItemChangedEventArgs> ItemChanged;
    }
}
