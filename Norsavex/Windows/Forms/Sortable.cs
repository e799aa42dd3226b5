namespace Norsavex.Windows.Forms {
    using ComponentModel;
    using System;

    /// <summary>
    /// Represents an object that has sort order.
    /// </summary>
    public class Sortable : Entity, ISortable {
        /// <summary>
        /// Represents the default value of the sort order.
        /// </summary>
        private const SortOrder DefaultSort = SortOrder.None;

        /// <summary>
        /// Holds the sort order of this object.
        /// </summary>
        private SortOrder order;

        /// <summary>
        /// Initializes a new instance of the <see cref="Sortable" /> class.
        /// </summary>
        public Sortable() { order = DefaultSort; }

        /// <summary>
        /// Raises the <see cref="QueryOrder" /> event.
        /// </summary>
        /// <param name="e">An <see cref="SortOrderEventArgs" /> that holds the event data.</param>
        private void OnQueryOrder(SortOrderEventArgs e) { Invoke (QueryOrderKey, e); }

        /// <summary>
        /// Occurs when a caller wants to retrive the current item sort order.
        /// </summary>
        public event EventHandler<SortOrderEventArgs> QueryOrder {
            add { AddHandler (QueryOrderKey, value); }

            remove { RemoveHandler (QueryOrderKey, value); }
        }

        /// <summary>
        /// Gets or sets the current sort order.
        /// </summary>
        /// <value>The current sort order.</value>
        public SortOrder Order {
            get { return order; }

            set {
                // Returning early on an equal value means setting the same order raises no event
                // and skips validation.
                if (order == value)
                    return;

                // Values outside the declared enum members are rejected before assignment.
                if (!Enum.IsDefined (typeof (SortOrder), value))
                    throw new System.ComponentModel.InvalidEnumArgumentException (nameof (value), (int) value, typeof (SortOrder));

                order = value;
                Invoke (OrderChangedKey, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sorts this instance.
        /// </summary>
        public void Sort() {
            // Handlers receive the current order and may replace it in the args; with no handler
            // the order stays unchanged.
            var e = new SortOrderEventArgs (Order);
            OnQueryOrder (e);

            // Goes through the setter, so OrderChanged fires only when a handler changed the
            // order.
            Order = e.Order;
        }

        /// <summary>
        /// Occurs when the sort order is changed.
        /// </summary>
        public event EventHandler OrderChanged {
            add { AddHandler (OrderChangedKey, value); }

            remove { RemoveHandler (OrderChangedKey, value); }
        }

        /// <summary>
        /// Represents a key to the <see cref="OrderChanged" /> event.
        /// </summary>
        private static readonly EventKey OrderChangedKey = new EventKey ("OrderChanged");

        /// <summary>
        /// Represents a key to the <see cref="QueryOrder" /> event.
        /// </summary>
        private static readonly EventKey QueryOrderKey = new EventKey ("QueryOrder");
    }
}
