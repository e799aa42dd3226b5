/*
 * Receives the selected objects through NotifyChanged.
 */
using System.Collections.Generic;

namespace Norsavex.Windows.Forms
{
    public interface ISelectionConsumer
    {
        void NotifyChanged(IEnumerable<object> selected);
    }
}
