/*
 * Holds options as a StableObject, with calls to apply and update them.
 */
using Norsavex.ComponentModel;

namespace Norsavex.Windows.Forms {
    public interface IOptionable {
        StableObject Options { get; }

        void ApplyOptions();

        void UpdateOptions();
    }
}
