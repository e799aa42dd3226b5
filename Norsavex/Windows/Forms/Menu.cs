/*
 * A menu strip that builds its top-level items from ItemsSource and acts as a grid layout control.
 * LayoutSize is computed from the items' preferred sizes and recalculated when items are added or
 * removed, when the font changes, or when an item host notification arrives. LayoutSizeChanged is
 * raised only when that value actually differs. The font comes from AppearanceProvider unless one
 * was recorded in the PropertyStore. ApplyAppearance holds a lock counter so the font change
 * triggers a single recalculation when the lock is released.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
[ToolboxItem(true)]
[ToolboxBitmap(typeof(Menu), "Images.Menu.bmp")]
public sealed class Menu : MenuStrip, IAddChild<ToolStripMenuItem>, IAddChild, ISupportInitialize, ILayoutControl, IToolStripItemHost, IAppearancable
{
/// <summary>
/// Holds appearance values keyed by AppearanceKey; ApplyAppearance reads the font from here, using
/// the provider's value as the fallback.
/// </summary>
private readonly PropertyStore store;
private object itemsSource;
private Size layoutSize;
/// <summary>
/// Nesting counter; while above zero, UpdateLayoutSize does nothing.
/// </summary>
private int layoutSizeLocked;

public Menu()
{
// Must exist before ApplyAppearance, the last step here, which reads it.
store = new PropertyStore();
ColumnSpan = 1;
RowSpan = 1;
LayoutRule = LayoutRule.Empty;
LayoutSizeStrategy = LayoutSizeStrategy.Auto;
Renderer = new MenuRenderer();
ApplyAppearance();
}

[DefaultValue(null)]
public object ItemsSource
{
get {
return itemsSource;
}
set {
if (itemsSource == value) {
return;
}
WireItemsSourceEvents(false);
itemsSource = value;
WireItemsSourceEvents(true);
CreateItemsCore();
}
}

protected override void Dispose(bool disposing)
{
try {
WireItemsSourceEvents(false);
}
finally {
base.Dispose(disposing);
}
}

protected override void OnFontChanged(EventArgs e)
{
// Passes the new font to PropertyStore.OverrideProperty under the same key that ApplyAppearance
// reads.
PropertyStore.OverrideProperty(store, AppearanceKey.Font, Font);
base.OnFontChanged(e);
UpdateLayoutSize();
Invalidate();
}

protected override void OnItemAdded(ToolStripItemEventArgs e)
{
// Giving items this menu as host lets them call NotifyPreferredSizeChanged and PerformLayout;
// removal clears it.
var item = e.Item as IToolStripItem;
if (item != null) {
item.Host = this;
}
base.OnItemAdded(e);
UpdateLayoutSize();
}

protected override void OnItemRemoved(ToolStripItemEventArgs e)
{
var item = e.Item as IToolStripItem;
if (item != null) {
item.Host = null;
}
base.OnItemRemoved(e);
UpdateLayoutSize();
}

/// <summary>
/// Width is the sum of item widths plus horizontal padding and grip margin; height is the tallest
/// item but at least DefaultSize's height. Example: items 50x20 and 30x24, padding 6, grip margin 4
/// and default height 24 give 90x24. With no items, the width is padding plus grip margin.
/// </summary>
private Size CalculateLayoutSize()
{
var defaultSize = DefaultSize;
var itemSize = Size.Empty;
if (Items.Count > 0) {
itemSize = new Size();
foreach (ToolStripItem current in Items) {
var itemPreferredSize = current.GetPreferredSize(Size.Empty);
itemSize.Width += itemPreferredSize.Width;
itemSize.Height = Math.Max(itemSize.Height, itemPreferredSize.Height);
}
}
return new Size(itemSize.Width + Padding.Horizontal + GripMargin.Horizontal, Math.Max(itemSize.Height, defaultSize.Height));
}

private void AddItem(ItemSource item)
{
// Passes true to MenuAcceptable, where the drop-down button passes false. A null result adds
// nothing, and a failed Add disposes the child.
var child = StripHelper.Create(item, t => StripHelper.MenuAcceptable(t, true));
try {
if (child != null) {
SuspendLayout();
try {
Items.Add(child);
}
finally {
ResumeLayout();
}
child = null;
}
}
finally {
child?.Dispose();
}
}

private void RemoveItem(ItemSource item)
{
SuspendLayout();
try {
var items = Items;
// Removes and disposes only the first item whose source is the same reference.
for (int i = 0, n = items.Count; i < n; i++) {
var current = items[i];
var consumer = current as IItemSourceConsumer;
if (consumer == null || (object)consumer.Source != item) {
continue;
}
items.RemoveAt(i);
current.Dispose();
break;
}
}
finally {
ResumeLayout(true);
}
}

private void CreateItemsCore()
{
SuspendLayout();
try {
var items = Items;
var itemCount = items.Count;
// Snapshot before disposing, then clear; every current item, including ones added through
// AddChild, is disposed.
var removeItems = new ToolStripItem[itemCount];
items.CopyTo(removeItems, 0);
for (var i = 0; i < itemCount; i++) {
removeItems[i].Dispose();
}
items.Clear();
var src = itemsSource as IEnumerable<ItemSource>;
if (src != null) {
items.AddRange(src
.Select(i => StripHelper.Create(i, t => StripHelper.MenuAcceptable(t, true)))
.Where(i => i != null)
.ToArray());
}
}
finally {
ResumeLayout();
}
}

private void LockUpdateLayoutSize()
{
layoutSizeLocked++;
}

private void UnlockUpdateLayoutSize(bool updateLayoutSize)
{
// An unlock with the counter already at zero is ignored, so the counter never goes negative.
if (layoutSizeLocked > 0) {
layoutSizeLocked--;
// Recalculates only when the outermost lock is released and the caller asks for it.
if (layoutSizeLocked == 0 && updateLayoutSize) {
UpdateLayoutSize();
}
}
}

private void UpdateLayoutSize()
{
if (layoutSizeLocked == 0) {
LayoutSize = CalculateLayoutSize();
}
}

private void WireItemsSourceEvents(bool wire)
{
var items = itemsSource as IObservableEnumerable;
if (items == null) {
return;
}
if (wire) {
items.Changed += ObservableChanged;
}
else {
items.Changed -= ObservableChanged;
}
}

private void OnLayoutSizeChanged(EventArgs e)
{
// Handlers live in the Events list under the same key used by the LayoutSizeChanged accessors.
var it = Events[LayoutEventKeys.LayoutSizeChanged] as EventHandler;
it?.Invoke(this, e);
}

private void ApplyAppearance()
{
var appearance = AppearanceProvider.GetAppearance(this);
var fontValue = store.GetProperty(AppearanceKey.Font, appearance.Font);
// Assigning Font runs OnFontChanged, whose UpdateLayoutSize is skipped while locked; the unlock
// then recalculates once.
LockUpdateLayoutSize();
try {
// The store is locked only around the Font assignment and is unlocked even if it throws.
store.Lock();
try {
Font = fontValue;
}
finally {
store.Unlock();
}
}
finally {
UnlockUpdateLayoutSize(true);
}
}

private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e)
{
switch (e.ChangedType) {
case ObservableEnumerableChangedType.Add:
AddItem((ItemSource) e.NewItem);
break;
case ObservableEnumerableChangedType.Move:
throw new NotSupportedException("not yet");
case ObservableEnumerableChangedType.Remove:
RemoveItem((ItemSource) e.OldItem);
break;
case ObservableEnumerableChangedType.Reset:
CreateItemsCore();
break;
}
}

#region IAddChild Members

public void AddChild(ToolStripMenuItem child)
{
Items.Add(child);
}

void IAddChild.AddChild(object child)
{
var item = child as ToolStripMenuItem;
if (item == null) {
throw new ArgumentOutOfRangeException();
}
AddChild(item);
}

#endregion

#region ISupportInitialize Members

public void BeginInit()
{
// Suspends layout between BeginInit and EndInit; EndInit resumes and performs pending layout.
SuspendLayout();
}

public void EndInit()
{
ResumeLayout(true);
}

#endregion

#region ILayoutControl Members

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public int Column { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public int Row { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public int ColumnSpan { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public int RowSpan { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public VerticalAlignment VerticalAlignment { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public HorizontalAlignment HorizontalAlignment { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public LayoutItemType LayoutItemType
{
// Always reports itself as a group.
get { return LayoutItemType.Group; }
}

/// <summary>
/// Always reports Visible; assignments are discarded.
/// </summary>
Visibility ILayoutControl.Visibility {
get { return Visibility.Visible; }
set {}
}

public Size LayoutSize
{
get {
return layoutSize;
}
// Raises LayoutSizeChanged only when the size actually changes.
private set {
if (layoutSize == value) {
return;
}
layoutSize = value;
OnLayoutSizeChanged(EventArgs.Empty);
}
}

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public LayoutRule LayoutRule { get; set; }

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public LayoutSizeStrategy LayoutSizeStrategy { get; set; }

public void UpdateControlBounds(int x, int y, int width, int height)
{
// Builds a mask of the parts that differ. Example: only the width changes from 100 to 120, so only
// Width is specified. With no differences, SetBounds is not called.
var specified = BoundsSpecified.None;
var bounds = Bounds;
if (bounds.X != x) specified |= BoundsSpecified.X;
if (bounds.Y != y) specified |= BoundsSpecified.Y;
if (bounds.Width != width) specified |= BoundsSpecified.Width;
if (bounds.Height != height) specified |= BoundsSpecified.Height;
if (specified == BoundsSpecified.None) {
return;
}
SetBounds(x, y, width, height, specified);
}

public event EventHandler LayoutSizeChanged {
add { Events.AddHandler(LayoutEventKeys.LayoutSizeChanged, value); }
remove { Events.RemoveHandler(LayoutEventKeys.LayoutSizeChanged, value); }
}

#endregion

#region IToolStripItemHost Members

void IToolStripItemHost.NotifyPreferredSizeChanged()
{
// LayoutSize is recalculated before the layout pass so listeners and layout see the new size.
UpdateLayoutSize();
PerformLayout();
}

void IToolStripItemHost.PerformLayout()
{
PerformLayout();
}

#endregion

#region IAppearancable Members

void IAppearancable.Apply()
{
ApplyAppearance();
}

#endregion

private class MenuRenderer : ToolStripSystemRenderer
{
/// <summary>
/// Skips the border for Menu strips and draws it for any other strip.
/// </summary>
protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
{
var menu = e.ToolStrip as Menu;
if (menu == null) {
base.OnRenderToolStripBorder(e);
}
}
}
}
}
