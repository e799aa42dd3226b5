/*
 * Combines several connection providers into one property connection whose value is an array of
 * each provider's current value, in provider order. Reading Value refreshes the array from every
 * source; the connection is read-only and has no path or enumerable connection. The first
 * subscriber to ValueChanged makes every Connector listen to its source's ValueChanged and, when
 * the source value is an enumerable connection, to that connection's list events. The last
 * unsubscriber undoes this, and any of these source events raises the combined ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norsavex.ComponentModel {
    internal sealed class MultiBindingConnectionProvider : IConnectionProvider {
        private readonly Connection property;

        public MultiBindingConnectionProvider(IList<IConnectionProvider> providers) {
            this.property = new Connection(providers);
        }

        #region IConnection Membri di

        public string Path {
            get {
                return null;
            }
        }

        /// <summary>
        /// Returns the same Connection instance created in the constructor every time.
        /// </summary>
        public IPropertyConnection GetPropertyConnection() {
            return this.property;
        }

        public IEnumerablePropertyConnection GetEnumerableConnection() {
            return null;
        }

        public void Refresh() {
            this.property.Refresh();
        }
        #endregion

        private sealed class Connection : IPropertyConnection {
            /// <summary>
            /// Value returns this same array each time, refilled in place, so a caller holding it
            /// sees later refreshes.
            /// </summary>
            private readonly Object[] value;
            private readonly Connector[] connectors;
            private EventHandler valueChanged;

            public Connection(IList<IConnectionProvider> providers) {
                // Each provider's property connection is taken once here; providers added to the
                // list afterwards are not seen.
                Int32 count = providers.Count;
                this.connectors = new Connector[count];
                this.value = new Object[count];
                for (Int32 i = 0; i < count; i++) {
                    this.connectors[i] = new Connector(providers[i], this);
                }
            }

            public void Refresh() {
                Int32 count = this.value.Length;
                for (Int32 i = 0; i < count; i++) {
                    this.value[i] = this.connectors[i].Value;
                }
            }

            /// <summary>
            /// Called only when the handler list changes between empty and non-empty, so sources
            /// are subscribed at most once.
            /// </summary>
            private void WireConnectorEvents(Boolean wire) {
                if (wire) {
                    foreach (Connector connector in this.connectors) {
                        connector.Bind();
                    }
                }
                else {
                    foreach (Connector connector in this.connectors) {
                        connector.Unbind();
                    }
                }
            }

            private void OnValueChanged(EventArgs e) {
                // The delegate is copied first, so a handler removed concurrently cannot turn the
                // invoked reference into null.
                var eh = this.valueChanged;
                if (eh != null) {
                    eh(this, e);
                }
            }

            public Object Value {
                get {
                    this.Refresh();
                    return this.value;
                }
                set {
                    // Writes are rejected; the combined value comes only from the sources.
                    throw new NotSupportedException();
                }
            }

            public PropertyDescriptor Property {
                get {
                    // There is no single underlying property, so Property throws.
                    throw new NotSupportedException();
                }
            }

            public event EventHandler ValueChanged {
                add {
                    // Wiring happens before the first handler is added, and unwiring after the
                    // last is removed, so sources hold no handler while nobody is listening.
                    if (this.valueChanged == null) {
                        this.WireConnectorEvents(true);
                    }
                    this.valueChanged += value;
                }
                remove {
                    this.valueChanged -= value;
                    if (this.valueChanged == null) {
                        this.WireConnectorEvents(false);
                    }
                }
            }

            private sealed class Connector {
                private readonly Connection owner;
                /// <summary>
                /// The single-source connection; Value returns what it currently holds.
                /// </summary>
                private readonly IPropertyConnection value;
                /// <summary>
                /// Set when the source's current value is itself an enumerable connection, so
                /// changes inside a bound list also raise the owner's ValueChanged.
                /// </summary>
                private IEnumerablePropertyConnection enumerablePropertyConnection;
                private Boolean bound;

                public Connector(IConnectionProvider provider, Connection owner) {
                    this.owner = owner;
                    this.value = provider.GetPropertyConnection();
                    // Run before Bind, so bound is false and no list events are wired yet.
                    this.EnumerablePropertyConnection = this.Value as IEnumerablePropertyConnection;
                }

                public Object Value {
                    get {
                        return this.value.Value;
                    }
                }

                private IEnumerablePropertyConnection EnumerablePropertyConnection {
                    get {
                        return this.enumerablePropertyConnection;
                    }
                    set {
                        // Setting the same connection does nothing; otherwise the list handlers
                        // move from the old connection to the new one, but only while bound.
                        if (Object.Equals(this.enumerablePropertyConnection, value)) {
                            return;
                        }

                        this.WireEnumerableConnectionEvents(false);
                        this.enumerablePropertyConnection = value;
                        this.WireEnumerableConnectionEvents(true);
                    }
                }

                public void Bind() {
                    this.value.ValueChanged += this.PropertyValueChanged;
                    // bound must be true before wiring list events, because the wiring step
                    // checks it.
                    this.bound = true;
                    this.WireEnumerableConnectionEvents(true);
                }

                public void Unbind() {
                    // List events are unwired first, while bound is still true.
                    this.WireEnumerableConnectionEvents(false);
                    this.bound = false;
                    this.value.ValueChanged -= this.PropertyValueChanged;
                }

                private void WireEnumerableConnectionEvents(Boolean wire) {
                    IEnumerablePropertyConnection connection = this.EnumerablePropertyConnection;
                    if (connection == null || !this.bound) {
                        return;
                    }

                    if (wire) {
                        connection.ListItemChanged += this.PropertyListItemChanged;
                        connection.ListChanged += this.PropertyListChanged;
                    }
                    else {
                        connection.ListItemChanged -= this.PropertyListItemChanged;
                        connection.ListChanged -= this.PropertyListChanged;
                    }
                }

                private void PropertyValueChanged(Object sender, EventArgs e) {
                    // The source value may now be a different list, so the list subscription is
                    // swapped before the owner is notified.
                    this.EnumerablePropertyConnection = this.Value as IEnumerablePropertyConnection;
                    this.owner.OnValueChanged(EventArgs.Empty);
                }

                /// <summary>
                /// Item changes and list changes both become a plain ValueChanged on the owner.
                /// </summary>
                private void PropertyListItemChanged(Object sender, CollectionItemChangedEventArgs e) {
                    this.owner.OnValueChanged(EventArgs.Empty);
                }

                private void PropertyListChanged(Object sender, ObservableEnumerableChangedEventArgs e) {
                    this.owner.OnValueChanged(EventArgs.Empty);
                }


            }

        }


    }
}
