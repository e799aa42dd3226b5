/*
 * Describes list view columns and the small value types used to build them. ListViewColumn holds a
 * column's member, caption, alignments and optional formatter, sorter, filter and renderer. It
 * raises CaptionChanged and WidthChanged through Entity event keys. A nested helper keeps the
 * width as a pixel value clamped to 75–750; for an em-based prototype it also keeps an em width,
 * which becomes pixels once an em-size converter is assigned. GetItemsResult carries one fetched
 * page, ListViewColumnStyle and ListViewColumnWidth are immutable prototype inputs, and an
 * extension prepares a command controller.
 */
namespace Norsavex.Windows.Forms {
    using System;
    using System.ComponentModel;
    using Norsavex.ComponentModel;

    public sealed class ListViewColumn : Entity, IFormatter {
        /// <summary>
        /// Bounds that CoerceWidthValue applies to every pixel width; DefaultWidth is used whenever
        /// no pixel width is supplied.
        /// </summary>
        private const int MinWidth = 75;
        private const int MaxWidth = 750;
        private const int DefaultWidth = 150;
        private static readonly EventKey CaptionChangedKey = new EventKey("CaptionChanged");
        private static readonly EventKey WidthChangedKey = new EventKey("WidthChanged");
        private string caption;
        private readonly WidthImpl width;
        /// <summary>
        /// Set only by the prototype constructor; Match compares against it, so columns built by
        /// the other constructors match only a null prototype.
        /// </summary>
        private readonly ListViewColumnPrototype prototype;

        public ListViewColumn() {
            // No pixel width is given, so the column starts at DefaultWidth (150) with no em
            // width.
            this.width = new WidthImpl(this, null, null);
        }

        public ListViewColumn(string member, string caption, int width = ListViewColumnWidth.ListViewColumnWidthDefault, System.Drawing.ContentAlignment headerAlignment = System.Drawing.ContentAlignment.MiddleLeft, System.Drawing.ContentAlignment alignment = System.Drawing.ContentAlignment.MiddleLeft, IFormatter formatter = null, ISortable sortable = null, IFilterable filterable = null, IListViewColumnRenderer renderer = null) {
            this.Member = member;
            this.caption = caption;
            // The width is clamped on construction, e.g. 40 is stored as 75.
            this.width = new WidthImpl(this, width, null);
            this.HeaderAlignment = headerAlignment;
            this.Alignment = alignment;
            this.Formatter = formatter;
            this.Sortable = sortable;
            this.Filterable = filterable;
            this.Renderer = renderer;
        }

        public ListViewColumn(ListViewColumnPrototype prototype) {
            this.prototype = prototype ?? throw new ArgumentNullException(nameof(prototype));

            var s = prototype.Style;
            this.Member = prototype.Member;
            this.caption = prototype.Caption;
            var w = prototype.Width;
            // An em-sized prototype keeps its em width and starts at 150 pixels until
            // AssignEmSizeConverter converts it; a pixel-sized one is clamped to 75–750.
            this.width = w.InEmSize ? new WidthImpl(this, null, w.WidthInEm) : new WidthImpl(this, w.WidthInPixel, null);
            this.HeaderAlignment = s.HeaderAlignment;
            this.Alignment = s.Alignment;
            this.Formatter = s.Formatter;
            this.Sortable = prototype.Sortable;
            this.Filterable = prototype.Filterable;
            this.Renderer = prototype.Renderer;
        }

        public string Member {
            get;
            set;
        }

        public string Caption {
            get { return this.caption; }
            set {
                // An equal caption under a current-culture comparison is ignored, so
                // CaptionChanged fires only on a real change.
                if (string.Equals(value, caption, StringComparison.CurrentCulture)) {
                    return;
                }

                this.caption = value;
                this.OnCaptionChanged(EventArgs.Empty);
            }
        }

        [TypeConverter(typeof(ListViewWidthTypeConverter))]
        public int Width {
            get { return this.width.WidthInPixel; }
            // The setter clamps to 75–750, discards any pending em width, and raises WidthChanged
            // only when the clamped value differs from the current one.
            set { this.width.WidthInPixel = value; }
        }

        public float WidthInEm {
            // Derived from the current pixel width on each read, not from the em width the column
            // was built with.
            get { return this.width.WidthInEm; }
        }

        public System.Drawing.ContentAlignment HeaderAlignment {
            get;
            set;
        }

        public System.Drawing.ContentAlignment Alignment {
            get;
            set;
        }

        public ISortable Sortable {
            get;
            set;
        }

        public IFilterable Filterable {
            get;
            set;
        }

        public IFormatter Formatter {
            get;
            set;
        }

        public IListViewColumnRenderer Renderer {
            get;
            set;
        }

        public string Format(object obj) {
            // Falls back to the column itself, whose explicit IFormatter.Format returns ToString
            // or an empty string for null.
            return (this.Formatter ?? this).Format(obj);
        }

        public void ApplySort() {
            this.Sortable?.Sort();
        }

        public bool Match(ListViewColumnPrototype p) {
            return object.Equals(this.prototype, p);
        }

        public void AssignEmSizeConverter(IEmSizeConverter converter) {
            // When the column holds an em width, this may change Width and raise WidthChanged.
            this.width.Converter = converter;
        }

        private void OnCaptionChanged(EventArgs e) {
            this.Invoke(CaptionChangedKey, e);
        }

        private void OnWidthChanged(EventArgs e) {
            this.Invoke(WidthChangedKey, e);
        }

        public event EventHandler CaptionChanged {
            add => this.AddHandler(CaptionChangedKey, value);
            remove => this.RemoveHandler(CaptionChangedKey, value);
        }

        public event EventHandler WidthChanged {
            add => this.AddHandler(WidthChangedKey, value);
            remove => this.RemoveHandler(WidthChangedKey, value);
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IFormatter reference, as Format does
        /// with this.
        /// </summary>
        string IFormatter.Format(object obj) {
            return obj?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Clamps into [MinWidth, MaxWidth], e.g. 40 becomes 75, 900 becomes 750 and 200 stays 200.
        /// </summary>
        internal static int CoerceWidthValue(int value) {
            if (value < MinWidth) {
                return MinWidth;
            }

            if (value > MaxWidth) {
                return MaxWidth;
            }

            return value;
        }

        /// <summary>
        /// Keeps the pixel width authoritative; widthInEm is a pending em width that survives only
        /// until the pixel width is set directly.
        /// </summary>
        private class WidthImpl {
            private readonly ListViewColumn owner;
            private int widthInPixel;
            private float? widthInEm;
            private IEmSizeConverter converter;

            public WidthImpl(ListViewColumn owner, int? widthInPixel, float? widthInEm) {
                this.owner = owner;
                this.widthInPixel = CoerceWidthValue(widthInPixel ?? DefaultWidth);
                this.widthInEm = widthInEm;
            }

            public int WidthInPixel {
                get { return this.widthInPixel; }
                set {
                    value = CoerceWidthValue(value);

                    if (this.widthInPixel != value) {
                        this.widthInPixel = value;
                        // A direct pixel assignment drops the em width, so later converter changes
                        // no longer recompute from it.
                        this.widthInEm = null;
                        this.owner.OnWidthChanged(EventArgs.Empty);
                    }
                }
            }

            public float WidthInEm {
                get {
                    IEmSizeConverter cnv = this.Converter;
                    // Without a converter, the em width is computed against the system icon title
                    // font.
                    return cnv == null ? EmSizeConverterImpl.ToEm(System.Drawing.SystemFonts.IconTitleFont, this.WidthInPixel) : cnv.ToEm(this.WidthInPixel);
                }
            }

            public IEmSizeConverter Converter {
                get { return this.converter; }
                set {
                    // Reassigning the same converter returns early, so no recomputation or event
                    // happens.
                    if (object.Equals(this.converter, value)) {
                        return;
                    }
                    this.converter = value;
                    // The em width is saved and restored around the assignment because the
                    // WidthInPixel setter clears it; keeping it lets a later converter change
                    // recompute from the original em width.
                    float? em = this.widthInEm;
                    this.WidthInPixel = this.CalculateWidthInPixel();
                    this.widthInEm = em;
                }
            }

            private int CalculateWidthInPixel() {
                IEmSizeConverter cnv = this.Converter;
                // With no em width or no converter, the current pixel width is returned, so the
                // setter sees no change; otherwise, if cnv.ToPixel(10) gives 120, Width becomes
                // 120.
                return this.widthInEm == null || cnv == null ? this.WidthInPixel : cnv.ToPixel(this.widthInEm.Value);
            }
        }
    }

    public static class Extensions {
        /// <summary>
        /// Fetches the controller for key and sets its ready flag and handler, passing a null
        /// action through as is; param is applied only when non-null, so null leaves any earlier
        /// parameter in place.
        /// </summary>
        public static ICommandController InitCommandController(this ICommandControllerManager ccm, CommandKey key, Action<object> action = null, bool ready = false, object param = null) {
            var command = ccm[key];
            command.IsReady = ready;
            command.SetHandler(action);

            if (param != null) {
                command.SetParameter(param);
            }

            return command;
        }
    }

    /// <summary>
    /// One fetched page: Items begin at position Offset among Total items, and VirtualItemsProvider
    /// treats a Total that differs from its count as a reason to rebuild its frames.
    /// </summary>
    public struct GetItemsResult {
        private readonly int total;
        private readonly int offset;
        private readonly object[] items;

        public GetItemsResult(int offset, int total, object[] items) {
            this.offset = offset;
            this.total = total;
            this.items = items;
        }

        public int Offset {
            get {
                return this.offset;
            }
        }

        public int Total {
            get {
                return this.total;
            }
        }

        public object[] Items {
            get {
                return this.items;
            }
        }
    }

    public struct ListViewColumnStyle {
        public static readonly ListViewColumnStyle Default = new ListViewColumnStyle(System.Drawing.ContentAlignment.MiddleLeft, System.Drawing.ContentAlignment.MiddleLeft, null);
        private readonly System.Drawing.ContentAlignment headerAlignment;
        private readonly System.Drawing.ContentAlignment alignment;
        private readonly IFormatter formatter;

        public ListViewColumnStyle(System.Drawing.ContentAlignment headerAlignment = System.Drawing.ContentAlignment.MiddleLeft, System.Drawing.ContentAlignment alignment = System.Drawing.ContentAlignment.MiddleLeft, IFormatter formatter = null) {
            this.headerAlignment = headerAlignment;
            this.alignment = alignment;
            this.formatter = formatter;
        }

        public System.Drawing.ContentAlignment HeaderAlignment {
            get { return this.headerAlignment; }
        }

        public System.Drawing.ContentAlignment Alignment {
            get { return this.alignment; }
        }

        public IFormatter Formatter {
            get { return this.formatter; }
        }
    }

    /// <summary>
    /// Holds either a pixel or an em width; InEmSize tells which field is meaningful, and the other
    /// is 0.
    /// </summary>
    public struct ListViewColumnWidth {
        public const int ListViewColumnWidthDefault = 150;
        public static readonly ListViewColumnWidth Default = new ListViewColumnWidth(ListViewColumnWidthDefault);
        private readonly SizeType sizeType;
        private readonly int widthInPixel;
        private readonly float widthInEm;

        public ListViewColumnWidth(int widthInPixel) : this(SizeType.Pixel, widthInPixel, 0) {
        }

        public ListViewColumnWidth(float widthInEm) : this(SizeType.Em, 0, widthInEm) {
        }

        private ListViewColumnWidth(SizeType sizeType, int widthInPixel, float widthInEm) {
            this.sizeType = sizeType;
            this.widthInPixel = widthInPixel;
            this.widthInEm = widthInEm;
        }

        public bool InEmSize {
            get { return this.sizeType == SizeType.Em; }
        }

        public int WidthInPixel {
            get { return this.widthInPixel; }
        }

        public float WidthInEm {
            get { return this.widthInEm; }
        }

        private enum SizeType {
            Em,
            Pixel
        }
    }
}
