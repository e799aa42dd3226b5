using System;

namespace Norsavex
{
    /// <summary>
    /// Reads and writes a value through delegates, so a value kept elsewhere can be handled like a
    /// field. Without a setter the accessor is read-only.
    /// </summary>
    public sealed class Accessor<T>
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;

        public Accessor(Func<T> getter, Action<T> setter)
        {
            if (getter == null)
            {
                throw new ArgumentNullException("getter");
            }
            this.getter = getter;
            this.setter = setter;
        }

        public bool IsReadOnly
        {
            get { return setter == null; }
        }

        public T Value
        {
            get { return getter(); }
            set
            {
                if (setter == null)
                {
                    throw new InvalidOperationException("The accessor is read-only.");
                }
                setter(value);
            }
        }
    }
}
