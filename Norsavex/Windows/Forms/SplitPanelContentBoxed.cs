/*
 * Keeps one pre-boxed object for each SplitPanelContent value. Callers that need an object then
 * get the same instance every time, instead of a new box on each conversion.
 */
namespace Norsavex.Windows.Forms;

using System;
using Norsavex;

public static class SplitPanelContentBoxed
{
    private static readonly object NoneValue = SplitPanelContent.None;
    private static readonly object Content1Value = SplitPanelContent.Content1;
    private static readonly object Content2Value = SplitPanelContent.Content2;

    public static object None
    {
        get { return NoneValue; }
    }

    public static object Content1
    {
        get { return Content1Value; }
    }

    public static object Content2
    {
        get { return Content2Value; }
    }

    public static object Box(this SplitPanelContent value)
    {
        // Only the three named values map to cached objects; any other number the enum variable
        // holds throws ArgumentOutOfRangeException.
        switch (value) {
        case SplitPanelContent.None:
            return None;

        case SplitPanelContent.Content1:
            return Content1;

        case SplitPanelContent.Content2:
            return Content2;

        default:
            throw new ArgumentOutOfRangeException("value");
        }
    }
}
