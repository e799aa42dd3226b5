/*
 * Shows a borderless animated progress indicator centered over an owner window, cycling through
 * the frames of an ImageAnimatable. A thread-pool timer only posts a private message to the window
 * handle, so each frame change runs on the UI thread: WndProc calls ChangeImage, which calls
 * SetBitmap to draw the frame. Two NativeWindow subclasses listen to the owner handle and to its
 * containing form. They recenter the indicator when those windows move or resize, and hide or show
 * it on minimize, maximize and restore. Run starts the animation, and closing stops the timer and
 * releases both subclassed handles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using static Norsavex.NativeMethods;

namespace Norsavex.Windows.Forms
{
	public sealed class ProgressWindow : Form
	{
		/// <summary>
		/// Private message id that CallBack posts and WndProc handles by advancing the frame.
		/// </summary>
		private const int ReflectChangeImage = 9284;

		private readonly ImageAnimatable animatable;

		private readonly NativeWindow owner;

		private readonly ParentWindow parent;

		private readonly CreateParams createParams;

		private readonly System.Threading.Timer timer;

		/// <summary>
		/// Index of the frame last drawn; ChangeImage advances it before drawing.
		/// </summary>
		private int index;

		/// <summary>
		/// Constant alpha passed to UpdateLayeredWindow: 255 while visible, 0 after HideWindow.
		/// </summary>
		private int opacity;

		/// <summary>
		/// Handle wrapper read from the timer thread; it is set when the handle is created and
		/// cleared when it is destroyed, so callbacks skip posting once the window is gone.
		/// </summary>
		private Win32WindowImpl window;

		public ProgressWindow(IWin32Window owner, ImageAnimatable animatable)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}
			opacity = byte.MaxValue;
			this.animatable = animatable ?? throw new ArgumentNullException("animatable");
			this.owner = OwnerWindow.Create(owner, this);
			parent = ParentWindow.Create(owner, this);
			createParams = CreateParamsInstance(owner, animatable.Size);
			// Created stopped, with -1 meaning no due time and no period; Run and ShowWindow start
			// it.
			timer = new System.Threading.Timer(CallBack, null, -1, -1);
		}

		protected override bool ShowWithoutActivation
		{
			get
			{
				return true;
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				// Falls back to the base parameters while createParams is still unassigned, for
				// example if the base constructor reads this property before the constructor body
				// runs.
				return createParams ?? base.CreateParams;
			}
		}

		public void Run()
		{
			// Shows the window without moving, resizing or activating it, since bounds already
			// come from CreateParams.
			NativeMethods.SetWindowPos(this, NativeMethods.HwndTop, 0, 0, 0, 0, WindowPositionFlags.NoSize | WindowPositionFlags.NoMove | WindowPositionFlags.NoZOrder | WindowPositionFlags.NoRedraw | WindowPositionFlags.NoActivate | WindowPositionFlags.ShowWindow | WindowPositionFlags.NoOwnerZOrder);
			if (parent != null)
			{
				// Making the containing form the Owner keeps the indicator above that form.
				Owner = parent.Form;
			}
			// Frames advance every 75 ms, starting 75 ms from now.
			timer.Change(75, 75);
		}

		private void UpdatePosition()
		{
			// Recenters on the owner's current bounds and moves only; the size stays fixed.
			Rectangle rectangle = NativeMethods.GetWindowRect(owner).Extract(animatable.Size, ContentAlignment.MiddleCenter, true);
			NativeMethods.SetWindowPos(this, NativeMethods.HwndTop, rectangle.X, rectangle.Y, 0, 0, WindowPositionFlags.NoSize | WindowPositionFlags.NoZOrder | WindowPositionFlags.NoRedraw | WindowPositionFlags.NoActivate | WindowPositionFlags.NoOwnerZOrder);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			Interlocked.Exchange(ref window, new Win32WindowImpl(Handle));
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Interlocked.Exchange(ref window, null);
			base.OnHandleDestroyed(e);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			// Stops new ticks, then releases the subclassed handles so the owner and its form stop
			// routing messages here.
			timer.Change(-1, -1);
			if (parent != null)
			{
				parent.ReleaseHandle();
			}
			owner.ReleaseHandle();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The timer is disposed only on an explicit Dispose; base.Dispose still runs
					// in finally if that throws.
					timer.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == ReflectChangeImage)
			{
				ChangeImage();
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		private void HideWindow()
		{
			// Opacity drops to zero before the final ChangeImage, so the frame redrawn while
			// hidden is fully transparent.
			Interlocked.Exchange(ref opacity, 0);
			timer.Change(-1, -1);
			NativeMethods.SetWindowPos(this, NativeMethods.HwndTop, 0, 0, 0, 0, WindowPositionFlags.NoSize | WindowPositionFlags.NoZOrder | WindowPositionFlags.NoRedraw | WindowPositionFlags.NoActivate | WindowPositionFlags.HideWindow | WindowPositionFlags.NoOwnerZOrder);
			ChangeImage();
		}

		private void ShowWindow()
		{
			Rectangle rectangle = NativeMethods.GetWindowRect(owner).Extract(animatable.Size, ContentAlignment.MiddleCenter, true);
			NativeMethods.SetWindowPos(this, NativeMethods.HwndTop, rectangle.X, rectangle.Y, 0, 0, WindowPositionFlags.NoSize | WindowPositionFlags.NoZOrder | WindowPositionFlags.NoRedraw | WindowPositionFlags.NoActivate | WindowPositionFlags.ShowWindow | WindowPositionFlags.NoOwnerZOrder);
			// First tick comes after 400 ms, then every 75 ms; opacity is back at 255 before then,
			// so the next frame drawn is opaque.
			timer.Change(400, 75);
			Interlocked.Exchange(ref opacity, 255);
		}

		private void SetBitmap(Bitmap bitmap)
		{
			if (bitmap.PixelFormat != PixelFormat.Format32bppArgb)
			{
				throw new ApplicationException("The bitmap must be 32ppp with alpha-channel.");
			}
			// Without Win32 there are no layered windows: the frame becomes the window's background.
			if (!HasWin32Api)
			{
				BackgroundImage = bitmap;
				return;
			}
			IWin32Window screenWindow = NativeMethods.ScreenWindow;
			using (DeviceContext screenContext = NativeMethods.GetDeviceContext(screenWindow))
			{
				try
				{
					using (DeviceContext memoryContext = screenContext.CreateCompatible())
					{
						IntPtr hbitmap = bitmap.GetHbitmap(Color.FromArgb(0));
						try
						{
							// The previous object is selected back before DeleteObject, because a
							// GDI bitmap still selected into a device context cannot be deleted.
							IntPtr previousObject = memoryContext.Select(hbitmap);
							try
							{
								// Pushes the frame at the window's current Location, with opacity
								// as the constant alpha.
								NativeMethods.UpdateLayeredWindow(this, screenContext, Location, bitmap.Size, memoryContext, Point.Empty, 0, opacity, 2);
							}
							finally
							{
								memoryContext.Select(previousObject);
							}
						}
						finally
						{
							NativeMethods.DeleteObject(hbitmap);
						}
					}
				}
				finally
				{
					screenContext.Release(screenWindow);
				}
			}
		}

		private void ChangeImage()
		{
			// Wraps to 0 past the last frame; with Count 3, successive calls draw frames 1, 2, 0,
			// 1.
			index++;
			if (index >= animatable.Count)
			{
				index = 0;
			}
			// Frames must be Bitmaps in 32bpp ARGB format, or the cast or SetBitmap throws.
			Bitmap bitmap = (Bitmap)animatable[index];
			SetBitmap(bitmap);
		}

		private void CallBack(object state)
		{
			// Reads the field once, so a concurrent OnHandleDestroyed cannot null it between the
			// check and the post.
			Win32WindowImpl target = window;
			if (target != null)
			{
				NativeMethods.PostMessage(target, ReflectChangeImage, null, null);
			}
		}

		private static CreateParams CreateParamsInstance(IWin32Window owner, Size size)
		{
			// Initial bounds are the animation size centered in the owner's window rectangle, so
			// the window is created in place.
			Rectangle rectangle = NativeMethods.GetWindowRect(owner).Extract(size, ContentAlignment.MiddleCenter, true);
			return new CreateParams
			{
				X = rectangle.X,
				Y = rectangle.Y,
				Width = rectangle.Width,
				Height = rectangle.Height,
				Style = 0,
				ExStyle = 524416,
				Caption = "ProgressWindow"
			};
		}

		/// <summary>
		/// Subclasses the form containing the owner control to follow its moves and resizes and its
		/// minimize, maximize and restore commands.
		/// </summary>
		private class ParentWindow : NativeWindow
		{
			private readonly ProgressWindow window;

			private readonly Form form;

			public Form Form => form;

			private ParentWindow(ProgressWindow window, Form form)
			{
				this.form = form;
				this.window = window;
				AssignHandle(form.Handle);
			}

			protected override void WndProc(ref Message m)
			{
				switch (m.Msg)
				{
				case 3:
					// Base handling runs first, so the position is recomputed from the form's
					// updated bounds.
					base.WndProc(ref m);
					window.UpdatePosition();
					break;
				case 5:
					base.WndProc(ref m);
					window.UpdatePosition();
					break;
				case 274:
				{
					base.WndProc(ref m);
					// Message 274 carries a system command in WParam; minimizing hides the
					// indicator, and maximizing or restoring shows it again.
					switch ((SystemCommand)(int)m.WParam)
					{
					case SystemCommand.Minimize:
						window.HideWindow();
						break;
					case SystemCommand.Maximize:
					case SystemCommand.Restore:
						window.ShowWindow();
						break;
					}
					break;
				}
				default:
					base.WndProc(ref m);
					break;
				}
			}

			public static ParentWindow Create(IWin32Window owner, ProgressWindow progressWindow)
			{
				// Returns null when the owner is not a Control or has no containing form, and the
				// window checks for null before using it.
				Form form = (owner as Control)?.FindForm();
				if (form != null)
				{
					return new ParentWindow(progressWindow, form);
				}
				return null;
			}
		}

		/// <summary>
		/// Subclasses the owner handle itself and recenters the indicator whenever message 5
		/// arrives.
		/// </summary>
		private class OwnerWindow : NativeWindow
		{
			private readonly ProgressWindow window;

			private OwnerWindow(ProgressWindow window)
			{
				this.window = window;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == 5)
				{
					base.WndProc(ref m);
					window.UpdatePosition();
				}
				else
				{
					base.WndProc(ref m);
				}
			}

			public static NativeWindow Create(IWin32Window owner, ProgressWindow progressWindow)
			{
				OwnerWindow ownerWindow = new OwnerWindow(progressWindow);
				ownerWindow.AssignHandle(owner.Handle);
				return ownerWindow;
			}
		}
	}
}
