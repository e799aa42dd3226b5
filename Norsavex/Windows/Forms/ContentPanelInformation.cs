/*
 * Holds the collapse and minimum-size settings for a content panel, with defaults applied by three
 * constructors that differ in whether collapsing is allowed. Each setter routes through the
 * inherited CompareExchange with a comparand, and two setters also pass an event key. The key
 * passed by a setter is the same key that the matching event uses to store its handlers. A static
 * Default offers a fixed, read-only copy of the default values.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Provides cached information about a ContentPanel.
    /// </summary>
    public sealed class ContentPanelInformation : Norsavex.ComponentModel.Entity, IContentPanelInformation
    {
        #region Default Values
        /// <summary>
        /// Size is a struct, so it is declared static readonly because it cannot be a const.
        /// </summary>
        private static readonly Size MinimumSizeDefault = new Size(100, 100);
        private const bool CanCollapseDefault = true;
        private const int CollapsedSizeDefault = 0;
        private const int DistanceToCollapseDefault = 100;
        #endregion Default Values

        #region Fields
        private bool canCollapse;
        private int collapsedSize;
        private int distanceToCollapse;
        private Size minimumSize;
        #endregion Fields

        #region Constructor
        public ContentPanelInformation()
        {
            canCollapse = CanCollapseDefault;
            collapsedSize = CollapsedSizeDefault;
            distanceToCollapse = DistanceToCollapseDefault;
            minimumSize = MinimumSizeDefault;
        }

        /// <summary>
        /// Passing any sizes through this constructor always enables collapsing. No range check is
        /// made, so zero or negative values are stored as given.
        /// </summary>
        public ContentPanelInformation(int collapsedSize, int distanceToCollapse, Size minimumSize)
        {
            this.canCollapse = true;
            this.collapsedSize = collapsedSize;
            this.distanceToCollapse = distanceToCollapse;
            this.minimumSize = minimumSize;
        }

        /// <summary>
        /// This constructor leaves collapsing disabled and keeps the default collapsed size and
        /// distance; only the minimum size is taken from the caller.
        /// </summary>
        public ContentPanelInformation(System.Drawing.Size minimumSize)
        {
            this.canCollapse = false;
            this.collapsedSize = CollapsedSizeDefault;
            this.distanceToCollapse = DistanceToCollapseDefault;
            this.minimumSize = minimumSize;
        }
        #endregion Constructor

        #region Properties
        [DefaultValue(CanCollapseDefault)]
        public bool CanCollapse
        {
            get => canCollapse;
            // CanCollapse and DistanceToCollapse pass no event key, unlike CollapsedSize and
            // MinimumSize, so no event here is keyed to their changes.
            set => CompareExchange(ref canCollapse, value, Norsavex.Comparand.Compare);
        }

        public int CollapsedSize
        {
            get => collapsedSize;
            set => CompareExchange(ref collapsedSize, value, Norsavex.Comparand.Compare, SplitPanelEventKeys.CollapsedSizeChanged);
        }

        public int DistanceToCollapse
        {
            get => distanceToCollapse;
            set => CompareExchange(ref distanceToCollapse, value, Norsavex.Comparand.Compare);
        }

        public Size MinimumSize
        {
            get => minimumSize;
            set => CompareExchange(ref minimumSize, value, Norsavex.Comparand.Compare, SplitPanelEventKeys.MinimumSizeChanged);
        }
        #endregion Properties

        #region Events
        public event EventHandler CollapsedSizeChanged
        {
            add => AddHandler(SplitPanelEventKeys.CollapsedSizeChanged, value);
            remove => RemoveHandler(SplitPanelEventKeys.CollapsedSizeChanged, value);
        }

        public event EventHandler MinimumSizeChanged
        {
            add => AddHandler(SplitPanelEventKeys.MinimumSizeChanged, value);
            remove => RemoveHandler(SplitPanelEventKeys.MinimumSizeChanged, value);
        }

        #endregion Events

        #region Static
        /// <summary>
        /// Default has the same values as the parameterless constructor. Its setters are private
        /// and are only called in its own constructor, so the values never change.
        /// </summary>
        public static readonly IContentPanelInformation Default = new ContentPanelInformationImpl();
        private class ContentPanelInformationImpl : IContentPanelInformation
        {
            public ContentPanelInformationImpl()
            {
                CanCollapse = true;
                CollapsedSize = 0;
                DistanceToCollapse = DistanceToCollapseDefault;
                MinimumSize = MinimumSizeDefault;
            }

            public bool CanCollapse { get; private set; }

            public int CollapsedSize { get; private set; }

            public int DistanceToCollapse { get; private set; }

            public Size MinimumSize { get; private set; }

            public event EventHandler CollapsedSizeChanged
            {
                // Handlers are discarded because the values never change, so subscribing to
                // Default does nothing.
                add { }
                remove { }
            }

            public event EventHandler MinimumSizeChanged
            {
                add { }
                remove { }
            }
        }
        #endregion Static
    }
}
