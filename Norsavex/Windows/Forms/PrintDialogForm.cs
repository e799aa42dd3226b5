/*
 * Shows a modal printer-selection dialog and returns the PrintQueue the user picks.
 * PrintDialogForm builds a DataContext that wraps each installed printer in a
 * PrintQueueDataContext and preselects the default printer, and the form binds to that context
 * when it loads. Each PrintQueueDataContext forwards its settings to the underlying PrintQueue
 * through Accessor pairs and raises property-change notifications, including derived ones such as
 * CanCollate and CollateImage, so bound controls stay in step. The Ok and Properties commands are
 * ready only while a valid queue is selected, and TryGetPrintQueue returns the selected queue only
 * when the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Drawing.Printing;
using static Norsavex.NativeMethods;

namespace Norsavex.Windows.Forms
{
    using static Comparand;
    using static DialogCommands;
    using static TypeExtensions;

    public sealed class PrintDialogForm : FormBase
    {
        #region Private Data

        /// <summary>
        /// Adapts one PrintQueue for binding: reads go straight to the queue, and setters hand
        /// CompareExchange the accessor, a comparer and the matching cached event args. Logic that
        /// depends on a change runs only when CompareExchange returns true.
        /// </summary>
        private sealed class PrintQueueDataContext : NotifyPropertyChangedImpl
        {
            private readonly Accessor<string> printFileName;
            private readonly Accessor<bool> printToFile;
            private readonly Accessor<IEnumerable<Range>> printPages;
            private readonly Accessor<int> copyCount;
            private readonly Accessor<bool> collate;
            private readonly PrintQueue p;
            public PrintQueueDataContext(PrintQueue p)
            {
                this.p = p ?? throw new ArgumentNullException(nameof(p));

                // Each Accessor pairs a getter and a setter over the wrapped queue, so
                // CompareExchange reads and writes the queue itself and no copy of these values is
                // kept in this class.
                printFileName = new Accessor<string>(() => this.p.PrintFileName, v => this.p.PrintFileName = v);
                printToFile = new Accessor<bool>(() => this.p.PrintToFile, v => this.p.PrintToFile = v);
                printPages = new Accessor<IEnumerable<Range>>(() => this.p.PrintPages, v => this.p.PrintPages = v);
                copyCount = new Accessor<int>(() => this.p.CopyCount, v => this.p.CopyCount = v);
                collate = new Accessor<bool>(() => this.p.Collate, v => this.p.Collate = v);
            }

            public PrintQueue DataObject => this.p;
            public bool IsValid => p.IsValid;

            #region PrintQueue Properties

            public string PrinterName => p.PrinterName;
            /// <summary>
            /// Fills SR.PrinterStatus with the localized status text and the queue's job count; the
            /// raw status value is cast to PrinterStatus before it is looked up.
            /// </summary>
            public string Status => StringExtensions.Fmt(SR.PrinterStatus, StatusToString((PrinterStatus)p.Status), p.JobCount);
            public string DriverName => p.DriverName;
            public string Location => p.Location;
            public string Comment => p.Comment;

            #endregion PrintQueue Properties

            #region PrintDialogForm Data Source Properties

            public string PrintFileName
            {
                get => printFileName.Value;
                set => CompareExchange(printFileName, value, Compare, PrintFileNameChangedEventArgs);
            }

            public bool PrintToFile
            {
                get => printToFile.Value;
                set => CompareExchange(printToFile, value, Compare, PrintToFileChangedEventArgs);
            }

            public bool IsPrintPageAll
            {
                get => p.PrintPage == PrintPage.All;
                // Only a true value acts, the same as in the three sibling flags, and setting
                // false is ignored. A flag goes false only when another page kind is chosen, so
                // the four Is* properties always mirror the single p.PrintPage value.
                set
                {
                    if (value)
                        AssignPrintPage(PrintPage.All);
                }
            }

            public bool IsPrintPageCurrent
            {
                get => p.PrintPage == PrintPage.Current;
                set
                {
                    if (value)
                        AssignPrintPage(PrintPage.Current);
                }
            }

            public bool IsPrintPageRange
            {
                get => p.PrintPage == PrintPage.Range;
                set
                {
                    if (value)
                        AssignPrintPage(PrintPage.Range);
                }
            }

            public bool IsPrintPageSelection
            {
                get => p.PrintPage == PrintPage.Selection;
                set
                {
                    if (value)
                        AssignPrintPage(PrintPage.Selection);
                }
            }

            public IEnumerable<Range> PrintPages
            {
                get => printPages.Value;
                set
                {
                    // Switches to range printing only when a non-null list actually changed.
                    // AssignPrintPage clears PrintPages to null for other kinds, and a null value
                    // never triggers the switch here, so the two setters cannot call each other in
                    // a loop.
                    if (CompareExchange(printPages, value, ComparePrintPages, PrintPagesChangedEventArgs) && value != null)
                        IsPrintPageRange = true;
                }
            }

            public int CopyCount
            {
                get => copyCount.Value;
                set
                {
                    // CanCollate is captured before the change so a flip can be detected, for
                    // example CopyCount going from 2 to 1 turns CanCollate from true to false, and
                    // the XOR then raises its change event.
                    bool can = CanCollate;
                    if (CompareExchange(copyCount, value, Compare, CopyCountChangedEventArgs))
                    {
                        if (can ^ CanCollate)
                            OnPropertyChanged(CanCollateChangedEventArgs);

                        // With one copy or fewer, collation is forced off; if it was on, the
                        // Collate setter then raises both the Collate and the CollateImage
                        // changes.
                        if (!CanCollate)
                            Collate = false;
                    }
                }
            }

            public bool Collate
            {
                get => collate.Value;
                set
                {
                    // CollateImage is derived from Collate, so its change is announced with it.
                    if (CompareExchange(collate, value, Compare, CollateChangedEventArgs))
                        OnPropertyChanged(CollateImageChangedEventArgs);
                }
            }

            /// <summary>
            /// For example, a CopyCount of 2 allows collating, while 1 or 0 does not.
            /// </summary>
            public bool CanCollate => CopyCount > 1;

            public Image CollateImage => Collate ? CollateImg : UncollateImg;

            #endregion PrintDialogForm Data Source Properties

            #region Public Interface

            /// <summary>
            /// A true result from p.Edit means the queue's settings may have changed outside these
            /// setters, so every bound data-source property is announced again; on false nothing is
            /// raised.
            /// </summary>
            public void Edit(IWin32Window window)
            {
                if (p.Edit(window))
                {
                    OnPropertyChanged(PrintFileNameChangedEventArgs);
                    OnPropertyChanged(PrintToFileChangedEventArgs);
                    OnPropertyChanged(IsPrintPageAllChangedEventArgs);
                    OnPropertyChanged(IsPrintPageCurrentChangedEventArgs);
                    OnPropertyChanged(IsPrintPageRangeChangedEventArgs);
                    OnPropertyChanged(IsPrintPageSelectionChangedEventArgs);
                    OnPropertyChanged(PrintPagesChangedEventArgs);
                    OnPropertyChanged(CopyCountChangedEventArgs);
                    OnPropertyChanged(CollateChangedEventArgs);
                    OnPropertyChanged(CanCollateChangedEventArgs);
                    OnPropertyChanged(CollateImageChangedEventArgs);
                }
            }

            /// <summary>
            /// SetPrintQueue calls this on a newly selected queue before storing it.
            /// </summary>
            public void Reset() => p.ResetDeviceMode();

            public override string ToString() => p.PrinterName;

            #endregion Public Interface

            #region Implimentation

            /// <summary>
            /// Nothing happens when the kind is unchanged. Both event args are looked up before
            /// p.PrintPage is written, so an unlisted kind throws before any state changes, and the
            /// old kind's args still name the flag that is turning false. Example: Range to All
            /// looks up IsPrintPageRange and IsPrintPageAll, sets the kind, clears PrintPages, then
            /// raises both.
            /// </summary>
            private void AssignPrintPage(PrintPage value)
            {
                if (p.PrintPage == value)
                    return;

                var oldOE = GetPrintPageChangedEventArgsFor(p.PrintPage);
                var oe = GetPrintPageChangedEventArgsFor(value);

                p.PrintPage = value;

                if (value != PrintPage.Range)
                    PrintPages = null;

                OnPropertyChanged(oldOE);
                OnPropertyChanged(oe);
            }

            private static string StatusToString(PrinterStatus status)
            {
                switch (status)
                {
                    case PrinterStatus.Ready:
                        return SR.PrinterStatusReady;
                    case PrinterStatus.Paused:
                        return SR.PrinterStatusPaused;
                    case PrinterStatus.Error:
                        return SR.PrinterStatusError;
                    case PrinterStatus.PendingDeletion:
                        return SR.PrinterStatusPendingDeletion;
                    case PrinterStatus.PaperJam:
                        return SR.PrinterStatusPaperJam;
                    case PrinterStatus.PaperOut:
                        return SR.PrinterStatusPaperOut;
                    case PrinterStatus.ManualFeed:
                        return SR.PrinterStatusManualFeed;
                    case PrinterStatus.PaperProblem:
                        return SR.PrinterStatusPaperProblem;
                    case PrinterStatus.Offline:
                        return SR.PrinterStatusOffline;
                    case PrinterStatus.IOActive:
                        return SR.PrinterStatusIOActive;
                    case PrinterStatus.Busy:
                        return SR.PrinterStatusBusy;
                    case PrinterStatus.Printing:
                        return SR.PrinterStatusPrinting;
                    case PrinterStatus.OutputBinFull:
                        return SR.PrinterStatusOutputBinFull;
                    case PrinterStatus.NotAvailable:
                        return SR.PrinterStatusNotAvailable;
                    case PrinterStatus.Waiting:
                        return SR.PrinterStatusWaiting;
                    case PrinterStatus.Processing:
                        return SR.PrinterStatusProcessing;
                    case PrinterStatus.Initializing:
                        return SR.PrinterStatusInitializing;
                    case PrinterStatus.WarmingUp:
                        return SR.PrinterStatusWarmingUp;
                    case PrinterStatus.TonerLow:
                        return SR.PrinterStatusTonerLow;
                    case PrinterStatus.NoToner:
                        return SR.PrinterStatusNoToner;
                    case PrinterStatus.PagePunt:
                        return SR.PrinterStatusPagePunt;
                    case PrinterStatus.UserIntervention:
                        return SR.PrinterStatusUserIntervention;
                    case PrinterStatus.OutOfMemory:
                        return SR.PrinterStatusOutOfMemory;
                    case PrinterStatus.DoorOpen:
                        return SR.PrinterStatusDoorOpen;
                    // Any value not listed, such as one outside the named cases, falls back to the
                    // enum's own ToString text.
                    default:
                        return status.ToString();
                }
            }

            private static PropertyChangedEventArgs GetPrintPageChangedEventArgsFor(PrintPage printPage)
            {
                switch (printPage)
                {
                    case PrintPage.All:
                        return IsPrintPageAllChangedEventArgs;
                    case PrintPage.Selection:
                        return IsPrintPageSelectionChangedEventArgs;
                    case PrintPage.Current:
                        return IsPrintPageCurrentChangedEventArgs;
                    case PrintPage.Range:
                        return IsPrintPageRangeChangedEventArgs;
                    default:
                        // AssignPrintPage relies on this throw happening before it changes the
                        // queue.
                        throw new ArgumentOutOfRangeException(nameof(printPage));
                }
            }

            /// <summary>
            /// Each event args object is created once and reused for every notification about the
            /// same property.
            /// </summary>
            private static readonly PropertyChangedEventArgs PrintFileNameChangedEventArgs = new PropertyChangedEventArgs(nameof(PrintFileName));
            private static readonly PropertyChangedEventArgs PrintToFileChangedEventArgs = new PropertyChangedEventArgs(nameof(PrintToFile));
            private static readonly PropertyChangedEventArgs IsPrintPageAllChangedEventArgs = new PropertyChangedEventArgs(nameof(IsPrintPageAll));
            private static readonly PropertyChangedEventArgs IsPrintPageCurrentChangedEventArgs = new PropertyChangedEventArgs(nameof(IsPrintPageCurrent));
            private static readonly PropertyChangedEventArgs IsPrintPageRangeChangedEventArgs = new PropertyChangedEventArgs(nameof(IsPrintPageRange));
            private static readonly PropertyChangedEventArgs IsPrintPageSelectionChangedEventArgs = new PropertyChangedEventArgs(nameof(IsPrintPageSelection));
            private static readonly PropertyChangedEventArgs PrintPagesChangedEventArgs = new PropertyChangedEventArgs(nameof(PrintPages));
            private static readonly PropertyChangedEventArgs CopyCountChangedEventArgs = new PropertyChangedEventArgs(nameof(CopyCount));
            private static readonly PropertyChangedEventArgs CollateChangedEventArgs = new PropertyChangedEventArgs(nameof(Collate));
            private static readonly PropertyChangedEventArgs CanCollateChangedEventArgs = new PropertyChangedEventArgs(nameof(CanCollate));
            private static readonly PropertyChangedEventArgs CollateImageChangedEventArgs = new PropertyChangedEventArgs(nameof(CollateImage));
            /// <summary>
            /// Both images are loaded once from embedded resources and shared by all instances;
            /// CollateImage picks one of them from the Collate value.
            /// </summary>
            private static readonly Image CollateImg = typeof(PrintDialogForm).CreateImageFromResource("Dialogs.Collated.png");
            private static readonly Image UncollateImg = typeof(PrintDialogForm).CreateImageFromResource("Dialogs.Uncollated.png");

            /// <summary>
            /// Two nulls count as equal and one null as unequal. Otherwise the lists must have the
            /// same count and pairwise equal items in order: for example, [1-3, 5] against [1-3, 6]
            /// has counts of 2 and 2 but fails on the second pair.
            /// </summary>
            private static bool ComparePrintPages(IEnumerable<Range> pps1, IEnumerable<Range> pps2)
            {
                if (pps1 == null && pps2 == null)
                    return true;
                if (pps1 == null || pps2 == null)
                    return false;

                int count1 = pps1.Count();
                int count2 = pps2.Count();
                if (count1 == count2)
                {
                    var e1 = pps1.GetEnumerator();
                    var e2 = pps2.GetEnumerator();

                    // The counts match here, so both enumerators run out together and the loop
                    // checks every pair.
                    while (e1.MoveNext() && e2.MoveNext())
                    {
                        if (!e1.Current.Equals(e2.Current))
                            return false;
                    }

                    return true;
                }

                return false;
            }

            #endregion Implimentation
        }

        /// <summary>
        /// Holds the state for the whole dialog: one wrapper per printer, the selected wrapper, the
        /// page options taken from the settings, and the readiness of the Ok and Properties
        /// commands.
        /// </summary>
        private sealed class DataContext : NotifyPropertyChangedImpl
        {
            private readonly IServiceProvider serviceProvider;
            private readonly List<PrintQueueDataContext> printQueues;
            private PrintQueueDataContext printQueue;
            private readonly int pageCount;
            private readonly bool allowPrintSelection;
            private readonly bool allowPrintCurrent;
            private readonly bool allowPrintRange;
            private readonly Accessor<PrintQueueDataContext> printQueueAccessor;
            private readonly ICommandController okCommand;
            private readonly ICommandController propCommand;

            public DataContext(PrintDialogSettings settings, IServiceProvider serviceProvider)
            {
                this.serviceProvider = serviceProvider;
                this.printQueues = new List<PrintQueueDataContext>();

                // Installed printer names are compared with DefaultPrinter ignoring case under the
                // current culture to find the queue to preselect.
                string defPrinter = DefaultPrinter;
                foreach (string printerName in PrinterSettings.InstalledPrinters)
                {
                    var p = new PrintQueueDataContext(new PrintQueue(printerName));
                    if (string.Equals(defPrinter, printerName, StringComparison.CurrentCultureIgnoreCase))
                        printQueue = p;
                    printQueues.Add(p);
                }

                // A null settings object falls back to a default one, which leaves every Allow
                // flag false and PageCount at 0.
                var st = settings ?? new PrintDialogSettings();

                this.pageCount = st.PageCount;
                this.allowPrintSelection = st.AllowPrintSelection;
                this.allowPrintCurrent = st.AllowPrintCurrent;
                this.allowPrintRange = st.AllowPrintRange;

                // The accessor's setter is SetPrintQueue, so a selection made through the
                // PrintQueue property resets the newly chosen queue first.
                this.printQueueAccessor = new Accessor<PrintQueueDataContext>(() => this.printQueue, SetPrintQueue);

                var commandManager = serviceProvider.GetService<ICommandControllerManager>();

                // The Ok controller is only fetched for its readiness, while the Properties
                // command gets ShowProperties registered as its handler.
                okCommand = commandManager[Ok];
                propCommand = commandManager.SetHandler(PrinterCommands.Properties, ShowProperties);

                // This runs after both controllers are obtained, so the initial selection sets
                // their readiness.
                SetCommandState();
            }

            public IEnumerable<PrintQueueDataContext> PrintQueues => printQueues;

            public PrintQueueDataContext PrintQueue
            {
                get => printQueue;
                set
                {
                    // When the selection changes, command readiness is recomputed for the new
                    // queue.
                    if (CompareExchange(printQueueAccessor, value, Compare, PrintQueueChangedEventArgs))
                        SetCommandState();
                }
            }

            public int PageCount => this.pageCount;

            public bool AllowPrintSelection => this.allowPrintSelection;

            public bool AllowPrintCurrent => this.allowPrintCurrent;

            public bool AllowPrintRange => this.allowPrintRange;

            private void ShowProperties(object param)
            {
                // The owning window comes from the IWindowSite service, so the printer's
                // properties editor opens over this dialog. This works because SetCommandState
                // makes the command ready only while a valid queue is selected.
                var site = serviceProvider.GetService<IWindowSite>();

                printQueue.Edit(site.Window);
            }

            private void SetPrintQueue(PrintQueueDataContext v)
            {
                // The null-conditional call lets the selection be cleared without a reset.
                v?.Reset();
                printQueue = v;
            }

            private void SetCommandState()
            {
                // Ok and Properties both need a selected queue that reports itself valid; a
                // missing controller is skipped.
                var v = PrintQueue != null && PrintQueue.IsValid;
                if (okCommand != null)
                    okCommand.IsReady = v;
                if (propCommand != null)
                    propCommand.IsReady = v;
            }

            private static readonly PropertyChangedEventArgs PrintQueueChangedEventArgs = new PropertyChangedEventArgs(nameof(PrintQueue));
        }

        #endregion Private Data

        #region Public Interface

        private const string ResourceName = "PrintDialogForm.norsavex";

        private readonly DataContext dataContext;

        /// <summary>
        /// The layout comes from the embedded ResourceName resource, and the form passes itself to
        /// DataContext as the service provider that resolves commands and the window site.
        /// </summary>
        private PrintDialogForm(PrintDialogSettings settings) : base(new LayoutDataProvider(typeof(PrintDialogForm), ResourceName))
        {
            this.dataContext = new DataContext(settings, this);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The context is assigned before base.OnLoad runs, so bindings exist by the time the
            // base load logic proceeds.
            AssignContext(dataContext);
            base.OnLoad(e);
        }

        public static bool TryGetPrintQueue(IWin32Window parent, PrintDialogSettings settings, out PrintQueue printQueue)
        {
            printQueue = null;

            // The using block disposes the form, but the returned PrintQueue is the wrapped
            // object, taken out before disposal. Cancel, or OK with no selection, leaves the
            // result null.
            using (var d = new PrintDialogForm(settings))
                if (d.ShowDialog(parent) == DialogResult.OK && d.dataContext.PrintQueue != null)
                    printQueue = d.dataContext.PrintQueue.DataObject;

            // True exactly when a queue was returned.
            return printQueue != null;
        }

        #endregion Public Interface
    }
}
