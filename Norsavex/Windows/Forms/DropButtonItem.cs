/*
 * A drop-down toolstrip button that mirrors a DropButtonItemSource and fills its drop-down from an
 * item collection. Setting Source copies the source's display style, enabled state, image,
 * overflow, size strategy and text, then follows that source's change events. Setting ItemsSource
 * rebuilds the drop-down entries from an IEnumerable<ItemSource>. When that collection is an
 * IObservableEnumerable, adds, removes and resets are applied as they happen. Handlers are
 * detached from the old object before its field is replaced, and detached again on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norsavex.ComponentModel;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public sealed class DropButtonItem : ToolStripDropDownButton, IRenderableItem, IItemSourceConsumer, IToolStripItem, IAddChild<ToolStripMenuItem>, IAddChild, IAddChild<ToolStripSeparator>
{
/// <summary>
/// Used both by the constructor and by the DefaultValue attribute on DisplayStyle, so the
/// designer's default matches what a new instance actually has.
/// </summary>
private const ToolStripItemDisplayStyle DisplayStyleDefault = ToolStripItemDisplayStyle.Image;
/// <summary>
/// The source whose change events are currently subscribed; it can be null.
/// </summary>
private DropButtonItemSource source;
/// <summary>
/// Can be any object, but only an IEnumerable&lt;ItemSource&gt; yields drop-down entries, and only
/// an IObservableEnumerable is observed for changes.
/// </summary>
private object itemsSource;
/// <summary>
/// An explicitly set renderer; when present it takes precedence over the source's renderer.
/// </summary>
private IButtonItemRenderer renderer;

public DropButtonItem():
this(null)
{
}

public DropButtonItem(DropButtonItemSource source)
{
// Writes the base property directly, so the override below (and its host notification) is not run
// during construction.
base.DisplayStyle = DisplayStyleDefault;
Margin = new Padding(0);
// Goes through the setter so a non-null source is wired and copied. With null, sync is true and
// ItemsSource is set to null, which returns early because it is already null.
Source = source;
}

public IButtonItemRenderer CustomRenderer
{
// Returns the explicit renderer first, then the source's renderer, and null when neither exists.
get { return renderer ?? source?.CustomRenderer; }
set {
if (Equals(renderer, value)) {
return;
}
renderer = value;
Invalidate();
}
}

[DefaultValue(DisplayStyleDefault)]
public override ToolStripItemDisplayStyle DisplayStyle
{
get {
return base.DisplayStyle;
}
set {
// Returns early on an unchanged value, so StripHelper is only called on a real change; Image and
// TextImageRelation follow the same pattern.
if (base.DisplayStyle == value) {
return;
}
base.DisplayStyle = value;
StripHelper.NotifyHostPreferredSizeChanged(this);
}
}

[DefaultValue(null)]
public override Image Image
{
get {
return base.Image;
}
set {
if (Equals(base.Image, value)) {
return;
}
base.Image = value;
StripHelper.NotifyHostPreferredSizeChanged(this);
}
}

[DefaultValue(TextImageRelation.ImageBeforeText)]
public TextImageRelation TextImageRelation
{
get {
return base.TextImageRelation;
}
set {
if (base.TextImageRelation == value) {
return;
}
base.TextImageRelation = value;
StripHelper.NotifyHostPreferredSizeChanged(this);
}
}

[DefaultValue(null)]
public DropButtonItemSource Source
{
get {
return source;
}
set {
if (source == value) {
return;
}
/* This value is used to determine if ItemsSource should be
   synchronized with the new ButtonItemSource.Items. We do so if
   the items have not been set (itemsSource == null) or there were
   source previously and the items are the same. */
var sync = itemsSource == null || source != null && itemsSource == source.Items;
// Unwire from the old source before the field changes and wire the new one after, so handlers stay
// attached only to the current source.
WireSourceEvents(false);
source = value;
WireSourceEvents(true);
if (source != null) {
// These assignments run through this item's own setters, so the same host notifications as a
// direct change happen.
DisplayStyle = source.DisplayStyle;
Enabled = source.Enabled;
Image = source.Image;
Overflow = source.Overflow;
SizeStrategy = source.SizeStrategy;
Text = source.Text;
if (sync) {
ItemsSource = source.Items;
}
}
else if (sync) {
ItemsSource = null;
}
}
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
// Same detach-then-attach order as Source, so ObservableChanged only listens to the current
// collection.
WireItemsSourceEvents(false);
itemsSource = value;
WireItemsSourceEvents(true);
// Rebuilds even for null, which empties the drop-down.
CreateItemsCore();
}
}

public override Size GetPreferredSize(Size constrainingSize)
{
// Widens the base size by the owner's ImageScalingSize and raises the height to at least its
// height. For example, base 40x22 with a 16x16 scaling size gives 56x22. With no owner, the base
// size is returned unchanged.
var baseSize = base.GetPreferredSize(constrainingSize);
var owner = Owner;
if (owner != null) {
var f = owner.ImageScalingSize;
baseSize.Width += f.Width;
baseSize.Height = Math.Max(baseSize.Height, f.Height);
}
return baseSize;
}

protected override void OnTextChanged(EventArgs e)
{
base.OnTextChanged(e);
StripHelper.NotifyHostPreferredSizeChanged(this);
}

protected override void Dispose(bool disposing)
{
// The finally ensures base disposal runs even if unhooking throws.
try {
WireSourceEvents(false);
WireItemsSourceEvents(false);
}
finally {
base.Dispose(disposing);
}
}

private void WireSourceEvents(bool wire)
{
if (source == null) {
return;
}
if (wire) {
source.DisplayStyleChanged += SourceDisplayStyleChanged;
source.EnabledChanged += SourceEnabledChanged;
source.ImageChanged += SourceImageChanged;
source.OverflowChanged += SourceOverflowChanged;
source.SizeStrategyChanged += SourceSizeStrategyChanged;
source.TextChanged += SourceTextChanged;
}
else {
source.DisplayStyleChanged -= SourceDisplayStyleChanged;
source.EnabledChanged -= SourceEnabledChanged;
source.ImageChanged -= SourceImageChanged;
source.OverflowChanged -= SourceOverflowChanged;
source.SizeStrategyChanged -= SourceSizeStrategyChanged;
source.TextChanged -= SourceTextChanged;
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

private void AddItem(ItemSource item)
{
var dropDown = DropDown;
// A null result from StripHelper.Create adds nothing.
var child = StripHelper.Create(item, t => StripHelper.MenuAcceptable(t, false));
try {
if (child != null) {
dropDown.SuspendLayout();
try {
dropDown.Items.Add(child);
}
finally {
dropDown.ResumeLayout();
}
// Clearing the local hands ownership to the drop-down, so the finally disposes the child only when
// Add failed.
child = null;
}
}
finally {
child?.Dispose();
}
}

private void RemoveItem(ItemSource item)
{
var dropDown = DropDown;
dropDown.SuspendLayout();
try {
var items = dropDown.Items;
// Matches by reference on IItemSourceConsumer.Source and removes and disposes only the first
// match; entries that are not consumers are skipped.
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
dropDown.ResumeLayout();
}
}

private void CreateItemsCore()
{
var dropDown = DropDown;
dropDown.SuspendLayout();
try {
var items = dropDown.Items;
var itemCount = items.Count;
// Snapshots the entries so the loop does not walk the live collection while items are being
// disposed.
var removeItems = new ToolStripItem[itemCount];
items.CopyTo(removeItems, 0);
for (var i = 0; i < itemCount; i++) {
// Every existing entry is disposed, including children added through AddChild, not only those
// created from ItemsSource.
removeItems[i].Dispose();
}
items.Clear();
// Any other value, including null, leaves the drop-down empty.
var src = itemsSource as IEnumerable<ItemSource>;
if (src != null) {
items.AddRange(src
.Select(i => StripHelper.Create(i, t => StripHelper.MenuAcceptable(t, false)))
.Where(i => i != null)
.ToArray());
}
}
finally {
dropDown.ResumeLayout();
}
}

private void ObservableChanged(object sender, ObservableEnumerableChangedEventArgs e)
{
// Add and Remove are applied incrementally with casts to ItemSource; Reset rebuilds everything.
switch (e.ChangedType) {
case ObservableEnumerableChangedType.Add:
AddItem((ItemSource)e.NewItem);
break;
case ObservableEnumerableChangedType.Move:
throw new NotSupportedException("not yet");
case ObservableEnumerableChangedType.Remove:
RemoveItem((ItemSource)e.OldItem);
break;
case ObservableEnumerableChangedType.Reset:
CreateItemsCore();
break;
}
}

private void SourceDisplayStyleChanged(object sender, EventArgs e)
{
DisplayStyle = source.DisplayStyle;
}

private void SourceEnabledChanged(object sender, EventArgs e)
{
Enabled = source.Enabled;
}

private void SourceImageChanged(object sender, EventArgs e)
{
Image = source.Image;
}

private void SourceOverflowChanged(object sender, EventArgs e)
{
Overflow = source.Overflow;
}

private void SourceSizeStrategyChanged(object sender, EventArgs e)
{
SizeStrategy = source.SizeStrategy;
// A size strategy change also triggers a host layout pass through StripHelper.
StripHelper.HostPerformLayout(this);
}

private void SourceTextChanged(object sender, EventArgs e)
{
Text = source.Text;
}

#region IAddChild Members

public void AddChild(ToolStripMenuItem child)
{
DropDownItems.Add(child);
}

public void AddChild(ToolStripSeparator child)
{
DropDownItems.Add(child);
}

/// <summary>
/// Accepts only menu items and separators; any other object, including null, throws
/// ArgumentOutOfRangeException.
/// </summary>
void IAddChild.AddChild(object child)
{
var item = child as ToolStripMenuItem;
if (item == null) {
var separator = child as ToolStripSeparator;
if (separator == null) {
throw new ArgumentOutOfRangeException();
}
AddChild(separator);
}
else {
AddChild(item);
}
}

#endregion

#region IItemSourceConsumer Members

/// <summary>
/// Exposes the typed source as ItemSource, which is what RemoveItem in a parent strip compares by
/// reference.
/// </summary>
ItemSource IItemSourceConsumer.Source
{
get { return Source; }
}

#endregion

#region IToolStripItem Members

/// <summary>
/// Assigned by Menu.OnItemAdded and cleared by Menu.OnItemRemoved.
/// </summary>
[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public IToolStripItemHost Host { get; set; }

[DefaultValue(null)]
public ToolStripItemSizeStrategy SizeStrategy { get; set; }

bool IToolStripItem.ProcessShortcut(Keys keyData)
{
// A disabled button handles no shortcuts; otherwise the key is passed to the drop-down items.
return Enabled && StripHelper.ProcessShortcut(DropDownItems, keyData);
}

#endregion

#region IRenderableItem Members

IButtonItemRenderer IRenderableItem.Renderer
{
// Uses CustomRenderer, so the fallback to the source's renderer also applies here.
get { return CustomRenderer; }
}

#endregion
}
}
