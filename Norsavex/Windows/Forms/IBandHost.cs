/*
 * Internal host that gives bands their Table and each band's index.
 */
using Norsavex.Windows.Forms;

namespace Norsavex.Windows.Forms {
    internal interface IBandHost {
        Table Table { get; }
        int IndexOf(Band band);
    }
}
