/*
 * Declares a dual COM interface whose methods are called through interop, taking strings as BSTR
 * and returning VARIANT_BOOL results as bool. Method declaration order fixes the vtable slots and
 * the DispIds fix the late-bound identifiers, so both must match the native definition.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [Guid("3050f401-98b5-11cf-bb82-00aa00bdce0b")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IHTMLOpsProfile {
        /// <summary>
        /// Optional object parameters are marshalled as VARIANT; C# callers may leave them out, and
        /// the compiler then passes Type.Missing, which reaches the native side as a
        /// missing-argument VARIANT.
        /// </summary>
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool AddRequest([In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.Struct), Optional] object reserved);
        [DispId(2)]
        void ClearRequest();
        /// <summary>
        /// Only the first argument is required; because the signature is not PreserveSig, a failing
        /// HRESULT from this void method surfaces as a managed exception.
        /// </summary>
        [DispId(3)]
        void DoRequest([In, MarshalAs(UnmanagedType.Struct)] object usage, [In, Optional, MarshalAs(UnmanagedType.Struct)] object fname, [In, Optional, MarshalAs(UnmanagedType.Struct)] object domain, [In, Optional, MarshalAs(UnmanagedType.Struct)] object path, [In, Optional, MarshalAs(UnmanagedType.Struct)] object expire, [In, Optional, MarshalAs(UnmanagedType.Struct)] object reserved);
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetAttribute([In, MarshalAs(UnmanagedType.BStr)] string name);
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool SetAttribute([In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.BStr)] string value, [In, MarshalAs(UnmanagedType.Struct), Optional] object prefs);
        /// <summary>
        /// The bool is the native method's retval; the marshaller consumes the HRESULT itself and
        /// turns a failure into an exception.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool CommitChanges();
        [DispId(7)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool AddReadRequest([In, MarshalAs(UnmanagedType.BStr)] string name, [In, MarshalAs(UnmanagedType.Struct), Optional] object reserved);
        [DispId(8)]
        void DoReadRequest([In, MarshalAs(UnmanagedType.Struct)] object usage, [In, MarshalAs(UnmanagedType.Struct), Optional] object fname, [In, MarshalAs(UnmanagedType.Struct), Optional] object domain, [In, MarshalAs(UnmanagedType.Struct), Optional] object path, [In, MarshalAs(UnmanagedType.Struct), Optional] object expire, [In, MarshalAs(UnmanagedType.Struct), Optional] object reserved);
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool DoWriteRequest();
    }
}
