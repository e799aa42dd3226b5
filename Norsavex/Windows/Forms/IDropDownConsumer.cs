/*
 * Notified when a drop-down closes; it receives an untyped cookie object.
 */
namespace Norsavex.Windows.Forms {
    public interface IDropDownConsumer {
        void NotifyClose(object cookie);
    }
}
