/*
 * Base class that stores event handlers in a dictionary keyed by EventKey, so derived types need
 * no delegate field per event. AddHandler and RemoveHandler combine delegates under a key or
 * remove them. Invoke and CustomInvoke look up the key and call the handler only when one is
 * present. The CompareExchange overloads write a value only when the comparand says it differs,
 * and the keyed overloads then raise that key's event with EventArgs.Empty.
 */
using System;
using System.Collections.Generic;

namespace Norsavex.ComponentModel {
    public abstract class Entity {
        /// <summary>
        /// A key can map to null after all its handlers are removed; TryGetHandler treats that the
        /// same as no handler.
        /// </summary>
        private readonly IDictionary<EventKey, Delegate> cache;

        protected Entity() {
            this.cache = new Dictionary<EventKey, Delegate>();
        }

        protected void AddHandler(EventKey key, Delegate value) {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            Delegate @delegate;
            // Combine appends, so handlers run in the order they were added.
            @delegate = this.cache.TryGetValue(key, out @delegate) == true ? Delegate.Combine(@delegate, value) : value;
            this.cache[key] = @delegate;
        }

        protected void RemoveHandler(EventKey key, Delegate value) {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            Delegate @delegate;
            if (this.cache.TryGetValue(key, out @delegate)) {
                // Removing the last handler stores null and keeps the key; removing under an
                // unknown key does nothing.
                this.cache[key] = Delegate.Remove(@delegate, value);
            }
        }

        /// <summary>
        /// Lets the caller invoke the stored delegate with any argument type, for handlers that do
        /// not have the EventHandler shape.
        /// </summary>
        protected void CustomInvoke<TEventArg>(EventKey key, TEventArg e, Action<Delegate, TEventArg> invoke) {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            if (invoke == null) {
                throw new ArgumentNullException("invoke");
            }
            Delegate @delegate;
            if (this.TryGetHandler(key, out @delegate)) {
                invoke(@delegate, e);
            }
        }

        /// <summary>
        /// The delegate stored under this key must be an EventHandler; any other delegate type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        protected void Invoke(EventKey key, EventArgs e) {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            Delegate @delegate;
            if (this.TryGetHandler(key, out @delegate)) {
                ((EventHandler)@delegate).Invoke(this, e);
            }
        }

        protected void Invoke<TEventArgs>(EventKey key, TEventArgs e)
            where TEventArgs : EventArgs {
            if (key == null) {
                throw new ArgumentNullException("key");
            }
            Delegate @delegate;
            if (this.TryGetHandler(key, out @delegate)) {
                ((EventHandler<TEventArgs>)@delegate).Invoke(this, e);
            }
        }

        /// <summary>
        /// The comparand returns true when the values count as equal, and then nothing is written.
        /// Example: with (a, b) =&gt; a == b and location 3, value 3 returns false, while value 4
        /// writes 4 and returns true.
        /// </summary>
        protected bool CompareExchange<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand) {
            if (comparand(location, value)) {
                return false;
            }
            location = value;
            return true;
        }

        protected bool CompareExchange<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand, EventKey key) {
            if (this.CompareExchange(ref location, value, comparand)) {
                this.Invoke(key, EventArgs.Empty);
                return true;
            }
            return false;
        }

        protected bool CompareExchange<TValue>(Accessor<TValue> accessor, TValue value, Func<TValue, TValue, bool> comparand) {
            // A null or read-only accessor is treated like an equal value: nothing is written and
            // false is returned.
            if (accessor == null || accessor.IsReadOnly || comparand(accessor.Value, value)) {
                return false;
            }
            accessor.Value = value;
            return true;
        }

        protected bool CompareExchange<TValue>(Accessor<TValue> accessor, TValue value, Func<TValue, TValue, bool> comparand, EventKey key) {
            if (this.CompareExchange<TValue>(accessor, value, comparand)) {
                this.Invoke(key, EventArgs.Empty);
                return true;
            }

            return false;
        }

        private bool TryGetHandler(EventKey key, out Delegate @delegate) {
            // Returns false both for a missing key and for a key whose handlers have all been
            // removed.
            return this.cache.TryGetValue(key, out @delegate) && @delegate != null;
        }

    }
}
