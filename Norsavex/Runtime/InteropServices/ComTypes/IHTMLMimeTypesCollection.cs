/*
 * Exposes a COM collection interface, reached by casting through its IID, whose only member reads
 * a count as a plain 32-bit int.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [Guid("3050f3fc-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLMimeTypesCollection
    {
        int Length { [DispId(1)] get; }
    }
}
