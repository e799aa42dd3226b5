/*
 * Lays out child items one after another along a single axis, vertical or horizontal, while each
 * child fills the full extent of the cross axis. Two singleton ILayout strategies map the neutral
 * "stack" value (along the axis) and "const" value (across it) to and from Size and Point, so
 * measuring and arranging are each written once. A private collection holds the children; it sets
 * each item's Parent and calls Measure on every insert, removal and clear. Arranging gives
 * percent-sized children a weighted share of whatever space the fixed children and gaps leave
 * over.
 */
namespace Norsavex.Windows.Forms {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	/// <summary>Represents a stack container.</summary>
	public sealed class Stack : ItemGroup {
		/// <summary>
		/// Created lazily through the Items property, on the first add or enumeration.
		/// </summary>
		private ItemCollection items;

		private StackOrientation orientation;

		/// <summary>Initializes new instance of the <see cref="Stack"/> class.</summary>
		public Stack () : this (null, null) {
		}

		/// <summary>Initializes new instance of the <see cref="Stack"/> class.</summary>
		/// <param name="owner">The owner.</param>
		/// <param name="strategy">The layout size strategy.</param>
		/// <param name="orientation">The orientation of the container.</param>
		/// <param name="padding">The inner padding.</param>
		public Stack (ILayoutOwner owner, LayoutSizeStrategy strategy = null, StackOrientation orientation = StackOrientation.Vertical, Padding? padding = null) : base (owner, padding) {
			this.orientation = orientation;
			this.LayoutSizeStrategy = strategy;
		}

		/// <summary>Initializes new instance of the <see cref="Stack"/> class.</summary>
		/// <param name="orientation">The orientation of the container.</param>
		public Stack (StackOrientation orientation) : this (null, null, orientation) {
		}

		/// <summary>Gets the orientation of the container.</summary>
		public StackOrientation Orientation {
			get { return this.orientation; }
			set {
				if (this.orientation == value) {
					return;
				}
				
				this.orientation = value;
				// The axis changes the desired size, so a re-measure is requested; assigning the
				// current value does nothing.
				this.Measure ();
			}
		}

		private ItemCollection Items {
			get { return this.items ?? (this.items = new ItemCollection (this)); }
		}

		private ILayout Layout {
			// Resolved on every access, so callers that need it several times copy it into a local
			// once.
			get { return this.orientation == StackOrientation.Vertical ? (ILayout)VerticalLayout.Instance : HorizontalLayout.Instance; }
		}

		/// <summary>Called when container needs to arrange its children.</summary>
		/// <param name="arrangeBounds">The bounds where children placed.</param>
		protected override void ArrangeInternal (Rectangle arrangeBounds) {
			// First pass: record for each child either its fixed extent along the axis or its
			// percent weight, plus the gap before it. Both are totalled so the leftover space for
			// percent children is known before any child is placed.
			ILayout layout = this.Layout;
			List<LayoutItem> layoutItems = new List<LayoutItem> ();
			int stackOrder = 0;
			int percentOrder = 0;
			
			Item prior = null;
			foreach (Item item in this.Children) {
				LayoutSizeStrategy sizeStrategy = item.LayoutSizeStrategy;
				int? precalculatedStackSize = null;
				int percentWeight = 0;
				if (sizeStrategy.Type == LayoutSizeType.Percent) {
					percentWeight = sizeStrategy.Value;
				} else {
					precalculatedStackSize = layout.GetStackSize (item.LayoutSize);
				}

				// The first child has no gap before it; later gaps come from the child's own
				// LayoutRule or, when that is null, from RulesStorage for the pair of neighbouring
				// item types.
				int layoutRule = prior == null ? 0 : layout.GetLayoutRule (prior.LayoutItemType, item);

				percentOrder += percentWeight;
				// Percent children add 0 here, so stackOrder ends as the sum of fixed extents and
				// all gaps.
				stackOrder += precalculatedStackSize.GetValueOrDefault () + layoutRule;
				
				layoutItems.Add (new LayoutItem (item, percentWeight, layoutRule, precalculatedStackSize, layout));
				
				prior = item;
			}

			Size arrangePoint = new Size (arrangeBounds.Location);
			int stackLoc = layout.GetStackSize (arrangePoint);
			int constLoc = layout.GetConstSize (arrangePoint);
			
			int stackSize = layout.GetStackSize (arrangeBounds.Size);
			int constSize = layout.GetConstSize (arrangeBounds.Size);

			// Example, vertical, height 300: a fixed child of 100, then children of weight 1 and
			// weight 2, with a gap of 10 before each. stackOrder is 120 and percentOrder is 3, so
			// the 180 left over is split into 60 and 120.
			PercentSizeProvider percentSize = new PercentSizeProvider (stackSize - stackOrder, percentOrder);
			// Each Arrange places its child at the running position plus its gap and returns gap
			// plus size, so the fold advances the position. In the example the children start at
			// 0, 110 and 180 from the bounds and the total reaches 300.
			layoutItems.Aggregate (stackLoc, (int current, LayoutItem element) => current + element.Arrange (current, constLoc, constSize, percentSize));
		}

		/// <summary>Adds the specified child.</summary>
		/// <param name="child">The child.</param>
		/// <exception cref="ArgumentNullException">null</exception>
		public override void Add (Item child) {
			if (child == null) {
				throw new ArgumentNullException ("child");
			}

			this.Items.Add (child);
		}

		/// <summary>Adds the item after specified reference item.</summary>
		/// <param name="item">The item.</param>
		/// <param name="refItem">The reference item.</param>
		/// <returns>the new item</returns>
		public override Item AddAfter (Item item, Item refItem) {
			// When refItem is not in the collection IndexOf returns -1 and the item goes to the
			// front; otherwise it goes directly after refItem.
			int refIndex = this.Items.IndexOf (refItem);
			if (refIndex < 0) {
				refIndex = 0;
			} else {
				refIndex++;
			}

			this.Items.Insert (refIndex, item);

			return item;
		}

		/// <summary>Removes the specified item.</summary>
		/// <param name="item">The item.</param>
		public override void Remove (Item item) {
			this.Items.Remove (item);
		}

		/// <summary>Removes all children from the frame.</summary>
		public override void Clear () {
			this.Items.Clear ();
		}

		/// <summary>Calculates layout size.</summary>
		/// <returns>the desired layout size</returns>
		protected override Size CalculateLayoutSizeCore () {
			// Along the axis the desired size is fixed extents plus gaps plus room for percent
			// children; across the axis it is the largest child.
			ILayout layout = this.Layout;
			int constSize = 0;
			int stackSize = 0;
			int percentSize = 0;
			int totalWeight = 0;

			Item prior = null;
			foreach (Item item in this.Children) {
				var itemSize = item.LayoutSize;
				LayoutSizeStrategy strategy = item.LayoutSizeStrategy;
				if (strategy.Type == LayoutSizeType.Percent) {
					int stack = layout.GetStackSize (item.LayoutSize);
					int weight = strategy.Value;
					// Each percent child needs a per-weight-unit size, rounded up. Example: weight
					// 1 at 50 gives 50 and weight 2 at 70 gives 35. The maximum, 50, times total
					// weight 3 reserves 150, giving them 50 and 100.
					int size = stack / weight;
					totalWeight += weight;
					if (stack % weight > 0) {
						size++;
					}

					percentSize = Math.Max (percentSize, size);
				} else {
					stackSize += layout.GetStackSize (itemSize);
				}

				// Gaps are resolved the same way as in ArrangeInternal, so the measured and
				// arranged totals agree.
				stackSize += prior == null ? 0 : layout.GetLayoutRule (prior.LayoutItemType, item);

				constSize = Math.Max (constSize, layout.GetConstSize (itemSize));

				prior = item;
			}

			return layout.CreateSize (stackSize + percentSize * totalWeight, constSize);
		}

		/// <summary>Gets the enumerator for enumerating all child items.</summary>
		/// <returns>the enumerator</returns>
		protected override IEnumerator<Item> GetEnumeratorCore () {
			return this.Items.GetEnumerator ();
		}

		/// <summary>
		/// Maps Stack's axis-neutral values onto concrete dimensions: the stack value is the extent
		/// along the axis, the const value the extent across it.
		/// </summary>
		private interface ILayout {
			int GetStackSize (Size size);
			int GetConstSize (Size size);
			Size CreateSize (int stackSize, int constSize);
			Point CreatePoint (int stackLoc, int constLoc);
			int GetLayoutRule (LayoutItemType priorType, Item item);
		}

		/// <summary>
		/// Stack axis is Height and Y; the cross axis is Width and X.
		/// </summary>
		private class VerticalLayout : ILayout {
			public static readonly ILayout Instance = new VerticalLayout ();

			private VerticalLayout () {
			}

			#region ILayout Members

			public int GetStackSize (Size size) {
				return size.Height;
			}

			public int GetConstSize (Size size) {
				return size.Width;
			}

			public Size CreateSize (int stackSize, int constSize) {
				return new Size (constSize, stackSize);
			}

			public Point CreatePoint (int stackLoc, int constLoc) {
				return new Point (constLoc, stackLoc);
			}

			public int GetLayoutRule (LayoutItemType priorType, Item item) {
				return (item.LayoutRule ?? RulesStorage.GetLayoutRule (priorType, item.LayoutItemType)).Vertical;
			}

			#endregion
		}

		/// <summary>
		/// Stack axis is Width and X; the cross axis is Height and Y.
		/// </summary>
		private class HorizontalLayout : ILayout {
			public static readonly ILayout Instance = new HorizontalLayout ();

			private HorizontalLayout () {
			}

			#region ILayout Members

			public int GetStackSize (Size size) {
				return size.Width;
			}

			public int GetConstSize (Size size) {
				return size.Height;
			}

			public Size CreateSize (int stackSize, int constSize) {
				return new Size (stackSize, constSize);
			}

			public Point CreatePoint (int stackLoc, int constLoc) {
				return new Point (stackLoc, constLoc);
			}

			public int GetLayoutRule (LayoutItemType priorType, Item item) {
				return (item.LayoutRule ?? RulesStorage.GetLayoutRule (priorType, item.LayoutItemType)).Horizontal;
			}

			#endregion
		}

		/// <summary>
		/// Keeps each child's Parent in step with membership and re-measures the owning stack after
		/// every change.
		/// </summary>
		private class ItemCollection : Collection<Item> {
			private readonly Stack owner;

			public ItemCollection (Stack owner) {
				this.owner = owner ?? throw new ArgumentNullException ("owner");
			}

			protected override void InsertItem (int index, Item item) {
				base.InsertItem (index, item);

				item.Parent = this.owner;
				this.owner.Measure ();
			}

			protected override void RemoveItem (int index) {
				Item item = this [index];
				
				base.RemoveItem (index);
				item.Parent = null;
				this.owner.Measure ();
			}

			protected override void SetItem (int index, Item item) {
				// Replacing an item by index is refused, so every change goes through insert,
				// remove or clear, where Parent is maintained.
				throw new InvalidOperationException ();
			}

			protected override void ClearItems () {
				// Items are copied before the base clear empties the list, so their Parent can
				// still be reset afterwards; Measure runs once for the whole clear.
				var all = new Item [this.Count];
				base.CopyTo (all, 0);
				base.ClearItems ();
				all.ForEach (item => item.Parent = null);
				
				owner.Measure ();
			}
		}
		
		private readonly struct PercentSizeProvider {
			private readonly int percentSize;
			
			private readonly int totalWeight;
			
			public PercentSizeProvider (int percentSize, int totalWeight) {
				this.percentSize = percentSize;
				this.totalWeight = totalWeight;
			}
			
			public int Provide (int weight) {
				// Multiplies before dividing to keep precision, e.g. 180 * 2 / 3 = 120. Integer
				// division truncates, so the shares can sum to slightly less than the leftover.
				return this.percentSize * weight / this.totalWeight;
			}
		}

		/// <summary>
		/// Per-child arrange data: sizeValue is the percent weight, offset is the gap before the
		/// child, and stackSize is the fixed extent for children that are not percent-sized.
		/// </summary>
		private readonly struct LayoutItem {
			private readonly int offset;
			
			private readonly int sizeValue;
			
			private readonly Item item;
			
			private readonly int? stackSize;
			
			private readonly ILayout layout;
			
			public LayoutItem (Item item, int sizeValue, int offset, int? stackSize, ILayout layout) {
				this.item = item;
				this.sizeValue = sizeValue;
				this.offset = offset;
				this.stackSize = stackSize;
				this.layout = layout;
			}

			public int Arrange (int stackLoc, int constLoc, int constSize, PercentSizeProvider percentSizeProvider) {
				// A precalculated extent wins; only percent children, whose stackSize is null,
				// take a share from the provider.
				int size = this.stackSize ?? percentSizeProvider.Provide (this.sizeValue);
				this.item.Arrange (new Rectangle (this.layout.CreatePoint (stackLoc + this.offset, constLoc), this.layout.CreateSize (size, constSize)));
				return size + this.offset;
			}
		}
	}
}
