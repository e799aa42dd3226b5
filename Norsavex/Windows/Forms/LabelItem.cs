/*
 * A toolstrip label that copies its text and size strategy from a LabelItemSource and follows that
 * source's change events. It unsubscribes from the old source when Source is replaced and again on
 * Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Norsavex.Xaml;

namespace Norsavex.Windows.Forms
{
[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
public sealed class LabelItem : ToolStripLabel, IToolStripItem, IItemSourceConsumer
{
private LabelItemSource source;

public LabelItem():
this(null)
{
}

public LabelItem(LabelItemSource source)
{
// Goes through the setter so a non-null source is subscribed and copied.
Source = source;
}

[DefaultValue(null)]
public LabelItemSource Source
{
get {
return source;
}
set {
if (source == value) {
return;
}
WireSourceEvents(false);
source = value;
WireSourceEvents(true);
// Clearing the source keeps the current text and size strategy; they are not reset.
if (source != null) {
SizeStrategy = source.SizeStrategy;
Text = source.Text;
}
}
}

protected override void OnTextChanged(EventArgs e)
{
base.OnTextChanged(e);
StripHelper.NotifyHostPreferredSizeChanged(this);
}

protected override void Dispose(bool disposing)
{
try {
WireSourceEvents(false);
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
source.SizeStrategyChanged += SourceSizeStrategyChanged;
source.TextChanged += SourceTextChanged;
}
else {
source.SizeStrategyChanged -= SourceSizeStrategyChanged;
source.TextChanged -= SourceTextChanged;
}
}

private void SourceSizeStrategyChanged(object sender, EventArgs e)
{
SizeStrategy = source.SizeStrategy;
// A size strategy change also asks the host, through StripHelper, for a layout pass.
StripHelper.HostPerformLayout(this);
}

private void SourceTextChanged(object sender, EventArgs e)
{
Text = source.Text;
}

#region IItemSourceConsumer Members

ItemSource IItemSourceConsumer.Source
{
get { return Source; }
}

#endregion

#region IToolStripItem Members

[Browsable(false)]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[EditorBrowsable(EditorBrowsableState.Never)]
public IToolStripItemHost Host { get; set; }

[DefaultValue(null)]
public ToolStripItemSizeStrategy SizeStrategy { get; set; }

bool IToolStripItem.ProcessShortcut(Keys keyData)
{
// Labels never consume shortcuts.
return false;
}

#endregion
}
}
