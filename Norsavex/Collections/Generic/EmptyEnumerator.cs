/*
 * Enumerator over nothing: MoveNext always returns false, Reset has nothing to undo, and reading
 * Current through either interface throws InvalidOperationException.
 */
using System.Collections;
using System.Collections.Generic;

namespace Norsavex.Collections.Generic {
    public struct EmptyEnumerator<TItem> : IEnumerator<TItem> {

        #region binding

        public TItem Current {
            get { throw new System.InvalidOperationException(); }
        }

        public void Dispose() {
        }

        object System.Collections.IEnumerator.Current {
            get { return this.Current; }
        }

        public bool MoveNext() {
            return false;
        }

        public void Reset() {
        }
        #endregion binding

    }
}
