/*
 * Exposes a Changed event that carries ObservableEnumerableChangedEventArgs.
 */
using System;

namespace Norsavex.ComponentModel
{
    public interface IObservableEnumerable
    {
        event EventHandler<ObservableEnumerableChangedEventArgs> Changed;
    }
}
