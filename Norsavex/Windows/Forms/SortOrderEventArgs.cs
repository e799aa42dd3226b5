namespace Norsavex.Windows.Forms {
    using System;

    /// <summary>
    /// Represents an <see cref="EventArgs" /> that holds the sort order.
    /// </summary>
    public sealed class SortOrderEventArgs : EventArgs {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortOrderEventArgs" /> class.
        /// </summary>
        public SortOrderEventArgs() : this (SortOrder.None) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SortOrderEventArgs" /> class.
        /// </summary>
        /// <param name="order">The sort order.</param>
        public SortOrderEventArgs(SortOrder order) { Order = order; }

        /// <summary>
        /// Gets or sets the current sort order.
        /// </summary>
        /// <value>The current sort order.</value>
        public SortOrder Order { get; set; }
    }
}
