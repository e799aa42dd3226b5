/*
 * Supplies tree items. GetChildren returns a parent's children directly, while GetChildrenAsync
 * delivers object[] through an OperationCompletedHandler with user data, and
 * ShouldGetChildrenAsync is asked for each parent. It also gives paths, answers HasChildren,
 * exposes load flags and raises Changed.
 */
using System;
using Norsavex.Collections.Generic;
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms
{
    public interface IHierarchicalSource
    {
        bool LazyLoad { get; }
        bool AutoExpand { get; }
        bool CanHasChildrenQuery { get; }
        Node<object> GetPath(object node);
        bool ShouldGetChildrenAsync(object parent);
        object[] GetChildren(object parent);
        void GetChildrenAsync(object parent, OperationCompletedHandler<object[]> completed, object userData);
        bool HasChildren(object parent);
        event EventHandler<HierarchicalSourceChangedEventArgs> Changed;
    }
}
