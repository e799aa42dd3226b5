// RciServer: a stand-in for the outside servers the client talks to (the ID server, the licence
// server, the billing server and one remote machine), for running and testing the client on
// this machine. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.Stubs
{
    /// <summary>
    /// Assigns each client an ID derived from its fingerprint and a fresh session password,
    /// keeps permanent passwords for the life of the process, refuses every licence (it reports
    /// none), answers payment requests without an address unless PaymentUrl is set, and plays
    /// one remote machine whose ID and password are fixed at start.
    /// </summary>
    public sealed partial class RciServer : IDisposable
    {
        private const string PasswordChars = "abcdefghijkmnpqrstuvwxyz23456789";

        private readonly TcpListener listener;
        private readonly TextWriter log;
        private readonly Random random = new Random();
        private readonly object sync = new object();
        private readonly Dictionary<int, string> sessionPasswords = new Dictionary<int, string>();
        private readonly Dictionary<int, string> permanentPasswords = new Dictionary<int, string>();
        private readonly List<TcpConnection> connections = new List<TcpConnection>();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();

        /// <param name="port">0 takes a free port; Port tells which.</param>
        /// <param name="remotePassword">The remote machine's password; null makes one up.</param>
        public RciServer(int port, string remotePassword = null, TextWriter log = null)
        {
            this.log = log ?? TextWriter.Null;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            RemoteId = GetIdentifier("remote machine of the stand-in");
            RemotePassword = remotePassword ?? NewPassword();
            _ = AcceptAsync();
        }

        public int Port { get; }

        public int RemoteId { get; }

        public string RemotePassword { get; }

        /// <summary>
        /// The address sent for RequestPaymentUrl; null (the default) answers unpaid.
        /// </summary>
        public string PaymentUrl { get; set; }

        public string GetSessionPassword(int id)
        {
            lock (sync)
                return sessionPasswords.TryGetValue(id, out var value) ? value : null;
        }

        /// <summary>
        /// 9 digits from the MD5 of the fingerprint, so a machine keeps its ID.
        /// </summary>
        public static int GetIdentifier(string fingerprint)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(fingerprint ?? string.Empty));
                return 100000000 + (int)(BitConverter.ToUInt32(hash, 0) % 900000000u);
            }
        }

        private string NewPassword()
        {
            lock (random)
                return new string(Enumerable.Range(0, 6).Select(_ => PasswordChars[random.Next(PasswordChars.Length)]).ToArray());
        }

        private async Task AcceptAsync()
        {
            while (!cancel.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception) when (cancel.IsCancellationRequested)
                {
                    return;
                }
                catch (SocketException)
                {
                    continue;
                }
                _ = ServeAsync(new TcpConnection(client));
            }
        }

        private async Task ServeAsync(TcpConnection connection)
        {
            lock (sync)
                connections.Add(connection);
            var session = new Session();
            try
            {
                await connection.ReadAsync(batch =>
                {
                    foreach (var message in batch)
                    {
                        log.WriteLine("<- " + message);
                        foreach (var reply in Answer(session, message))
                        {
                            log.WriteLine("-> " + reply);
                            connection.SendAsync(reply, cancel.Token).Wait();
                        }
                        AnswerScreen(connection, message);
                    }
                }, cancel.Token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                if (!cancel.IsCancellationRequested)
                    log.WriteLine("connection ended: " + e.Message);
            }
            finally
            {
                lock (sync)
                    connections.Remove(connection);
                StopScreen(connection);
                connection.Dispose();
                log.WriteLine("client " + session.Id + " left");
            }
        }

        private IEnumerable<Message> Answer(Session session, Message message)
        {
            switch (message)
            {
                case Register register:
                    session.Id = GetIdentifier(register.Fingerprint);
                    string permanent;
                    var password = NewPassword();
                    lock (sync)
                    {
                        sessionPasswords[session.Id] = password;
                        permanentPasswords.TryGetValue(session.Id, out permanent);
                    }
                    yield return new ConnectionInfo(session.Id, null);
                    yield return new ConnectionStatus(ConnectedStatus.LicenseNotFound);
                    yield return new PasswordChanged(PasswordKind.Session, password);
                    yield return new PasswordChanged(PasswordKind.Permanent, permanent ?? string.Empty);
                    break;
                case SetPassword set when session.Id != 0:
                    lock (sync)
                    {
                        var store = set.Kind == PasswordKind.Permanent ? permanentPasswords : sessionPasswords;
                        if (string.IsNullOrEmpty(set.Value))
                            store.Remove(session.Id);
                        else
                            store[session.Id] = set.Value;
                    }
                    yield return new PasswordChanged(set.Kind, set.Value ?? string.Empty);
                    break;
                case BeginRemoteConnect begin:
                    yield return new RemoteConnectResult(begin.Kind, begin.RemoteId, CheckRemote(begin.RemoteId, begin.Password));
                    break;
                case RequestLicenseInfo _:
                    yield return new ResponseLicenseInfo(null);
                    break;
                case RequestPaymentUrl _:
                    yield return new ResponsePaymentUrl(PaymentUrl);
                    break;
                case FileSystemMessage files when session.Id != 0:
                    var answer = AnswerFiles(files);
                    if (answer != null)
                        yield return answer;
                    break;
                case WatchContacts watch:
                    foreach (var reply in Watch(watch))
                        yield return reply;
                    break;
                case OrderLicense order:
                    Order(session.Id, order);
                    break;
            }
        }

        /// <summary>
        /// The remote machine takes its own password. A registered client takes its session or
        /// permanent password, but the stand-in relays no sessions between clients, so it answers
        /// busy. Any other ID is unknown.
        /// </summary>
        private RemoteConnectStatus CheckRemote(int id, string password)
        {
            if (id == RemoteId)
                return password == RemotePassword ? RemoteConnectStatus.Success : RemoteConnectStatus.InvalidPassword;
            lock (sync)
            {
                if (!sessionPasswords.TryGetValue(id, out var session))
                    return RemoteConnectStatus.InvalidIdentificator;
                permanentPasswords.TryGetValue(id, out var permanent);
                return !string.IsNullOrEmpty(password) && (password == session || password == permanent)
                    ? RemoteConnectStatus.ClientIsBusy
                    : RemoteConnectStatus.InvalidPassword;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
            listener.Stop();
            lock (sync)
            {
                foreach (var connection in connections)
                    connection.Dispose();
            }
        }

        private sealed class Session
        {
            public int Id;
        }
    }
}
