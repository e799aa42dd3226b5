/*
 * GetItemsAsync requests count items starting at index and reports a GetItemsResult through a
 * completion handler; a Reset event and a LockScroll flag accompany it.
 */
using System;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    public interface IItemsDataProvider
    {
        bool LockScroll { get; }
        void GetItemsAsync(int index, int count, OperationCompletedHandler<GetItemsResult> completed, object userData);
        event EventHandler<ItemsDataProviderResetEventArgs> Reset;
    }
}
