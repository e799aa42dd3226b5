/*
 * Supplies the system text brush and color for normal and disabled drawing, plus extension checks
 * that test a ScrollBars value for single flags or a flag combined with Force.
 */
namespace Norsavex.Windows.Forms {
    using System.Drawing;

    public static class ControlBrushes {
        public static Brush Default {
            get { return SystemBrushes.WindowText; }
        }

        public static Brush Disabled {
            get { return SystemBrushes.GrayText; }
        }
    }

    public static class Colors {
        public static Color Default {
            get { return SystemColors.WindowText; }
        }

        public static Color Disabled {
            get { return SystemColors.GrayText; }
        }
    }

    public static class ScrollBarsHelper {
        /// <summary>
        /// True only when both Vertical and Force are set, because HasFlag requires every bit of
        /// the combined mask.
        /// </summary>
        public static bool DisableNoVScroll(this ScrollBars value) {
            return value.HasFlag(ScrollBars.Vertical | ScrollBars.Force);
        }

        public static bool DisableNoHScroll(this ScrollBars value) {
            return value.HasFlag(ScrollBars.Horizontal | ScrollBars.Force);
        }

        /// <summary>
        /// Tests Force alone, so it is true whichever scroll direction accompanies it.
        /// </summary>
        public static bool DisableNoScroll(this ScrollBars value) {
            return value.HasFlag(ScrollBars.Force);
        }

        public static bool EnabledHScroll(this ScrollBars value) {
            return value.HasFlag(ScrollBars.Horizontal);
        }

        public static bool EnabledVScroll(this ScrollBars value) {
            return value.HasFlag(ScrollBars.Vertical);
        }
    }
}
