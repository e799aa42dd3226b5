/*
 * Declares one static EventKey for each split-panel event, each labeled with the event's name. All
 * seven are created once, when the class is first used.
 */
namespace Norsavex.Windows.Forms;

public static class SplitPanelEventKeys
{
    public static readonly EventKey CollapsedChanged = new("CollapsedChanged");
    public static readonly EventKey DistanceChanged = new("DistanceChanged");
    public static readonly EventKey HiddenChanged = new("HiddenChanged");
    public static readonly EventKey RatioChanged = new("RatioChanged");
    public static readonly EventKey RealDistanceChanged = new("RealDistanceChanged");
    public static readonly EventKey CollapsedSizeChanged = new("CollapsedSizeChanged");
    public static readonly EventKey MinimumSizeChanged = new("MinimumSizeChanged");
}
