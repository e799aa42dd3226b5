/*
 * Choices for leaving a date box; NoChange equals AutoComplete, both 0.
 */
namespace Norsavex.Windows.Forms {
    public enum DateBoxActionOnLeave {
        AutoComplete,
        Clear,
        NoChange = AutoComplete
    }
}
