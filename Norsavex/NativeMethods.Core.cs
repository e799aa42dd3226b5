using System;

namespace Norsavex
{
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Copies byteCount bytes between unmanaged blocks (memcpy); managed, so it also runs where
        /// the Win32 copy routines do not exist.
        /// </summary>
        internal static unsafe void CopyTo(IntPtr source, IntPtr destination, uint byteCount)
        {
            Buffer.MemoryCopy((void*)source, (void*)destination, byteCount, byteCount);
        }
    }
}
