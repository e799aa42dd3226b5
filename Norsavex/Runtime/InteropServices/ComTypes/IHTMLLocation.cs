using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [Guid("163BB1E0-6E00-11cf-837A-48DC04C10000")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLLocation
    {
    }
}
