/*
 * Wraps a layout control as a table item, copying its grid position, spans, layout rule and
 * strategy at construction. Its layout size is the control's own LayoutSize, refreshed whenever
 * the control raises LayoutSizeChanged, and arranging places the control inside the given bounds
 * according to its alignments. The control is registered with the current owner on construction
 * and after each parent change, and unregistered just before the parent changes. If the control is
 * also an IItem it becomes a child of this item, measured before it and arranged into the same
 * final bounds.
 */
namespace Norsavex.Windows.Forms
{
    using System;
    using System.ComponentModel.Design.Serialization;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;
    using Norsavex;
    using Norsavex.Xaml;

    public sealed class ControlItem : Item, Norsavex.Xaml.IFindChildService
    {
        #region Private Fields
        private readonly ILayoutControl layoutControl;
        private readonly IItem item;
        #endregion

        public ControlItem(ILayoutControl layoutControl)
        {
            if (layoutControl == null) throw new ArgumentNullException(nameof(layoutControl));

            this.Column = layoutControl.Column;
            this.Row = layoutControl.Row;
            this.ColumnSpan = layoutControl.ColumnSpan;
            this.RowSpan = layoutControl.RowSpan;

            this.item = layoutControl as IItem;
            if (this.item != null)
            {
                item.Parent = this;
            }
            this.layoutControl = layoutControl;
            // The control's event now holds a reference to this wrapper, and every size change of
            // the control re-measures it.
            this.layoutControl.LayoutSizeChanged += (sender, args) => { Measure(); };

            this.LayoutRule = this.layoutControl.LayoutRule;
            this.LayoutSizeStrategy = this.layoutControl.LayoutSizeStrategy;

            // Does nothing when no owner is set yet at construction.
            InvokeOwnerMethod((o, lc) => o.AddLayoutControl(lc));

            this.Measure();
        }

        public override LayoutItemType LayoutItemType
        {
            get { return this.layoutControl == null ? LayoutItemType.Field : this.layoutControl.LayoutItemType; }
        }

        public ILayoutControl LayoutControl { get { return this.layoutControl; } }

        protected override void ArrangeCore(Rectangle arrangeBounds)
        {
            if (layoutControl == null) return;
            var layoutSize = layoutControl.LayoutSize;
            // Example: bounds at X 10 with width 100 and a control width of 40 give X 40 for
            // Center and X 70 for Right, width 40 in both cases; any other alignment keeps the
            // full bounds.
            switch (this.layoutControl.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    arrangeBounds.Width = layoutSize.Width;
                    break;
                case HorizontalAlignment.Center:
                    // >> 1 halves with rounding toward negative infinity, so a control wider than
                    // the bounds shifts left; a difference of -3 moves X by -2.
                    arrangeBounds.X += (arrangeBounds.Width - layoutSize.Width) >> 1;
                    arrangeBounds.Width = layoutSize.Width;
                    break;
                case HorizontalAlignment.Right:
                    arrangeBounds.X += (arrangeBounds.Width - layoutSize.Width);
                    arrangeBounds.Width = layoutSize.Width;
                    break;
                default:
                    break;
            }
            switch (this.layoutControl.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    arrangeBounds.Height = layoutSize.Height;
                    break;
                case VerticalAlignment.Center:
                    arrangeBounds.Y += (arrangeBounds.Height - layoutSize.Height) >> 1;
                    arrangeBounds.Height = layoutSize.Height;
                    break;
                case VerticalAlignment.Bottom:
                    arrangeBounds.Y += (arrangeBounds.Height - layoutSize.Height);
                    arrangeBounds.Height = layoutSize.Height;
                    break;
                default:
                    break;
            }
            // The control gets the adjusted rectangle, and the nested item receives that same
            // rectangle.
            this.layoutControl.UpdateControlBounds(arrangeBounds.X, arrangeBounds.Y, arrangeBounds.Width, arrangeBounds.Height);
            if (item != null)
            {
                item.Arrange(arrangeBounds);
            }
        }

        protected override void OnVisibilityChanged(EventArgs e)
        {
            base.OnVisibilityChanged(e);
            if (this.layoutControl != null)
            {
                this.layoutControl.Visibility = this.Visibility;
            }
        }

        internal override void OnParentChanging()
        {
            // Runs before the parent changes, so the control is removed from the owner it had
            // until now; OnParentChanged then adds it to whatever owner is found afterwards.
            InvokeOwnerMethod((o, lc) => o.RemoveLayoutControl(lc));
        }

        internal override void OnParentChanged()
        {
            InvokeOwnerMethod((o, lc) => o.AddLayoutControl(lc));
        }

        protected override void MeasureCore()
        {
            // The nested item is the same object as the layout control, so it is measured before
            // the base measuring step runs.
            if (this.item != null)
            {
                this.item.Measure();
            }
            base.MeasureCore();
        }

        protected override Size CalculateLayoutSize()
        {
            return this.layoutControl == null ? System.Drawing.Size.Empty : this.layoutControl.LayoutSize;
        }

        private void InvokeOwnerMethod(Action<ILayoutOwner, ILayoutControl> action)
        {
            ILayoutOwner owner = Owner;
            // Skipped while there is no owner, so construction or a parent change with no owner
            // registers nothing.
            if (this.layoutControl == null || owner == null) return;
            action(owner, this.layoutControl);
        }

        public object FindChild(string name)
        {
            // The control's own child search wins; only if it finds nothing is the control's Name
            // compared, ignoring case under the current culture.
            var fcs = this.layoutControl as Norsavex.Xaml.IFindChildService;
            if (fcs != null)
            {
                object o = fcs.FindChild(name);
                if (o != null) return o;
            }
            Control control = this.layoutControl as Control;
            if (control != null && string.Equals(name, control.Name, StringComparison.CurrentCultureIgnoreCase)) return control;
            return null;
        }
    }
}
