/*
 * Progress bar values for rendering: range Min to Max, current Value, and AnimateProgress.
 */
namespace Norsavex.Windows.Forms {
    public interface IProgressBar {
        int Min { get; }
        int Max { get; }
        int Value { get; }
        int AnimateProgress { get; }
    }
}
