/*
 * An empty table item that only takes up space: its layout size is the stored width and height,
 * and arranging it does nothing.
 */
namespace Norsavex.Windows.Forms
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;

    public sealed class Filler : Item
    {
        /// <summary>
        /// Shared by every Filler built with the parameterless constructor, which starts at 0 by 0
        /// and is not measured until a dimension changes.
        /// </summary>
        static readonly LayoutSizeStrategy DefaultLayoutSizeStrategy = new LayoutSizeStrategy(Windows.Forms.LayoutSizeType.Pixel);
        int layoutWidth, layoutHeight;

        /// <summary>
        /// Initializes the instance of the Filler.
        /// </summary>
        public Filler() : this(DefaultLayoutSizeStrategy)
        {
        }

        /// <summary>
        /// Initializes the instance of the Filler.
        /// </summary>
        public Filler(Size size) : this(LayoutSizeStrategy.Auto)
        {
            // Unlike the parameterless constructor, this one uses the Auto strategy and measures
            // at once.
            this.layoutWidth = size.Width;
            this.layoutHeight = size.Height;
            Measure();
        }

        private Filler(LayoutSizeStrategy layoutSizeStrategy)
        {
            this.LayoutSizeStrategy = layoutSizeStrategy;
        }

        public int LayoutHeight { get { return this.layoutHeight; } set { SetFiller(ref this.layoutHeight, value); } }

        public int LayoutWidth { get { return this.layoutWidth; } set { SetFiller(ref this.layoutWidth, value); } }

        public override LayoutItemType LayoutItemType { get { return LayoutItemType.Field; } }

        protected override Size CalculateLayoutSize()
        {
            return new Size(this.layoutWidth, this.layoutHeight);
        }

        protected override void ArrangeCore(Rectangle arrangeBounds)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1"), DebuggerStepThrough]
        private void SetFiller(ref int field, int value)
        {
            // Setting an unchanged value skips the re-measure.
            if (field == value) return;
            field = value;
            Measure();
        }
    }
}
