// RciServer: a stand-in for the client's outside servers (ID, licence and billing server, and
// one remote machine), listening on 127.0.0.1. Not a real server: for running and testing the
// client on this machine.
using System;
using System.Threading;

namespace Norsavex.RCI.Stubs
{
    internal static class Program
    {
        private const string Usage =
            "RciServer - stand-in for the Norsavex RCI ID, licence and billing server and one remote machine,\n" +
            "listening on 127.0.0.1 (for running and testing the client on this machine).\n" +
            "Usage: mono RciServer.exe <port> [remote-password [remote-folder]]";

        private static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 3 || !int.TryParse(args[0], out var port) || port < 0 || port > 65535)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            using (var server = new RciServer(port, args.Length > 1 ? args[1] : null, Console.Out))
            {
                server.RemoteFolder = args.Length > 2 ? args[2] : null;
                Console.WriteLine(Usage.Split('\n')[0]);
                Console.WriteLine("Listening on 127.0.0.1:" + server.Port);
                Console.WriteLine("Remote machine: ID " + server.RemoteId + ", password " + server.RemotePassword);
                Console.WriteLine("Remote files: " + (server.RemoteFolder ?? "none"));
                Console.WriteLine("Licences: none (always refused). Payment address: none.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
