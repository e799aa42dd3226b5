/*
 * Read-only indexed list of ListItem; Find reports success as a bool and returns the match through
 * an out parameter.
 */
using System.Collections.Generic;

namespace Norsavex.Windows.Forms {
    public interface IListItemCollection : IEnumerable<ListItem> {
        int Count { get; }

        ListItem this[int index] { get; }

        bool Find(object obj, out ListItem item);

        int IndexOf(ListItem item);
    }
}
