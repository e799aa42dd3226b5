using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows.Forms;
using Norsavex.Windows.Forms;

namespace Norsavex.Drawing.Printing
{
    /// <summary>
    /// One installed printer with the job settings chosen for it. The printer and its device
    /// settings (copies, collation, output file) come from System.Drawing.Printing.PrinterSettings.
    /// </summary>
    public sealed class PrintQueue
    {
        private PrinterSettings settings;
        private string printFileName;

        public PrintQueue(string printerName)
        {
            if (printerName == null) { throw new ArgumentNullException("printerName"); }
            this.settings = CreateSettings(printerName);
        }

        public string PrinterName { get { return settings.PrinterName; } }
        // PrinterSettings does not report the driver, location or comment of a printer.
        public string DriverName { get { return string.Empty; } }
        public string Location { get { return string.Empty; } }
        public string Comment { get { return string.Empty; } }
        public int Status { get { return (int)(settings.IsValid ? PrinterStatus.Ready : PrinterStatus.NotAvailable); } }
        public int JobCount { get { return 0; } }
        public bool IsValid { get { return settings.IsValid; } }

        public string PrintFileName
        {
            get { return printFileName; }
            set
            {
                printFileName = value;
                // PrinterSettings rejects an empty name.
                if (!string.IsNullOrEmpty(value)) { settings.PrintFileName = value; }
            }
        }

        public bool PrintToFile
        {
            get { return settings.PrintToFile; }
            set { settings.PrintToFile = value; }
        }

        /// <summary>
        /// The pages to print in Range mode.
        /// </summary>
        public IEnumerable<Range> PrintPages { get; set; }

        /// <summary>
        /// At least one copy; PrinterSettings rejects fewer.
        /// </summary>
        public int CopyCount
        {
            get { return settings.Copies; }
            set { settings.Copies = (short)Math.Max(1, Math.Min(value, short.MaxValue)); }
        }

        public bool Collate
        {
            get { return settings.Collate; }
            set { settings.Collate = value; }
        }

        public PrintPage PrintPage
        {
            get
            {
                switch (settings.PrintRange)
                {
                    case PrintRange.Selection: return PrintPage.Selection;
                    case PrintRange.CurrentPage: return PrintPage.Current;
                    case PrintRange.SomePages: return PrintPage.Range;
                    default: return PrintPage.All;
                }
            }
            set
            {
                switch (value)
                {
                    case PrintPage.Selection: settings.PrintRange = PrintRange.Selection; break;
                    case PrintPage.Current: settings.PrintRange = PrintRange.CurrentPage; break;
                    case PrintPage.Range: settings.PrintRange = PrintRange.SomePages; break;
                    default: settings.PrintRange = PrintRange.AllPages; break;
                }
            }
        }

        /// <summary>
        /// Shows the page and printer setup of this printer; true when it closes with OK.
        /// </summary>
        public bool Edit(IWin32Window window)
        {
            using (var dialog = new PageSetupDialog())
            {
                dialog.PrinterSettings = settings;
                dialog.PageSettings = settings.DefaultPageSettings;
                return dialog.ShowDialog(window) == DialogResult.OK;
            }
        }

        /// <summary>
        /// Drops the device settings (copies, collation, paper) back to the printer's defaults.
        /// The page choice and the output file are job settings and stay.
        /// </summary>
        public void ResetDeviceMode()
        {
            var page = PrintPage;
            var toFile = PrintToFile;
            settings = CreateSettings(settings.PrinterName);
            PrintPage = page;
            PrintToFile = toFile;
            PrintFileName = printFileName;
        }

        private static PrinterSettings CreateSettings(string printerName)
        {
            return new PrinterSettings() { PrinterName = printerName };
        }
    }
}
