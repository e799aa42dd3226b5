/*
 * Exposes a BindingContext through IBindingContextProvider, creating a new one when none is
 * passed, and forwards default-source assignment and the release of all bindings to that context.
 * The same context instance is returned for the provider's whole lifetime.
 */
namespace Norsavex.ComponentModel {

    public sealed class BindingContextProviderImpl : IBindingContextProvider {
        private readonly BindingContext bindingContext;

        public BindingContextProviderImpl(BindingContext bindingContext = null) {
            this.bindingContext = bindingContext ?? new BindingContext();
        }

        public object DefaultSource => bindingContext.DefaultSource;

        public void AssignDefaultSource(object source) {
            bindingContext.AssignDefaultSource(source);
        }

        public void ReleaseAllBindings() {
            bindingContext.UnbindAll(null, false);
        }

        public BindingContext BindingContext => bindingContext;

    }

}
