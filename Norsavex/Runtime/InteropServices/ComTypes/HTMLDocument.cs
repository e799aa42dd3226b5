using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport]
    [Guid("25336920-03F9-11cf-8FD0-00AA00686F13")]
    public class HTMLDocument
    {
    }
}
