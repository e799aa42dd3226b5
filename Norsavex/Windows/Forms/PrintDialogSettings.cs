/*
 * Carries the options the print dialog reads: whether it may offer printing the selection, the
 * current page or a page range, and a page count. The parameterless constructor leaves every flag
 * false and PageCount at 0.
 */
namespace Norsavex.Windows.Forms
{
    public sealed class PrintDialogSettings
    {
        public PrintDialogSettings()
        {
        }

        /// <summary>
        /// Only allowPrintSelection must be given; the rest default to false and 0.
        /// </summary>
        public PrintDialogSettings(bool allowPrintSelection, bool allowPrintCurrent = false, bool allowPrintRange = false, int pageCount = 0)
        {
            this.AllowPrintSelection = allowPrintSelection;
            this.AllowPrintCurrent = allowPrintCurrent;
            this.AllowPrintRange = allowPrintRange;
            this.PageCount = pageCount;
        }

        public bool AllowPrintSelection { get; set; }
        public bool AllowPrintCurrent { get; set; }
        public bool AllowPrintRange { get; set; }
        public int PageCount { get; set; }
    }
}
