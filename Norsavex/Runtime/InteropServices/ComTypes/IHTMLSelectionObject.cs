using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    //
    // Summary:
    //     The IHTMLSelectionObject interface is the common interface to all visual objects
    //     that can be selected.
    [ComImport()]
    [Guid("3050f25A-98b5-11cf-bb82-00aa00bdce0b")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLSelectionObject
    {
        //
        // Summary:
        //     Creates a range object from the current selection.
        //
        // Returns:
        //     Returns an object that represents the currently selected text and controls.
        [DispId(1001)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateRange();
        //
        // Summary:
        //     Cancels the current selection on the document.
        [DispId(1002)]
        void Empty();
        //
        // Summary:
        //     Clears the current selection on the document.
        [DispId(1003)]
        void Clear();
        //
        // Summary:
        //     Gets a string containing the description of the object currently selected, or
        //     the type of the active selection.
        //
        // Returns:
        //     Retrieves a string specifying the selection type. This string can be None, Text,
        //     or Control.
        string Type { [DispId(1004)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get; }
    }
}
