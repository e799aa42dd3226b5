/*
 * Imports a dual COM interface with read-only browser and environment details: names, versions,
 * language settings, capability flags, and collection or profile objects, plus a ToString method.
 * Every member has an explicit DispId from 1 to 20 for late binding. Early-bound calls go through
 * the vtable, so the declared order must stay as it is.
 */
using System;
using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
    [ComImport()]
    [Guid("FECEAAA5-8405-11cf-8BA1-00AA00476DA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IOmNavigator
    {
        string AppCodeName
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string AppName
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string AppVersion
        {
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string UserAgent
        {
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// VariantBool marshals a 2-byte VARIANT_BOOL, where -1 is true and 0 is false, unlike the
        /// 4-byte BOOL used by the IUnknown interfaces in this namespace.
        /// </summary>
        bool JavaEnabled
        {
            [DispId(5)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        bool TaintEnabled
        {
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// Returned as an interface pointer, which the runtime wraps in a callable wrapper.
        /// </summary>
        IHTMLMimeTypesCollection MimeTypes
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        IHTMLPluginsCollection Plugins
        {
            [DispId(8)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        bool CookieEnabled
        {
            [DispId(9)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        /// <summary>
        /// OpsProfile and UserProfile share a type but have different DispIds, 10 and 20, so they
        /// are separate calls.
        /// </summary>
        IHTMLOpsProfile OpsProfile
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Interfaces do not inherit object's members, so this is a separate member. Only a call
        /// made through an IOmNavigator reference reaches DispId 11.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(11)]
        string ToString();

        string CpuClass
        {
            [DispId(12)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string SystemLanguage
        {
            [DispId(13)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// FHidden only marks the member as hidden when a type library is exported; marshaling and
        /// calls do not change.
        /// </summary>
        string BrowserLanguage
        {
            [DispId(14)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string UserLanguage
        {
            [DispId(15)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string Platform
        {
            [DispId(16)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        string AppMinorVersion
        {
            [DispId(17)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Also hidden in an exported type library; the value is a plain 32-bit int with no
        /// MarshalAs.
        /// </summary>
        int ConnectionSpeed
        {
            [DispId(18)]
            [TypeLibFunc(TypeLibFuncFlags.FHidden)]
            get;
        }

        bool OnLine
        {
            [DispId(19)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }

        IHTMLOpsProfile UserProfile
        {
            [DispId(20)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

    }
}
