/*
 * Wraps a Dictionary so several threads can share it, guarding every access with one
 * ReaderWriterLock. Lookups, Count, Keys, Values and enumeration take the shared reader lock,
 * while Remove, Clear, the explicit Add and the insertion of missing entries take the exclusive
 * writer lock. Reading a missing key through an indexer builds the value with a creator function,
 * stores it and returns it, so a key's value is created at most once while it stays in the cache.
 * Keys, Values and the enumerator hand out copies. Writing through the indexer and the pair-based
 * ICollection members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Norsavex.Collections.Generic
{
    public sealed class SafeCache<TKey, TValue> : IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Inner store, read or changed only while holding the matching lock from locker.
        /// </summary>
        private readonly IDictionary<TKey, TValue> dictionary;
        private readonly ReaderWriterLock locker;
        /// <summary>
        /// Used by the single-key indexer; stays null after the parameterless constructor, and then
        /// any miss through that indexer throws ArgumentNullException.
        /// </summary>
        private readonly Func<TKey, TValue> defaultCreator;

        public SafeCache()
        {
            this.dictionary = new Dictionary<TKey, TValue>();
            this.locker = new ReaderWriterLock();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the dictionary and lock exist before the
        /// creator is stored.
        /// </summary>
        public SafeCache(Func<TKey, TValue> defaultCreator) : this()
        {
            this.defaultCreator = defaultCreator;
        }

        public ICollection<TValue> Values
        {
            get
            {
                this.AcquireReaderLock();
                try
                {
                    // Returns a copy of the values taken under the lock, so enumerating it after
                    // the lock is released does not touch the inner dictionary.
                    return new List<TValue>(this.dictionary.Values);
                }
                finally
                {
                    this.ReleaseReaderLock();
                }
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                this.AcquireReaderLock();
                try
                {
                    // Returns a copy of the keys taken under the lock, so enumerating it after
                    // the lock is released does not touch the inner dictionary.
                    return new List<TKey>(this.dictionary.Keys);
                }
                finally
                {
                    this.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Example: with new SafeCache&lt;string, int&gt;(s =&gt; s.Length), reading ["abc"] stores
        /// and returns 3, and a second read returns the stored 3 without calling the creator.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return this.GetItem(key, this.defaultCreator);
            }
        }

        /// <summary>
        /// The creator given here is used only when the key is missing; if a value is already
        /// stored, that value is returned and this creator is ignored.
        /// </summary>
        public TValue this[TKey key, Func<TKey, TValue> creator]
        {
            get
            {
                return this.GetItem(key, creator);
            }
        }

        /// <summary>
        /// The fast path runs under the shared reader lock. On a miss, the method drops that lock,
        /// takes the writer lock, looks again and only then calls creator and Add.
        /// </summary>
        private TValue GetItem(TKey key, Func<TKey, TValue> creator)
        {
            this.AcquireReaderLock();
            TValue obj;
            try
            {
                if (this.dictionary.TryGetValue(key, out obj))
                {
                    return obj;
                }
            }
            finally
            {
                this.ReleaseReaderLock();
            }

            // Checked only on a miss, so a null creator is harmless for keys already stored.
            if (creator == null)
            {
                throw new ArgumentNullException("creator");
            }

            // Another thread may add the key between releasing the reader lock and getting this
            // one. The second lookup keeps creator from running twice for the key and keeps Add
            // from throwing on a duplicate.
            this.AcquireWriterLock();
            try
            {
                if (this.dictionary.TryGetValue(key, out obj))
                {
                    return obj;
                }

                // creator runs while the writer lock is held, so all other readers and writers
                // wait until it returns. If it throws, nothing is stored and the finally block
                // still releases the lock.
                obj = creator(key);
                this.dictionary.Add(key, obj);
                return obj;
            }
            finally
            {
                this.ReleaseWriterLock();
            }
        }

        public bool ContainsKey(TKey key)
        {
            this.AcquireReaderLock();
            try
            {
                return this.dictionary.ContainsKey(key);
            }
            finally
            {
                this.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Unlike the indexers, this never calls a creator or adds an entry.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            this.AcquireReaderLock();
            try
            {
                return this.dictionary.TryGetValue(key, out value);
            }
            finally
            {
                this.ReleaseReaderLock();
            }
        }

        public bool Remove(TKey key)
        {
            this.AcquireWriterLock();
            try
            {
                return this.dictionary.Remove(key);
            }
            finally
            {
                this.ReleaseWriterLock();
            }
        }

        public void Clear()
        {
            this.AcquireWriterLock();
            try
            {
                this.dictionary.Clear();
            }
            finally
            {
                this.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// A timeout of -1 waits indefinitely, so these helpers block until the lock is free
        /// instead of failing on a timeout.
        /// </summary>
        private void AcquireReaderLock()
        {
            this.locker.AcquireReaderLock(-1);
        }

        private void ReleaseReaderLock()
        {
            this.locker.ReleaseReaderLock();
        }

        private void AcquireWriterLock()
        {
            this.locker.AcquireWriterLock(-1);
        }

        private void ReleaseWriterLock()
        {
            this.locker.ReleaseWriterLock();
        }

        /// <summary>
        /// Reading through IDictionary goes through GetItem with the default creator, so it can
        /// insert entries; assignment is not supported.
        /// </summary>
        TValue IDictionary<TKey, TValue>.this[TKey key]
        {
            get
            {
                return this[key];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Delegates to Dictionary.Add under the writer lock, so adding a key that is already
        /// present throws ArgumentException.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            this.AcquireWriterLock();
            try
            {
                this.dictionary.Add(key, value);
            }
            finally
            {
                this.ReleaseWriterLock();
            }
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// The count is read under the lock but can change as soon as the lock is released.
        /// </summary>
        public int Count
        {
            get
            {
                this.AcquireReaderLock();
                try
                {
                    return this.dictionary.Count;
                }
                finally
                {
                    this.ReleaseReaderLock();
                }
            }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get
            {
                return false;
            }
        }
        
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            this.AcquireReaderLock();
            try
            {
                // The enumerator walks a copy of the entries taken under the lock, so iterating
                // it while another thread writes does not touch the inner dictionary.
                return new List<KeyValuePair<TKey, TValue>>(this.dictionary).GetEnumerator();
            }
            finally
            {
                this.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the same snapshot enumerator as the generic overload.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
