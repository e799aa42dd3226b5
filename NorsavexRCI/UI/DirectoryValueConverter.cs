/*
 * Strips the drive prefix from a path string for display, through one shared instance that
 * converts in one direction only.
 */
using System;
using Norsavex.ComponentModel;

namespace Norsavex.RCI.UI
{
    public sealed class DirectoryValueConverter : IValueConverter
    {
        const string DriveSeparator = ":\\";

        public static IValueConverter PathWithoutDrive { get; } = new DirectoryValueConverter();

        DirectoryValueConverter()
        {
        }

        public object Convert(object obj, object param)
        {
            if (obj is string value)
            {
                // Everything up to and including the first ":\" is dropped, so "C:\Data\Logs"
                // gives index 1 and returns "Data\Logs".
                var index = value.IndexOf(DriveSeparator);
                return value.Substring(index + DriveSeparator.Length);
            }
            // Input that is not a string leaves the target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object obj, object param)
        {
            return Binding.DoNothing;
        }
    }
}
