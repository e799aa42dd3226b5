/*
 * Connection dialog whose layout is loaded through a LayoutDataProvider for this type.
 */
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal sealed class ConnectionForm : FormBase {
        public ConnectionForm() : base(new LayoutDataProvider(typeof(ConnectionForm))) { }
    }
}
