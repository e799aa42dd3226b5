/*
 * Holds a message form's settable caption and message; IMessageFormContextSite exposes such a
 * context read-only.
 */
using System.Resources;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    public interface IMessageFormContext {
        string Caption { get; set; }
        string Message { get; set; }
    }

    public interface IMessageFormContextSite {
        IMessageFormContext MessageFormContext { get; }
    }
}
