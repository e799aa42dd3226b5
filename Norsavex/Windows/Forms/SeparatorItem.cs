/*
 * A toolstrip separator available in toolstrips, menu strips and context menus that keeps a fixed
 * SeparatorItemSource. IItemSourceConsumer exposes that source so a parent's RemoveItem can find
 * this separator by reference. It never handles shortcuts.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Norsavex.Windows.Forms
{
[ToolStripItemDesignerAvailability(
ToolStripItemDesignerAvailability.ToolStrip |
ToolStripItemDesignerAvailability.MenuStrip |
ToolStripItemDesignerAvailability.ContextMenuStrip)]
public sealed class SeparatorItem : ToolStripSeparator, IItemSourceConsumer, IToolStripItem
{
private readonly SeparatorItemSource source;

public SeparatorItem():
this(null)
{
}

public SeparatorItem(SeparatorItemSource source)
{
// Read-only after construction; the parameterless constructor leaves it null.
this.source = source;
}

#region IItemSourceConsumer Members

ItemSource IItemSourceConsumer.Source
{
get { return source; }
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
// Separators never consume shortcuts.
return false;
}

#endregion
}
}
