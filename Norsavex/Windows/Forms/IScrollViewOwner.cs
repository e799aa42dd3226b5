/*
 * Scroll view owner; Scroll and NotifyScroll take ScrollTypes, which may name both axes.
 */
namespace Norsavex.Windows.Forms {
    public interface IScrollViewOwner {
        bool SelfScroll { get; }

        void Scroll(ScrollTypes type, int value);

        void NotifyScroll(ScrollTypes type);
    }
}
