/*
 * Builds a machine identifier by joining the processor ID read through WMI with the MAC address of
 * the first active, non-loopback IPv4 adapter, hashing that text with MD5 and rendering the hash
 * as text. Sources are read in a fixed order, processor first, and each empty result is skipped.
 * The MAC source blocks the caller: when no suitable adapter is present it polls on a separate
 * thread until one appears, so Get may wait without limit. If both sources give nothing, Get
 * throws.
 */
using System;

using System.Text;
using System.Management;
using System.Linq;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Threading;
using System.Runtime.InteropServices;
using Norsavex.RCI.Runtime.InteropServices;

class IdentificatorDataFactory
{
    interface IIdentificatorDataFactory
    {
        string Get();
    }

    class MacIdentificatorDataFactory : IIdentificatorDataFactory
    {
        class Factory
        {
            /// <summary>
            /// Holds the MAC text once found; null means no suitable adapter has been seen yet, and
            /// Init keeps trying until it is set.
            /// </summary>
            string data;

            public Factory()
            {
            }

            public string Get()
            {
                if (!Init())
                {
                    // The polling runs on a thread set to STA, where the COM connectivity check is
                    // made, and Join keeps Get synchronous, so data is non-null on return.
                    var thr = new Thread(DoWaitNetworkChange);
                    thr.SetApartmentState(ApartmentState.STA);
                    thr.Start();
                    thr.Join();
                }

                return data;
            }            

            void DoWaitNetworkChange()
            {
                while (!Init())
                {
                    // Retries every 30 seconds, or every second while the system reports a
                    // network, and there is no limit on the number of attempts.
                    for (int i = 0; i < 30; i++)
                    {
                        Thread.Sleep(1000);
                        if (IsConnected())
                            break;
                    }
                }
            }

            static bool IsConnected()
            {
                try
                {
                    return new INetworkListManager().IsConnected;
                }
                catch (Exception e) when (e is DllNotFoundException || e is COMException || e is NotSupportedException || e is TypeLoadException)
                {
                    // No COM here (Mono on Linux): the adapters are asked directly.
                    return NetworkInterface.GetIsNetworkAvailable();
                }
            }

            bool Init()
            {
                if (data == null)
                {
                    // Null from GetImpl leaves data null, so the next Init call searches the
                    // adapters again.
                    var d = GetImpl();
                    if (d != null)
                    {
                        data = d;
                        return true;
                    }
                    return false;
                }
                return true;
            }

            static string GetImpl()
            {
                // Only the first matching interface in enumeration order counts; later adapters
                // are ignored even if the first has an empty address.
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (networkInterface.OperationalStatus == OperationalStatus.Up
                        && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && networkInterface.Supports(NetworkInterfaceComponent.IPv4))
                    {
                        // Each byte becomes two lowercase hex digits, so the bytes
                        // 00-1A-2B-3C-4D-5E give "001a2b3c4d5e".
                        return networkInterface.GetPhysicalAddress().
                            GetAddressBytes().
                            Aggregate(new StringBuilder(),
                                      (b, bb) => b.Append(bb.ToString("x2"))).
                            ToString();
                    }
                }

                return null;
            }
        }        

        public string Get()
        {
            // A new Factory per call means nothing is cached between calls, and each call repeats
            // the search and any wait.
            return new Factory().Get();
        }
    }

    class ProcIdentificatorDataFactory : IIdentificatorDataFactory
    {
        static string GetImpl()
        {
            try
            {
                var query = new ManagementClass("win32_processor");
                foreach (var i in query.GetInstances())
                {
                    // Only the first processor instance is read; a missing or null property throws
                    // and is caught below, giving null.
                    return ((ManagementObject)i).Properties["processorID"].Value.ToString();
                }

                return null;
            }
            catch
            {
                return null;
            }            
        }

        public string Get()
        {
            var g = GetImpl();
            // Empty IDs become null so callers see a single "no data" value.
            if (string.IsNullOrEmpty(g))
            {
                return null;
            }
            return g;
        }
    }

    /// <summary>
    /// One shared instance builds the factory list once; GetCore still queries every source on each
    /// call.
    /// </summary>
    private static readonly IdentificatorDataFactory Instance = new IdentificatorDataFactory();

    private readonly IIdentificatorDataFactory[] factories;

    private IdentificatorDataFactory()
    {
        factories = new IIdentificatorDataFactory[]
        {
            new ProcIdentificatorDataFactory(),
            new MacIdentificatorDataFactory(),
        };
    }

    private string GetCore()
    {
        var builder = new StringBuilder();
        foreach(var data in factories)
        {
            var dt = data.Get();
            if (!string.IsNullOrEmpty(dt))
            {
                builder.Append(dt);
            }
        }
        // Nothing was gathered from any source, so there is no identifier to return.
        if (builder.Length == 0)
        {
            throw new InvalidOperationException();
        }
        var d = Encoding.UTF8.GetBytes(builder.ToString());
        // Bytes use plain decimal ToString with no padding, so bytes 0x0A and 0xFF give "10255"
        // and the result varies between 16 and 48 characters.
        return MD5.
            Create().
            ComputeHash(d).
            Aggregate(new StringBuilder(), 
            (b, v) => b.Append(v.ToString())).
            ToString();
    }

    public static string Get()
    {
        return Instance.GetCore();
    }
}
