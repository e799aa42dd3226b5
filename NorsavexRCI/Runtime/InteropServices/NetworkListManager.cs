using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Norsavex.RCI.Runtime.InteropServices
{
    /// <summary>
    /// Layout must match the native structure, with 4-byte packing and field order as shown.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4), CLSCompliant(false)]
    public struct SimulatedProfileInfo
    {
        /// <summary>
        /// Fixed buffer of 256 UTF-16 code units. An array of any other length fails to marshal.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public UInt16[] ProfileName;
        /// <summary>
        /// Flags from ConnectionCost.
        /// </summary>
        public ConnectionCost cost;
        public UInt32 UsageInMegabytes;
        public UInt32 DataLimitInMegabytes;
    }

    /// <summary>
    /// Bit flags, so several can be set at once. Test each bit with a mask rather than with
    /// equality, because for example IPv4 internet combined with IPv6 subnet is 0x140.
    /// </summary>
    [Flags]
    public enum Connectivity
    {
        /// <summary>
        /// Zero means no bit is set, so HasFlag(Disconnected) is always true. Compare with equality
        /// instead.
        /// </summary>
        Disconnected = 0x0,

        IPV4NoTraffic = 0x1,

        IPV6NoTraffic = 0x2,

        IPV4SubNet = 0x00000010,

        /// <summary>
        /// Local network access
        /// </summary>
        IPV4LocalNetwork = 0x00000020,

        /// <summary>
        /// Internet access
        /// </summary>
        IPV4Internet = 0x00000040,

        IPV6SubNet = 0x00000100,

        IPV6LocalNetwork = 0x00000200,

        IPV6Internet = 0x00000400

    }

    /// <summary>
    /// The low bits give the cost type and the high bits give state flags. One value can combine
    /// both, for example Variable together with Roaming is 0x40004.
    /// </summary>
    [Flags]
    public enum ConnectionCost
    {
        Unknown = 0x0,
        Unrestricted = 0x1,
        Fixed = 0x2,
        Variable = 0x4,
        OverDataLimit = 0x00010000,
        Congested = 0x00020000,
        Roaming = 0x00040000,
        ApproachingDataLimit = 0x00080000
    }

    /// <summary>
    /// Domain state of a network or connection as reported by the system.
    /// </summary>
    public enum DomainType
    {
        NonDomainNetwork = 0x0,
        DomainNetwork = 0x00000001,
        DomainAuthenticated = 0x2
    }

    /// <summary>
    /// Filter passed to GetNetworks. All is Connected combined with Disconnected.
    /// </summary>
    public enum EnumNetwork
    {
        Connected = 1,
        Disconnected = 2,
        All = 3
    }

    /// <summary>
    /// Changing a network's category with SetCategory affects firewall rules for that network and
    /// may need elevated rights.
    /// </summary>
    public enum NetworkCategory
    {
        Public = 0x00000000,
        Private = 0x00000001,
        DomainAuthenticated = 0x00000002
    }

    /// <summary>
    /// COM interface for one network. The GUID and DispId values must match the system interface,
    /// or calls fail or go to the wrong method.
    /// </summary>
    [ComImport]
    [CLSCompliant(false)]
    [Guid("DCB00002-570F-4A9B-8D69-199FDBA5723B")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface INetwork
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName();

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetName([In, MarshalAs(UnmanagedType.BStr)] string szNetworkNewName);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDescription();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDescription([In, MarshalAs(UnmanagedType.BStr)] string szDescription);

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetNetworkId();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        DomainType GetDomainType();

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworkConnections GetNetworkConnections();

        /// <summary>
        /// Each pair holds the low and high 32-bit halves of a 64-bit file time. Combine them as
        /// high shifted left 32, OR low.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetTimeCreatedAndConnected(out uint pdwLowDateTimeCreated, out uint pdwHighDateTimeCreated, out uint pdwLowDateTimeConnected, out uint pdwHighDateTimeConnected);

        [DispId(9)]
        bool IsConnectedToInternet { [DispId(9)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(10)]
        bool IsConnected { [DispId(10)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Connectivity GetConnectivity();

        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        NetworkCategory GetCategory();

        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCategory([In] NetworkCategory NewCategory);
    }

    /// <summary>
    /// Enumerator of networks. foreach works through GetEnumerator, which marshals the COM
    /// enumerator to an IEnumerator.
    /// </summary>
    [ComImport]
    [CLSCompliant(false)]
    [Guid("DCB00003-570F-4A9B-8D69-199FDBA5723B")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IEnumNetworks : System.Collections.IEnumerable
    {
        /// <summary>
        /// The reserved DispId -4 marks the new-enum member that COM uses for enumeration.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// Only one element can be returned through the out parameter, so celt must be 1.
        /// pceltFetched is 0 when the end is reached.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out INetwork rgelt, [In, Out] ref uint pceltFetched);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Skip([In] uint celt);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Reset();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworks Clone();
    }

    /// <summary>
    /// COM interface for one connection through an adapter to a network.
    /// </summary>
    [ComImport]
    [CLSCompliant(false)]
    [Guid("DCB00005-570F-4A9B-8D69-199FDBA5723B")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface INetworkConnection
    {
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetwork GetNetwork();

        [DispId(2)]
        bool IsConnectedToInternet { [DispId(2)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(3)]
        bool IsConnected { [DispId(3)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Connectivity GetConnectivity();

        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetConnectionId();

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Guid GetAdapterId();

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        DomainType GetDomainType();
    }

    /// <summary>
    /// Enumerator of connections, used the same way as IEnumNetworks.
    /// </summary>
    [ComImport]
    [CLSCompliant(false)]
    [Guid("DCB00006-570F-4A9B-8D69-199FDBA5723B")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    public interface IEnumNetworkConnections : System.Collections.IEnumerable
    {
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// As with IEnumNetworks.Next, request one element at a time.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out INetworkConnection rgelt, [In, Out] ref uint pceltFetched);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Skip([In] uint celt);

        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Reset();

        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworkConnections Clone();
    }

    /// <summary>
    /// CoClass lets code write new INetworkListManager() to create the NetworkListManager object.
    /// </summary>
    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), CoClass(typeof(NetworkListManager)), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), CLSCompliant(false)]
    public interface INetworkListManager
    {
        /// <summary>
        /// Flags chooses connected, disconnected or all networks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworks GetNetworks([In] EnumNetwork Flags);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetwork GetNetwork([In] Guid gdNetworkId);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IEnumNetworkConnections GetNetworkConnections();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        INetworkConnection GetNetworkConnection([In] Guid gdNetworkConnectionId);

        [DispId(5)]
        bool IsConnectedToInternet { [MethodImpl(MethodImplOptions.InternalCall)] [DispId(5)] get; }

        [DispId(6)]
        bool IsConnected { [DispId(6)] [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Connectivity GetConnectivity();

        /// <summary>
        /// The simulated profile overrides the reported cost information until
        /// ClearSimulatedProfileInfo is called.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSimulatedProfileInfo([In] ref SimulatedProfileInfo pSimulatedInfo);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void ClearSimulatedProfileInfo();
    }

    /// <summary>
    /// The Windows Network List Manager object (CLSID_NetworkListManager); create it as
    /// new INetworkListManager(). COM only: elsewhere creating it throws.
    /// </summary>
    [ComImport, Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"), ClassInterface(ClassInterfaceType.None), CLSCompliant(false)]
    public class NetworkListManager
    {
    }
}
