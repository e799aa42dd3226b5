using System;
using System.Collections.Generic;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Per-thread caches of pens and brushes: GDI+ objects are not safe to share between threads.
    /// An object is created once per key and thread and is never disposed by its users.
    /// </summary>
    public static class WindowsRendererHelper
    {
        [ThreadStatic]
        private static Dictionary<object, Pen> pens;
        [ThreadStatic]
        private static Dictionary<object, Brush> brushes;

        public static Pen GetThreadLocalPen(object key, Func<Pen> creator)
        {
            return Get(ref pens, key, creator);
        }

        public static Brush GetThreadLocalBrush(object key, Func<Brush> creator)
        {
            return Get(ref brushes, key, creator);
        }

        private static T Get<T>(ref Dictionary<object, T> cache, object key, Func<T> creator)
        {
            if (cache == null) {
                cache = new Dictionary<object, T>();
            }
            T value;
            if (!cache.TryGetValue(key, out value)) {
                cache.Add(key, value = creator());
            }
            return value;
        }
    }
}
