using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.RCI;
using Norsavex.RCI.Protocol;
using Xunit;
using Message = Norsavex.RCI.Protocol.Message;

namespace Norsavex.Tests
{
	/// <summary>
	/// The remote view as the session drives it: frames in, input out, each message passed
	/// through its wire form. Without the low-level hook (Mono) the keys come from key events.
	/// </summary>
	public class RemoteViewTests
	{
		static T Wire<T>(T message) where T : Message
		{
			var data = message.ToArray();
			return (T)Message.FromArray(data, 0, data.Length);
		}

		/// <summary>
		/// Calls a control's protected On&lt;Event&gt; method, as the window's own message would.
		/// </summary>
		internal static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		static ViewForm Open(List<Message> sent, Size frame)
		{
			var view = new ViewForm(m => sent.Add(Wire(m))) { RemoteControl = true };
			view.Show();
			ShowFrame(view, frame);
			Application.DoEvents();
			return view;
		}

		static void ShowFrame(ViewForm view, Size frame)
		{
			using (var bitmap = new Bitmap(frame.Width, frame.Height))
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				view.SetImage(Wire(new ScreenFrame(stream.ToArray())).ToImage());
			}
		}

		[Fact]
		public void MouseIsScaledToTheShownFrameAndClamped()
		{
			var sent = new List<Message>();
			using (var view = Open(sent, new Size(200, 100)))
			{
				Assert.Equal(new Size(200, 100), view.ClientSize);
				// 400x400 shows the frame at 400x200, with 100 px bands above and below.
				view.ClientSize = new Size(400, 400);
				Application.DoEvents();
				foreach (var p in new[] { new Point(200, 200), new Point(0, 10), new Point(399, 390) })
					Raise(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
				Raise(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 150, 0));
				var moves = sent.OfType<MouseEvent>().Select(m => m.Position).ToArray();
				Assert.Equal(new[] { new Point(32767, 32767), new Point(0, 0), new Point(65371, 65535), new Point(16383, 16383) }, moves.Skip(moves.Length - 4));
				var down = sent.OfType<MouseEvent>().Last().Button;
				Assert.True(down.IsDown && down.Button == MouseButtons.Left);
				// A frame of another size (the remote resolution changed) is fitted anew: 100x200
				// shows at 200x400 from x=100.
				ShowFrame(view, new Size(100, 200));
				Raise(view, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 100, 200, 0));
				Assert.Equal(new Point(0, 32767), sent.OfType<MouseEvent>().Last().Position);

				// A user close only asks the remote side to end the session.
				view.Close();
				Assert.IsType<EndStream>(sent.Last());
				Assert.True(view.Visible);
				view.RemoteControl = false;
			}
		}

		[Fact]
		public void CtrlF12TogglesFullScreenAndIsNotSent()
		{
			var sent = new List<Message>();
			using (var view = Open(sent, new Size(200, 100)))
			{
				Raise(view, "OnKeyDown", new KeyEventArgs(Keys.F12 | Keys.Control));
				Raise(view, "OnKeyUp", new KeyEventArgs(Keys.F12 | Keys.Control));
				Assert.Equal(FormBorderStyle.None, view.FormBorderStyle);
				Raise(view, "OnKeyDown", new KeyEventArgs(Keys.F12));
				var keys = sent.OfType<KeyboardEvent>().ToArray();
				Assert.Single(keys);
				Assert.True(keys[0].Key == Keys.F12 && keys[0].IsDown && keys[0].EventType == KeyboardEventType.Input);
				view.RemoteControl = false;
			}
		}

		[Fact]
		public void LayoutSwitchKeyIsSentAsLayoutChange()
		{
			var sent = new List<Message>();
			using (var view = Open(sent, new Size(200, 100)))
			{
				// Alt+Shift, the default where the system setting is absent.
				Raise(view, "OnKeyDown", new KeyEventArgs(Keys.Menu | Keys.Alt));
				Raise(view, "OnKeyDown", new KeyEventArgs(Keys.ShiftKey | Keys.Shift | Keys.Alt));
				Raise(view, "OnKeyUp", new KeyEventArgs(Keys.ShiftKey | Keys.Alt));
				var last = sent.OfType<KeyboardEvent>().Last();
				Assert.Equal(KeyboardEventType.ChangeLayout, last.EventType);
				Assert.Equal(ChangeLayoutHotKey.Alt, last.HotKey);
				Assert.Equal(3, sent.OfType<KeyboardEvent>().Count());
				view.RemoteControl = false;
			}
		}
	}
}
