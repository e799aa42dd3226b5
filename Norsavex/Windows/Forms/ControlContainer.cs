/*
 * Hosts layout items in a Windows Forms container control and reports a layout size no smaller
 * than DesiredWidth and DesiredHeight, which are DPI-scaled when InDPI is set. The items live in
 * an item group, by default a vertical star-sized Stack, which Initialize creates; BeginInitCore
 * calls Initialize the first time, and AddChild and Arrange depend on that group existing. A size
 * change reported through ILayoutOwner.UpdateLayoutSize recomputes this control's size, runs a
 * layout pass and then asks the parent item to Measure, so the change moves up the tree.
 */
namespace Norsavex.Windows.Forms;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using Norsavex;
using Norsavex.Drawing;
using Norsavex.Xaml;

public class ControlContainer : ControlBase, IItem, ILayoutOwner, IAddChild<Item>, IAddChild, IAddChild<ILayoutControl>
{
    private const int Auto = -1;

    /// <summary>
    /// With the default -1 and InDPI off, the floors in CalculateLayoutSize never raise a
    /// non-negative measured size.
    /// </summary>
    private const int DesiredWidthDefault = -1;
    private const int DesiredHeightDefault = -1;

    /// <summary>
    /// Null unless the constructor was asked for an owned engine; the LayoutEngine property then
    /// falls back to the base engine.
    /// </summary>
    private readonly LayoutEngine layoutEngine;
    /// <summary>
    /// Null until Initialize runs.
    /// </summary>
    private ItemGroup itemGroup;

    private int desiredWidth;
    private int desiredHeight;

    public ControlContainer()
        : this(false) { }

    public ControlContainer(bool hasOwnedLayoutEngine)
    {
        // A non-selectable control does not take focus itself; the transparent-back-color style
        // lets BackColor have alpha below 255.
        SetStyle(ControlStyles.Selectable, false);
        SetStyle(ControlStyles.ContainerControl, true);
        SetStyle(ControlStyles.SupportsTransparentBackColor, true);

        desiredWidth = DesiredWidthDefault;
        desiredHeight = DesiredHeightDefault;

        layoutEngine = hasOwnedLayoutEngine ? new LayoutEngine(this) : null;
    }

    /// <summary>
    /// When true, Translate passes DesiredWidth and DesiredHeight through
    /// GraphicsResolution.DPITranslatePixel before they are used as floors.
    /// </summary>
    public bool InDPI { get; set; }

    [DefaultValue(DesiredWidthDefault)]
    public int DesiredWidth
    {
        get { return desiredWidth; }
        set
        {
            // An unchanged value returns early, so no UpdateLayoutSize call is made.
            if (desiredWidth == value) {
                return;
            }

            desiredWidth = value;
            UpdateLayoutSize(false);
        }
    }

    [DefaultValue(DesiredHeightDefault)]
    public int DesiredHeight
    {
        get { return desiredHeight; }
        set
        {
            if (desiredHeight == value) {
                return;
            }

            desiredHeight = value;
            UpdateLayoutSize(false);
        }
    }

    public override System.Windows.Forms.Layout.LayoutEngine LayoutEngine
    {
        get { return layoutEngine ?? base.LayoutEngine; }
    }

    protected override bool IsContainer
    {
        get { return true; }
    }

    protected ILayoutOwner Owner
    {
        get { return this; }
    }

    protected ItemGroup LayoutElement
    {
        get { return itemGroup; }
    }

    protected sealed override LayoutItemType LayoutItemType
    {
        get { return LayoutItemType.Group; }
    }

    /// <summary>
    /// The IItem parent, set through IItem.Parent; ILayoutOwner.UpdateLayoutSize calls its Measure
    /// after this control's own layout.
    /// </summary>
    protected virtual IItem ParentInternal { get; set; }

    protected virtual Rectangle LayoutBounds
    {
        get { return ClientRectangle; }
    }

    /// <summary>
    /// Returns the item group's size, or Size.Empty before Initialize has created the group.
    /// </summary>
    protected virtual Size CalculateLayoutSizeCore()
    {
        if (itemGroup != null) {
            return itemGroup.LayoutSize;
        }

        return Size.Empty;
    }

    /// <summary>
    /// Each dimension is raised independently to its translated floor. For example, a core size of
    /// 80x30 with DesiredWidth 100 and DesiredHeight -1 gives 100x30.
    /// </summary>
    protected sealed override Size CalculateLayoutSize()
    {
        var layoutSize = CalculateLayoutSizeCore();

        int width = Translate(desiredWidth);
        int height = Translate(desiredHeight);

        if (layoutSize.Width < width) {
            layoutSize.Width = width;
        }

        if (layoutSize.Height < height) {
            layoutSize.Height = height;
        }

        return layoutSize;
    }

    private int Translate(int value)
    {
        if (InDPI) {
            return GraphicsResolution.DPITranslatePixel(value);
        }

        return value;
    }

    protected sealed override void OnPaddingChanged(EventArgs e)
    {
        base.OnPaddingChanged(e);

        // Before Initialize has run there is no item group; it takes the current padding when
        // created.
        if (itemGroup != null) {
            itemGroup.Padding = Padding;
        }
    }

    /// <summary>
    /// Creates the group only when there is none, so a repeated BeginInit keeps the children
    /// already added.
    /// </summary>
    protected override void BeginInitCore()
    {
        base.BeginInitCore();

        if (itemGroup == null) {
            Initialize();
        }
    }

    protected void PerformRootLayout()
    {
        PerformLayout(this, "PerformLayout");
    }

    /// <summary>
    /// The group takes the current Padding at creation; OnPaddingChanged keeps it in sync
    /// afterward. Subclasses override this to use another group type.
    /// </summary>
    protected virtual ItemGroup CreateItemGroupInstance()
    {
        return new Stack(Owner, LayoutSizeStrategy.Star, StackOrientation.Vertical, Padding);
    }

    /// <summary>
    /// Requires Initialize to have run first, because itemGroup is null before then.
    /// </summary>
    protected virtual void AddChildImpl(Item child)
    {
        itemGroup.Add(child);
    }

    protected virtual void AddChildImpl(ILayoutControl child)
    {
        itemGroup.Add(child);
    }

    /// <summary>
    /// Replaces any existing group along with its children; BeginInitCore calls this only while
    /// itemGroup is null.
    /// </summary>
    protected void Initialize()
    {
        itemGroup = CreateItemGroupInstance();
    }

    ILayoutOwner IItem.Owner
    {
        get { return Owner; }
    }

    IItem IItem.Parent
    {
        get { return ParentInternal; }
        set { ParentInternal = value; }
    }

    public void Measure()
    {
        UpdateLayoutSize(false);
    }

    /// <summary>
    /// Lays out the item group within this control's own LayoutBounds.
    /// </summary>
    public void Arrange(Rectangle arrangeBounds)
    {
        itemGroup.Arrange(LayoutBounds);
    }

    Rectangle ILayoutOwner.LayoutBounds
    {
        get { return LayoutBounds; }
    }

    ItemGroup ILayoutOwner.LayoutElement
    {
        get { return LayoutElement; }
    }

    void ILayoutOwner.AddLayoutControl(ILayoutControl layoutControl)
    {
        Tools.AddLayoutControl(this, layoutControl);
    }

    void ILayoutOwner.RemoveLayoutControl(ILayoutControl layoutControl)
    {
        Tools.RemoveLayoutControl(this, layoutControl);
    }

    void ILayoutOwner.UpdateLayoutSize(Size size)
    {
        // The order matters: this control's size is updated first, then its children are laid out,
        // and only then does the parent re-measure against the new size.
        UpdateLayoutSize(false);

        PerformRootLayout();

        IItem parent = ParentInternal;
        if (parent != null) {
            parent.Measure();
        }
    }

    public void AddChild(Item child)
    {
        if (child == null) {
            throw new ArgumentNullException("child");
        }

        AddChildImpl(child);
    }

    public void AddChild(ILayoutControl child)
    {
        if (child == null) {
            throw new ArgumentNullException("child");
        }

        AddChildImpl(child);
    }

    /// <summary>
    /// Tries Item first, so an object that implements both Item and ILayoutControl is added as an
    /// Item; an object that implements neither throws ArgumentOutOfRangeException.
    /// </summary>
    void IAddChild.AddChild(object child)
    {
        if (child == null) {
            throw new ArgumentNullException("child");
        }

        var itemElement = child as Item;
        if (itemElement == null) {
            var controlLayoutElement = child as ILayoutControl;
            if (controlLayoutElement == null) {
                throw new ArgumentOutOfRangeException("child");
            }

            AddChild(controlLayoutElement);
            return;
        }

        AddChild(itemElement);
    }
}
