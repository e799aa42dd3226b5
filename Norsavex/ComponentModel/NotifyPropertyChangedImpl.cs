using System;
using System.ComponentModel;

namespace Norsavex.ComponentModel {
    /// <summary>
    /// Entity that also reports property changes through INotifyPropertyChanged; the assigning
    /// helpers raise PropertyChanged only when the comparand says the value really changed.
    /// </summary>
    public abstract class NotifyPropertyChangedImpl : Entity, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e) {
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        protected bool CompareExchange<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand, PropertyChangedEventArgs e) {
            if (this.CompareExchange(ref location, value, comparand)) {
                this.RaisePropertyChanged(e);
                return true;
            }
            return false;
        }

        protected bool CompareExchange<TValue>(Accessor<TValue> accessor, TValue value, Func<TValue, TValue, bool> comparand, PropertyChangedEventArgs e) {
            if (this.CompareExchange(accessor, value, comparand)) {
                this.RaisePropertyChanged(e);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises PropertyChanged for the key (if it was made with notification); the key's own
        /// event is left to the caller.
        /// </summary>
        protected bool CompareExchange<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand, PropertyKey key) {
            if (this.CompareExchange(ref location, value, comparand)) {
                this.RaisePropertyChanged((PropertyChangedEventArgs)key);
                return true;
            }
            return false;
        }

        protected bool Set<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand) {
            return this.CompareExchange(ref location, value, comparand);
        }

        protected bool Set<TValue>(ref TValue location, TValue value, Func<TValue, TValue, bool> comparand, PropertyChangedEventArgs e) {
            return this.CompareExchange(ref location, value, comparand, e);
        }

        private void RaisePropertyChanged(PropertyChangedEventArgs e) {
            if (e != null) {
                this.OnPropertyChanged(e);
            }
        }
    }
}
