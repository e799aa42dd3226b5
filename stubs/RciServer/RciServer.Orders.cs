// RciServer: the licence server's order desk. Licence orders are only recorded; the stand-in
// never issues a licence.
using System.Collections.Generic;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.Stubs
{
    partial class RciServer
    {
        private readonly List<KeyValuePair<int, OrderLicense>> orders = new List<KeyValuePair<int, OrderLicense>>();

        /// <summary>
        /// The licence orders received, with the ID of the client that sent each. The stand-in
        /// only keeps them: no licence is ever issued.
        /// </summary>
        public KeyValuePair<int, OrderLicense>[] Orders
        {
            get
            {
                lock (sync)
                    return orders.ToArray();
            }
        }

        private void Order(int clientId, OrderLicense order)
        {
            lock (sync)
                orders.Add(new KeyValuePair<int, OrderLicense>(clientId, order));
            log.WriteLine("order from " + clientId + ": " + order.Kind + " licence for " + order.Name);
        }
    }
}
