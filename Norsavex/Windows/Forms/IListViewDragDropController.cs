using System.Drawing;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Process reports whether a drag is being handled.
    /// </summary>
    public interface IListViewDragDropController {
        bool Process { get; }

        /// <summary>
        /// Sets the pin-point.
        /// </summary>
        /// <param name="pin">The pin.</param>
        void SetPinPoint(ListView source, Point pin);

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// Begin drag operations by holding <paramref name="point"/>.
        /// </summary>
        /// <param name="point">The point.</param>
        void DoDragDrop(Point point);

        /// <summary>
        /// Asks the target to continue the drag operation.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="qcdevent">The <see cref="System.Windows.Forms.QueryContinueDragEventArgs"/> instance containing the event data.</param>
        /// <see cref="System.Windows.Forms.Control.QueryContinueDrag"/>
        void QueryContinueDrag(ListView target, QueryContinueDragEventArgs qcdevent);

        /// <summary>
        /// Occurs when a dragged control moves over a control's boundaries.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="drgevent">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        /// <see cref="System.Windows.Forms.Control.DragOver"/>
        void DragOver(ListView target, DragEventArgs drgevent);

        /// <summary>
        /// Occurs when an object is dragged into the control's boundaries.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="drgevent">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        /// <seealso cref="System.Windows.Forms.Control.DragDrop"/>
        void DragDrop(ListView target, DragEventArgs drgevent);
    }
}
