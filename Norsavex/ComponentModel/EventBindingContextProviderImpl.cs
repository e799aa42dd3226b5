/*
 * Provider that owns a new EventBindingContext, optionally gives it a starting source, and
 * forwards source assignment and the release of all event bindings to it.
 */
namespace Norsavex.ComponentModel {

    public sealed class EventBindingContextProviderImpl : IEventBindingContextProvider {
        private readonly EventBindingContext context;

        public EventBindingContextProviderImpl(object source = null) {
            this.context = new EventBindingContext();
            // A null source is skipped, so bindings made before AssignSource are recorded but stay
            // unattached.
            if (source != null) {
                this.AssignSource(source);
            }
        }

        public void AssignSource(object obj) {
            this.context.AssignSource(obj);
        }

        public void ReleaseAllBindings() {
            this.context.UnbindAll(null);
        }

        public EventBindingContext EventBindingContext => this.context;

    }

}
