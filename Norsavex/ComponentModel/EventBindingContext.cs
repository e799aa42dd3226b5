/*
 * Connects events on target objects to handler methods, named by string, on a shared source
 * object. Each target gets a Storage that holds one Binding per event name, matched without regard
 * to case. Each Binding creates a delegate to the source method of that name and attaches it to
 * the target's event. Assigning a new source rebinds every existing Binding to it, and a null
 * source detaches the handlers but keeps the bindings, so a later source attaches them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Norsavex.ComponentModel {

    public sealed class EventBindingContext {
        /// <summary>
        /// One Storage per target, keyed by the target's Equals and GetHashCode; entries are never
        /// removed here, not even by UnbindAll.
        /// </summary>
        private readonly Dictionary<object, Storage> storages;
        private object source;

        public EventBindingContext() {
            this.storages = new Dictionary<object, Storage>();
        }

        public void AssignSource(object obj) {
            // object.Equals is used, so assigning an equal source causes no rebinding.
            if (Equals(obj, this.source)) {
                return;
            }

            this.source = obj;
            this.storages.Values.ForEach(s => s.AssignSource(obj));
        }

        public void Bind(object target, EventDescriptor @event, string handler) {
            // Get receives a factory that creates a Storage with the current source for this
            // target; an event name already bound in that Storage is left unchanged.
            this.storages.Get(target, o => new Storage(o, this.source)).Bind(@event, handler);
        }

        public void Bind(object target, string @event, string handler) {
            this.storages.Get(target, o => new Storage(o, this.source)).Bind(@event, handler);
        }

        /// <summary>
        /// Does nothing when the target has no Storage or the event is not bound.
        /// </summary>
        public void Unbind(object target, string @event) {
            Storage storage = this.storages.Get(target, null);
            if (storage != null) {
                storage.Unbind(@event);
            }
        }

        /// <summary>
        /// With no target, every Storage drops its bindings; the Storages themselves and the source
        /// remain.
        /// </summary>
        public void UnbindAll(object target = null) {
            if (target == null) {
                this.storages.Values.ForEach(s => s.UnbindAll());
            }
            else {
                Storage storage = this.storages.Get(target, null);
                if (storage != null) {
                    storage.UnbindAll();
                }
            }
        }

        private sealed class Storage {
            private readonly object target;
            private readonly BindingCollection bindings;
            private readonly EventDescriptorCollection events;
            private object source;

            public Storage(object target, object source) {
                if (target == null) {
                    throw new ArgumentNullException("target");
                }
                this.target = target;
                // Events are read once per target and used to resolve event names passed as
                // strings.
                this.events = TypeDescriptor.GetEvents(target);
                this.bindings = new BindingCollection();
                this.source = source;
            }

            public void AssignSource(object obj) {
                if (Equals(this.source, obj)) {
                    return;
                }

                this.source = obj;
                // Each Binding removes its old delegate and attaches one created on the new
                // source; a null source leaves them all detached.
                this.bindings.ForEach(b => b.Bind(obj));
            }

            public void Bind(EventDescriptor @event, string handler) {
                // Bindings are keyed by event name, so only the first handler given for an event
                // is kept.
                if (!this.bindings.Contains(@event.Name)) {
                    this.bindings.Add(this.target, @event, handler).Bind(this.source);
                }
            }

            public void Bind(string @event, string handler) {
                if (!this.bindings.Contains(@event)) {
                    // Lookup ignores case, and an unknown event name is skipped without error.
                    EventDescriptor descriptor = this.events.Find(@event, true);
                    if (descriptor != null) {
                        this.bindings.Add(this.target, descriptor, handler).Bind(this.source);
                    }
                }
            }

            public void Unbind(string @event) {
                Binding binding = this.bindings.Find(@event);
                if (binding != null) {
                    // The handler is detached before the Binding is dropped, so the target's event
                    // keeps no delegate to the source.
                    binding.Unbind();
                    this.bindings.Remove(binding);
                }
            }

            public void UnbindAll() {
                // Detaching comes before Clear; clearing first would leave delegates attached with
                // no Binding left to remove them.
                this.bindings.ForEach(b => b.Unbind());
                this.bindings.Clear();
            }

            private sealed class Binding {
                private readonly object target;
                private readonly EventDescriptor @event;
                private readonly string handlerName;
                private Delegate handler;

                public Binding(object target, EventDescriptor @event, string handlerName) {
                    // An empty handler name is rejected the same way as null.
                    if (string.IsNullOrEmpty(handlerName)) {
                        throw new ArgumentNullException("handlerName");
                    }
                    if (target == null) {
                        throw new ArgumentNullException("target");
                    }
                    if (@event == null) {
                        throw new ArgumentNullException("event");
                    }
                    this.target = target;
                    this.@event = @event;
                    this.handlerName = handlerName;
                }

                public string Name  {
                    get {
                        return this.@event.Name;
                    }
                }

                public void Bind(object source) {
                    // ignoreCase is true and throwOnBindFailure is false, so the method name is
                    // matched without case, and a missing or incompatible method yields null,
                    // leaving the event with no handler.
                    this.SetHandler(source == null ? null : Delegate.CreateDelegate(this.@event.EventType, source, this.handlerName, true, false));
                }

                public void Unbind() {
                    this.SetHandler(null);
                }

                /// <summary>
                /// The current delegate is always removed before the new one is stored, so each
                /// Binding has at most one delegate attached.
                /// </summary>
                private void SetHandler(Delegate @delegate) {
                    if (this.handler != null) {
                        this.@event.RemoveEventHandler(this.target, this.handler);
                    }
                    this.handler = @delegate;
                    if (this.handler != null) {
                        this.@event.AddEventHandler(this.target, this.handler);
                    }
                }

            }

            private sealed class BindingCollection : ICollection<Binding> {
                private readonly IDictionary<string, Binding> items;

                public BindingCollection() {
                    // Event names compare with invariant culture and ignore case, in line with the
                    // case-insensitive descriptor lookup in Storage.
                    this.items = new Dictionary<string, Binding>(StringComparer.InvariantCultureIgnoreCase);
                }

                public Binding Add(object target, EventDescriptor @event, string handlerName) {
                    var binding = new Binding(target, @event, handlerName);
                    this.Add(binding);
                    return binding;
                }

                public bool Contains(string eventName) {
                    return this.items.ContainsKey(eventName);
                }

                public Binding Find(string eventName) {
                    return this.items.Get(eventName, null);
                }

                public void Add(Binding item) {
                    // Dictionary.Add throws ArgumentException for a duplicate event name; Storage
                    // checks Contains before adding.
                    this.items.Add(item.Name, item);
                }

                public void Clear() {
                    this.items.Clear();
                }

                public bool Contains(Binding item) {
                    // Searches the values, so this is a linear scan rather than a key lookup.
                    return this.items.Values.Contains(item);
                }

                public void CopyTo(Binding[] array, int arrayIndex) {
                    this.items.Values.CopyTo(array, arrayIndex);
                }

                public int Count {
                    get { return this.items.Count; }
                }

                public bool IsReadOnly {
                    get { return false; }
                }

                public bool Remove(Binding item) {
                    // Removes by event name, so any Binding with the same name goes, not only this
                    // instance.
                    return this.items.Remove(item.Name);
                }

                public IEnumerator<Binding> GetEnumerator() {
                    return this.items.Values.GetEnumerator();
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
                    return this.GetEnumerator();
                }

            }

        }

    }

}
