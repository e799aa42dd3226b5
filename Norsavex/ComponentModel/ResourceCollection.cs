namespace Norsavex.ComponentModel
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Resources by key, filled from a layout's Resources element; a key may occur only once.
    /// </summary>
    public sealed class ResourceCollection : KeyedCollection<object, Resource>, Xaml.IAddChild<Resource>
    {
        public void AddChild(Resource child)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            Add(child);
        }

        void Xaml.IAddChild.AddChild(object child)
        {
            var resource = child as Resource;
            if (resource == null) throw new ArgumentOutOfRangeException(nameof(child));
            Add(resource);
        }

        protected override object GetKeyForItem(Resource item)
        {
            return item.Key;
        }
    }
}
