/*
 * Imports a dual COM history interface. Its members are reached by DispId when late bound and by
 * vtable order when early bound.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport()]
    [Guid("FECEAAA2-8405-11cf-8BA1-00AA00476DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOmHistory
    {
        short Length
        {
            [DispId(1)]
            get;
        }

        /// <summary>
        /// The distance is marshaled as a VARIANT, and callers may leave it out because it is
        /// marked Optional.
        /// </summary>
        [DispId(2)]
        void Back([In, Optional, MarshalAs(UnmanagedType.Struct)] object pvargdistance);

        [DispId(3)]
        void Forward([In, Optional, MarshalAs(UnmanagedType.Struct)] object pvargdistance);

        [DispId(4)]
        void Go([In, Optional, MarshalAs(UnmanagedType.Struct)] object pvargdistance);
    }
}
