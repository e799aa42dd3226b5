/*
 * Loads one of the system's stock icons by passing the enum value as the resource id to LoadIcon
 * with a zero module handle, then wraps the handle in an Icon.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using static Norsavex.NativeMethods;

namespace Norsavex.Windows.Forms
{
    public static class SystemIcon
    {
        public static Icon Create(SystemIconKind kind)
        {
            // None yields null, and any value not defined in SystemIconKind throws
            // InvalidEnumArgumentException.
            if (Enum.IsDefined(typeof(SystemIconKind), kind))
            {
                if (kind == SystemIconKind.None)
                    return null;
                return Icon.FromHandle(LoadIcon(IntPtr.Zero, new IntPtr((int)kind)));
            }

            throw new InvalidEnumArgumentException(nameof(kind), (int)kind, typeof(SystemIconKind));
        }
    }
}
