using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [Guid("B3E7C340-EF97-11CE-9BC9-00AA00608E01")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumOleUndoUnits
    {
    }
}
