// RciServer: the remote machine's screen. While a client controls it, the remote machine sends
// pictures it draws from its own state: the last pointer position, the buttons down and the keys
// received, so the client's input is seen to arrive.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Norsavex.RCI.Protocol;
using Message = Norsavex.RCI.Protocol.Message;
using Timer = System.Threading.Timer;

namespace Norsavex.RCI.Stubs
{
    public sealed partial class RciServer
    {
        /// <summary>
        /// The size of the remote machine's screen, in pixels.
        /// </summary>
        public static readonly Size ScreenSize = new Size(800, 500);

        /// <summary>
        /// A changed picture is sent at most this often.
        /// </summary>
        private const int FrameInterval = 100;

        private readonly Dictionary<TcpConnection, RemoteScreen> screens = new Dictionary<TcpConnection, RemoteScreen>();

        /// <summary>
        /// Runs after Answer for each message of a connection: a successful BeginRemoteControl
        /// starts the stream of pictures, input changes the next one, and EndStream stops the
        /// stream and confirms with EndStream.
        /// </summary>
        private void AnswerScreen(TcpConnection connection, Message message)
        {
            RemoteScreen screen;
            lock (sync)
                screens.TryGetValue(connection, out screen);

            switch (message)
            {
                case BeginRemoteControl begin when CheckRemote(begin.RemoteId, begin.Password) == RemoteConnectStatus.Success:
                    StopScreen(connection);
                    screen = new RemoteScreen(this, connection);
                    lock (sync)
                        screens[connection] = screen;
                    log.WriteLine("remote: session started, " + ScreenSize.Width + "x" + ScreenSize.Height);
                    screen.Start();
                    break;
                case MouseEvent mouse when screen != null:
                    log.WriteLine("remote: " + screen.Apply(mouse));
                    break;
                case KeyboardEvent key when screen != null:
                    log.WriteLine("remote: " + screen.Apply(key));
                    break;
                case EndStream _ when screen != null:
                    StopScreen(connection);
                    log.WriteLine("remote: session ended");
                    log.WriteLine("-> EndStream");
                    SendQuietly(connection, new EndStream());
                    break;
            }
        }

        /// <summary>
        /// Stops the pictures for the connection, if any; also when it is closed.
        /// </summary>
        private void StopScreen(TcpConnection connection)
        {
            RemoteScreen screen;
            lock (sync)
            {
                if (!screens.TryGetValue(connection, out screen))
                    return;
                screens.Remove(connection);
            }
            screen.Stop();
        }

        private void SendQuietly(TcpConnection connection, Message message)
        {
            connection.SendAsync(message, cancel.Token).ContinueWith(t => _ = t.Exception, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        private sealed class RemoteScreen
        {
            private const int KeyHistoryLength = 8;

            private readonly RciServer server;
            private readonly TcpConnection connection;
            private readonly Timer timer;
            private readonly List<string> keysDown = new List<string>();
            private readonly Queue<string> lastKeys = new Queue<string>();
            private Point position = new Point(-1, -1);
            private MouseButtons buttons;
            private int wheel;
            private string typed = string.Empty;
            private int layoutChanges;
            private int frames;
            private bool dirty = true;
            private bool stopped;

            public RemoteScreen(RciServer server, TcpConnection connection)
            {
                this.server = server;
                this.connection = connection;
                timer = new Timer(Tick, null, Timeout.Infinite, Timeout.Infinite);
            }

            /// <summary>
            /// Sends the first picture at once.
            /// </summary>
            public void Start()
            {
                Tick(null);
            }

            public void Stop()
            {
                lock (this)
                {
                    stopped = true;
                    timer.Dispose();
                }
            }

            public string Apply(MouseEvent e)
            {
                lock (this)
                {
                    // 0..65535 on both axes spans the whole screen.
                    position = new Point(e.Position.X * (ScreenSize.Width - 1) / 65535, e.Position.Y * (ScreenSize.Height - 1) / 65535);
                    wheel += e.WheelDelta;
                    var text = "mouse " + e.Position.X + "," + e.Position.Y + " -> pixel " + position.X + "," + position.Y;
                    if (!e.Button.IsEmpty)
                    {
                        // MouseButtons are flags; one event may carry more than one button.
                        var button = e.Button.Button;
                        buttons = e.Button.IsDown ? buttons | button : buttons & ~button;
                        text += ", " + button + (e.Button.IsDown ? " down" : " up");
                    }
                    if (e.WheelDelta != 0)
                        text += ", wheel " + e.WheelDelta;
                    dirty = true;
                    return text;
                }
            }

            public string Apply(KeyboardEvent e)
            {
                lock (this)
                {
                    string text;
                    var key = e.Key;
                    if (e.EventType == KeyboardEventType.ChangeLayout)
                    {
                        layoutChanges++;
                        keysDown.Clear();
                        text = "layout change (" + e.HotKey + ") on release of " + key;
                    }
                    else
                    {
                        keysDown.Remove(key.ToString());
                        if (e.IsDown)
                        {
                            Type((int)key);
                            keysDown.Add(key.ToString());
                        }
                        text = "key " + key + (e.IsDown ? " down" : " up");
                    }
                    lastKeys.Enqueue(text.Replace("key ", string.Empty));
                    while (lastKeys.Count > KeyHistoryLength)
                        lastKeys.Dequeue();
                    dirty = true;
                    return text;
                }
            }

            private bool ButtonsDown => buttons != MouseButtons.None;

            /// <summary>
            /// Letters, digits and the space bar (virtual-key codes) add to the typed text;
            /// Backspace takes one off.
            /// </summary>
            private void Type(int key)
            {
                var shift = keysDown.Any(k => k.EndsWith("ShiftKey", StringComparison.Ordinal));
                if (key >= 'A' && key <= 'Z')
                    typed += shift ? (char)key : char.ToLowerInvariant((char)key);
                else if (key >= '0' && key <= '9')
                    typed += (char)key;
                else if (key == ' ')
                    typed += " ";
                else if (key == 8 && typed.Length > 0)
                    typed = typed.Substring(0, typed.Length - 1);
                if (typed.Length > 40)
                    typed = typed.Substring(typed.Length - 40);
            }

            private void Tick(object state)
            {
                byte[] picture = null;
                lock (this)
                {
                    if (stopped)
                        return;
                    if (dirty)
                    {
                        dirty = false;
                        frames++;
                        picture = Draw();
                    }
                }
                if (picture != null)
                    server.SendQuietly(connection, new ScreenFrame(picture));
                lock (this)
                {
                    if (!stopped)
                        timer.Change(FrameInterval, Timeout.Infinite);
                }
            }

            /// <summary>
            /// The picture of the screen as PNG.
            /// </summary>
            private byte[] Draw()
            {
                using (var bitmap = new Bitmap(ScreenSize.Width, ScreenSize.Height))
                using (var g = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 14f, GraphicsUnit.Pixel))
                using (var big = new Font(FontFamily.GenericSansSerif, 22f, FontStyle.Bold, GraphicsUnit.Pixel))
                {
                    g.Clear(Color.FromArgb(32, 64, 112));
                    using (var grid = new Pen(Color.FromArgb(48, 84, 136)))
                    {
                        for (var x = 0; x < ScreenSize.Width; x += 50)
                            g.DrawLine(grid, x, 0, x, ScreenSize.Height);
                        for (var y = 0; y < ScreenSize.Height; y += 50)
                            g.DrawLine(grid, 0, y, ScreenSize.Width, y);
                    }

                    g.DrawString("Remote machine " + server.RemoteId + " (stand-in)", big, Brushes.White, 20, 40);
                    var lines = new[]
                    {
                        "Pointer: " + (position.X < 0 ? "-" : position.X + ", " + position.Y),
                        "Buttons down: " + (ButtonsDown ? buttons.ToString() : "none"),
                        "Wheel: " + wheel,
                        "Keys down: " + (keysDown.Count == 0 ? "none" : string.Join(" ", keysDown)),
                        "Last keys: " + string.Join(", ", lastKeys),
                        "Typed: " + typed,
                        "Layout changes: " + layoutChanges,
                        "Frame " + frames,
                    };
                    for (var i = 0; i < lines.Length; i++)
                        g.DrawString(lines[i], font, Brushes.White, 20, 90 + i * 24);

                    // The pointer: a cross, with a filled circle while a button is down.
                    if (position.X >= 0)
                    {
                        using (var pen = new Pen(Color.Yellow, 2))
                        {
                            g.DrawLine(pen, position.X - 12, position.Y, position.X + 12, position.Y);
                            g.DrawLine(pen, position.X, position.Y - 12, position.X, position.Y + 12);
                        }
                        if (ButtonsDown)
                            g.FillEllipse(Brushes.OrangeRed, position.X - 8, position.Y - 8, 16, 16);
                    }

                    using (var stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Png);
                        return stream.ToArray();
                    }
                }
            }
        }
    }
}
