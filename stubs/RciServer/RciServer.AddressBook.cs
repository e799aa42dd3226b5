// RciServer: the ID server's presence answers for the client's address book (which watched
// IDs are online).
using System.Collections.Generic;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.Stubs
{
    partial class RciServer
    {
        /// <summary>
        /// Presence of watched address book IDs: the remote machine and every client that has
        /// registered since the stand-in started are online, any other ID is offline.
        /// </summary>
        private IEnumerable<Message> Watch(WatchContacts watch)
        {
            if (!watch.Added)
                yield break;
            foreach (var id in watch.Ids)
            {
                bool online;
                lock (sync)
                    online = id == RemoteId || sessionPasswords.ContainsKey(id);
                yield return new ContactPresence(id, online);
            }
        }
    }
}
