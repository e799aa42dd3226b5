/*
 * A window shows the latest remote screen image scaled to fit, and while remote control is on it
 * turns local mouse and keyboard input into protocol messages for the send delegate. SetImage
 * replaces the picture and clears the cached image rectangle, which RemoteBounds recomputes
 * lazily. Mouse events use that rectangle to map pointer positions onto a 0–65535 grid. Keys come
 * from a low-level keyboard hook while the form is active, or from the form's own key events when
 * no hook is installed. Both paths meet in ProcessKey, which also handles the Ctrl+F12 full-screen
 * hotkey and input language switching. The embedded Header calls back through IHeaderOwner to
 * close the form or toggle full screen.
 */
namespace Norsavex.RCI
{
   using System;
   using System.Diagnostics;
   using System.Drawing;
   using System.Windows.Forms;
   using Norsavex.RCI.Input;
   using Norsavex.RCI.Protocol;
   using Norsavex.Windows.Forms;
   using Message = Norsavex.RCI.Protocol.Message;

   internal sealed class ViewForm : FormBase, IHeaderOwner
   {
      private Image image;
      /// <summary>
      /// Cached on-screen rectangle of the scaled image; null means it must be recomputed.
      /// </summary>
      private Rectangle? remoteBounds;
      private readonly Action<Message> send;
      private bool isFullScreen;
      /// <summary>
      /// Window state and bounds saved on entering full screen; null otherwise.
      /// </summary>
      private RestoreInfo restore;
      /// <summary>
      /// Handle of the installed keyboard hook; zero when none is installed, which moves key
      /// handling to OnKeyDown and OnKeyUp.
      /// </summary>
      private IntPtr nextHook;
      private NativeMethods.HookProc hookProc;
      /// <summary>
      /// True while the form is the active window; the hook passes keys on untouched otherwise.
      /// </summary>
      private bool active;
      private Header header;
      private bool remoteControl;

      public ViewForm(Action<Message> send)
      {
         this.send = send;
         Icon = RESX.ViewFormIcon;
         SetStyle(ControlStyles.ResizeRedraw
                  | ControlStyles.AllPaintingInWmPaint
                  | ControlStyles.OptimizedDoubleBuffer, true);

         Controls.Add(header = new Header(this));
         // Kept in a field so the delegate stays reachable for as long as the native hook may call
         // it.
         hookProc = LowLevelKeyboardProc;
      }

      public bool RemoteControl
      {
         get { return remoteControl; }
         set
         {
            if (remoteControl != value)
            {
               remoteControl = value;

               // Turning remote control off disposes the current image and drops the cached
               // bounds; using accepts a null image.
               if (!remoteControl)
               {
                  using (image)
                  {
                     image = null;
                  }

                  remoteBounds = null;
               }
            }
         }
      }

      /// <summary>
      /// Input is forwarded only when remote control is on and a picture has arrived.
      /// </summary>
      private bool RemoteControlCore
      {
         get { return RemoteControl && image != null; }
      }

      private Rectangle RemoteBounds
      {
         // Computed on first use after a size change or a new image cleared it, then reused.
         get { return remoteBounds ?? (remoteBounds = CalcImageBounds()).Value; }
      }

      protected override void OnFormClosing(FormClosingEventArgs e)
      {
         if (RemoteControl)
         {
            // While remote control is on, closing by the user is cancelled and only EndStream is
            // sent; other close reasons go ahead but still send EndStream.
            if (e.CloseReason == CloseReason.UserClosing)
            {
               e.Cancel = true;
            }

            send(new EndStream());
         }
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         if (image != null)
         {
            var g = e.Graphics;
            var rc = RemoteBounds;
            
            // Draws only when the image rectangle touches the invalidated area.
            if (rc.IntersectsWith(e.ClipRectangle))
            {
               g.DrawImage(image, rc);
            }
         }
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         // Cleared before calling the base, so anything run from SizeChanged that reads
         // RemoteBounds gets values for the new size.
         remoteBounds = null;
         base.OnSizeChanged(e);
      }

      /// <summary>
      /// Fits the image into the client area keeping its aspect ratio. Example: client 800×600 and
      /// image 1920×1080 give kw≈0.417, kh≈0.556 and k=0.417, so the result is 800×450, centred
      /// with 75 pixels above and below.
      /// </summary>
      private Rectangle CalcImageBounds()
      {
         var rc = ClientRectangle;

         if (image == null)
         {
            // Without an image the form's whole bounds are returned.
            return Bounds;
         }

         // Определяем коэффициенты масштабирования по ширине и высоте
         var imageSize = image.Size;
         float kw = ((float)rc.Width) / imageSize.Width;
         float kh = ((float)rc.Height) / imageSize.Height;

         // Вычисляем каким должен быть коэффициет масштабирования изображения
         float k = Math.Min(kw, kh);

         // The truncating casts may leave the result a pixel short of the client side.
         imageSize = new Size((int)(imageSize.Width * k), (int)(imageSize.Height * k));

         return rc.Extract(imageSize, ContentAlignment.MiddleCenter);
      }

      /// <summary>
      /// The first image also resizes the form so its client area matches the image: a 1280×720
      /// image with 16×39 pixels of border and caption makes Size 1296×759. Later images keep the
      /// current size.
      /// </summary>
      public void SetImage(Image image)
      {
         if (this.image != null)
         {
            // The old image is disposed while locked; the form then owns the new image and
            // disposes it later.
            lock (this.image)
            {
               using (this.image)
               {
                  this.image = null;
               }
            }
         }
         else
         {
            var imageSize = image.Size;
            var delta = Bounds.Size - ClientSize;
            var newSize = imageSize + delta;

            Size = newSize;
         }

         this.image = image;
         // A new image may have another size, so the cached rectangle is dropped.
         remoteBounds = null;
         Invalidate();
      }

      /// <summary>
      /// Entering full screen saves the state and the normal bounds, using RestoreBounds when
      /// maximized because Bounds then holds the maximized rectangle. It then removes the border
      /// and covers the screen the form is on. Leaving restores border, bounds and state in that
      /// order.
      /// </summary>
      public void ToggleViewMode()
      {
         isFullScreen = !isFullScreen;

         if (isFullScreen)
         {
            restore = new RestoreInfo
                      {
                         WindowState = WindowState,
                         Bounds =
                            WindowState == FormWindowState.Maximized ? RestoreBounds : Bounds
                      };

            FormBorderStyle = FormBorderStyle.None;
            Bounds = Screen.FromControl(this).Bounds;
            // Tells the header to show the restore icon and text.
            header.Maximized = true;
            WindowState = FormWindowState.Normal;
         }
         else
         {
            FormBorderStyle = FormBorderStyle.Sizable;
            Bounds = restore.Bounds;
            WindowState = restore.WindowState;
            header.Maximized = false;
            restore = null;
         }
      }

      private class RestoreInfo
      {
         public FormWindowState WindowState { get; set; }

         public Rectangle Bounds { get; set; }
      }

      protected override void OnMouseEnter(EventArgs e)
      {
         base.OnMouseEnter(e);
         // Enter and leave carry no location, so the current pointer position is sent.
         SendMouseEvent(PointToClient(Control.MousePosition));
      }

      protected override void OnMouseMove(MouseEventArgs e)
      {
         base.OnMouseMove(e);
         SendMouseEvent(e.Location);
      }

      protected override void OnMouseLeave(EventArgs e)
      {
         base.OnMouseLeave(e);
         SendMouseEvent(PointToClient(Control.MousePosition));
      }

      protected override void OnMouseDown(MouseEventArgs e)
      {
         base.OnMouseDown(e);
         // Press and release carry the button, moves send position only, and the wheel sends its
         // delta.
         SendMouseEvent(e.Location, 0, new MouseButton(true, e.Button));
      }

      protected override void OnMouseUp(MouseEventArgs e)
      {
         base.OnMouseUp(e);
         SendMouseEvent(e.Location, 0, new MouseButton(false, e.Button));
      }

      protected override void OnMouseWheel(MouseEventArgs e)
      {
         base.OnMouseWheel(e);
         SendMouseEvent(e.Location, e.Delta);
      }

      /// <summary>
      /// Maps a client point onto 0–65535 across the image rectangle. Example: bounds X=0 and width
      /// 800 with point X 400 give 400*65535/800 = 32767; a point in the band above the image gives
      /// a negative value, clamped to 0.
      /// </summary>
      private void SendMouseEvent(Point point, int delta = 0, MouseButton? button = null)
      {
         if (RemoteControlCore)
         {
            var bounds = RemoteBounds;

            // An empty rectangle would divide by zero, so nothing is sent then.
            if (bounds.Width > 0 && bounds.Height > 0)
            {
               int x = CoerceSize((point.X - bounds.X) * 65535 / bounds.Width);
               int y = CoerceSize((point.Y - bounds.Y) * 65535 / bounds.Height);
               
               send(new MouseEvent(new Point(x, y), delta, button ?? MouseButton.Empty));
            }
         }
      }

      private static int CoerceSize(int value)
      {
         // 65535 == 0xffff
         return value.LimitTo(0, 65535);
      }

      protected override void OnHandleCreated(EventArgs e)
      {
         base.OnHandleCreated(e);
         try
         {
            // WH_KEYBOARD_LL receives keystrokes for the whole desktop, which is why
            // LowLevelKeyboardProc checks active.
            nextHook = NativeMethods.SetWindowsHookEx(
               NativeMethods.WH_KEYBOARD_LL,
               hookProc,
               Process.GetCurrentProcess().MainModule.BaseAddress,
               0);
         }
         catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
         {
            // No user32 (Mono on Linux): without a hook the keys come from this form's own key
            // events (OnKeyDown/OnKeyUp).
         }
      }

      protected override void OnHandleDestroyed(EventArgs e)
      {
         if (nextHook != IntPtr.Zero)
         {
            // Unhooks once and resets the handle to zero.
            NativeMethods.UnhookWindowsHookEx(nextHook);
            nextHook = IntPtr.Zero;
         }

         base.OnHandleDestroyed(e);
      }

      protected override bool IsInputKey(Keys keyData)
      {
         // Without the hook every key, Tab, the arrows and Alt combinations included, goes to
         // OnKeyDown instead of dialog processing.
         return nextHook == IntPtr.Zero || base.IsInputKey(keyData);
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         base.OnKeyDown(e);

         // Used only when no hook exists; otherwise the hook has already sent the key.
         if (nextHook == IntPtr.Zero)
         {
            ProcessKey(e.KeyCode, true, e.Modifiers, Keyboard.GetKeyboardState(e.Modifiers));
            // Marked handled so the form does no further local processing of the key.
            e.Handled = true;
         }
      }

      protected override void OnKeyUp(KeyEventArgs e)
      {
         base.OnKeyUp(e);

         if (nextHook == IntPtr.Zero)
         {
            ProcessKey(e.KeyCode, false, e.Modifiers, Keyboard.GetKeyboardState(e.Modifiers));
            e.Handled = true;
         }
      }

      protected override void OnActivated(EventArgs e)
      {
         base.OnActivated(e);
         active = true;
      }

      protected override void OnDeactivate(EventArgs e)
      {
         active = false;
         base.OnDeactivate(e);
      }

      private unsafe IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
      {
         // Keys typed while another window is active, and negative codes, which the hook contract
         // requires to be passed on, go straight to the next hook.
         if (!active || nCode < 0)
         {
            return NativeMethods.CallNextHookEx(nextHook, nCode, wParam, lParam);
         }

         int wpar = wParam.ToInt32();

         if (wpar == NativeMethods.WM_SYSKEYDOWN || wpar == NativeMethods.WM_SYSKEYUP ||
             wpar == NativeMethods.WM_KEYDOWN || wpar == NativeMethods.WM_KEYUP)
         {
            // For low-level keyboard hooks lParam points to a KBDLLHOOKSTRUCT, whose virtual-key
            // code maps directly to Keys.
            var ptr = (NativeMethods.KBDLLHOOKSTRUCT*)lParam;
            var key = (Keys)(int)ptr->vkCode;
            bool isDown = wpar == NativeMethods.WM_SYSKEYDOWN || wpar == NativeMethods.WM_KEYDOWN;

            // The release of Ctrl+F12 and the keys listed as input keys stop here.
            if (ProcessKey(key, isDown, ModifierKeys, Keyboard.GetKeyboardState()))
            {
               // A nonzero return stops the key from reaching the focused window and later hooks.
               return NativeMethods.True;
            }
         }

         return NativeMethods.CallNextHookEx(nextHook, nCode, wParam, lParam);
      }

      /// <summary>
      /// Sends one key press or release to the remote side; modifiers are the modifier keys held and
      /// keyboardState the keys down at that moment. True if the key must not be processed
      /// locally as well.
      /// </summary>
      private bool ProcessKey(Keys key, bool isDown, Keys modifiers, byte[] keyboardState)
      {
            // Set when the key was handled as a hotkey and must not go out as a plain key event.
            bool hotkeyHandled = false;

            if (!isDown)
            {
               var toggle = ToggleInputLanguage.Current;

               // On release, a key completing the input language switch combination is sent as a
               // layout change instead of a plain key.
               if (toggle.ShouldSwitchInputLanguage(key, keyboardState))
               {
                  send(new KeyboardEvent(key, (ChangeLayoutHotKey)toggle.HotKey));
                  hotkeyHandled = true;
               }

               // Releasing F12 with Ctrl held and neither Shift nor Alt toggles full screen
               // locally and is never sent.
               if (key == Keys.F12 
                   && (modifiers & Keys.Control) == Keys.Control
                   && (modifiers & Keys.Shift) != Keys.Shift
                   && (modifiers & Keys.Alt) != Keys.Alt)
               {
                  ToggleViewMode();
                  return true;
               }
            }
            else
            {
               // The matching press is suppressed too, so the remote side never sees a lone F12
               // down.
               if (key == Keys.F12
                   && (modifiers & Keys.Control) == Keys.Control
                   && (modifiers & Keys.Shift) != Keys.Shift
                   && (modifiers & Keys.Alt) != Keys.Alt)
               {
                  hotkeyHandled = true;
               }
            }

            if (!hotkeyHandled)
            {
               send(new KeyboardEvent(key, isDown));
            }

            return Keyboard.IsInputKeys(key);
      }

      /// <summary>
      /// Explicit IHeaderOwner members route the header's requests to the form's own
      /// ClientRectangle, Close and SizeChanged.
      /// </summary>
      Rectangle IHeaderOwner.ClientRectangle
      {
         get { return ClientRectangle; }
      }

      void IHeaderOwner.Close()
      {
         Close();
      }

      event EventHandler IHeaderOwner.SizeChanged
      {
         add { SizeChanged += value; }
         remove { SizeChanged -= value; }
      }
   }
}
