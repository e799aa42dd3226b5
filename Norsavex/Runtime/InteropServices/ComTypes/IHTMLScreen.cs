using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    //
    // Summary:
    //     Defines the fundamental properties required of a screen object associated with
    //     an HTML document.
    [ComImport()]
    [Guid("3050f35c-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLScreen
    {
        //
        // Summary:
        //     Gets the color resolution (in bits per pixel) of the client's display.
        //
        // Returns:
        //     Retrieves an int that specifies the number of colors available in the client's
        //     display.
        [DispId(1001)]
        int ColorDepth { get; }

        //
        // Summary:
        //     Gets or sets the color depth of the off-screen bitmap buffer used for drawing.
        //
        // Returns:
        //     The color depth, in bits per pixel, of the offscreen bitmap buffer.
        [DispId(1002)]
        int BufferDepth { get; set; }
        //
        // Summary:
        //     Gets the horizontal resolution, in pixels, of the screen.
        //
        // Returns:
        //     The horizontal resolution, in pixels, of the screen.
        [DispId(1003)]
        int Width { get; }
        //
        // Summary:
        //     Gets the vertical resolution of the screen.
        //
        // Returns:
        //     The vertical resolution, in pixels, of the screen.
        [DispId(1004)]
        int Height { get; }
        //
        // Summary:
        //     Gets or sets the frequency at which to update the offscreen bitmap buffer used
        //     for drawing.
        [DispId(1005)]
        int UpdateInterval { get; set; }
        //
        // Summary:
        //     Gets the height of the screen, exclusive of the Windows taskbar.
        //
        // Returns:
        //     The available height, in pixels, of the full screen, exclusive of the
        //     Windows taskbar.
        [DispId(1006)]
        int AvailHeight { get; }
        //
        // Summary:
        //     Gets the width of the screen, exclusive of the Windows taskbar. Taskbars can
        //     be on the side or bottom of the screen.
        //
        // Returns:
        //     The available width in pixels of the full screen, exclusive of the Windows taskbar.
        [DispId(1007)]
        int AvailWidth { get; }
        //
        // Summary:
        //     Gets an indication of whether font smoothing (such as ClearType) is enabled
        //     in the system settings.
        //
        // Returns:
        //     true if font smoothing is enabled; otherwise, false.
        [DispId(1008)]
        bool FontSmoothingEnabled { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
    }
}
