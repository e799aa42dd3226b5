/*
 * A thin strip sits at the top centre of its owner and grows from 5 pixels to twice the font
 * height when the pointer rests on it, offering pin, full-screen and close buttons. Mouse enter
 * and leave restart a one-shot 300 ms timer, whose thread-pool callback posts ToggleMessage back
 * to the window. WndProc then expands or collapses according to whether the pointer is still
 * inside. A second timer is restarted whenever the hot button, pin or expanded state changes; it
 * posts ShowToolTipMessage so the tooltip follows the button under the pointer. Clicks are
 * forwarded to the IHeaderOwner, whose SizeChanged event keeps the strip centred.
 */
namespace Norsavex.RCI
{
   using System;
   using System.Drawing;
   using System.IO;
   using System.Threading;
   using System.Windows.Forms;
   using Norsavex.Drawing;
   using Norsavex.Windows.Forms;
   using Svg;
   using ButtonState = Norsavex.Windows.Forms.ButtonState;
   using Timer = System.Threading.Timer;

   internal class Header : ControlBase
   {
      #region [.fields & constants.]

      /// <summary>
      /// Delay in milliseconds after the last enter or leave before the pointer position is
      /// checked, so the expand or collapse decision uses where the pointer is then.
      /// </summary>
      private const int ToggleTimeout = 300;
      private const int ShowToolTipTimeout = 300;
      /// <summary>
      /// Private window message numbers posted by the timer callbacks; WndProc consumes both and
      /// does not pass them to the base.
      /// </summary>
      private const int ToggleMessage = 1044;
      private const int ShowToolTipMessage = 1045;
      /// <summary>
      /// Starting size of 400 pixels wide at the collapsed height; the constants are compile-time
      /// values, so their declaration after this field does not matter.
      /// </summary>
      private static readonly Size DefaultSizeValue = new Size(WidthDefaultValue, CollapsedHeight);
      private const int WidthDefaultValue = 400;
      private const int CollapsedHeight = 5;

      private Size buttonSize;
      /// <summary>
      /// One-shot timer (period Timeout.Infinite) whose callback runs on a thread-pool thread; each
      /// Change restarts it, so only the last restart within 300 ms leads to a toggle.
      /// </summary>
      private Timer timer;
      private readonly IHeaderOwner owner;
      /// <summary>
      /// Wrapper around this control's handle used by Post; it is set only in OnHandleCreated.
      /// </summary>
      private IWin32Window window;
      /// <summary>
      /// Height used when expanded, twice the font height, recomputed when the font changes.
      /// </summary>
      private int expandedHeight;
      private bool expanded;
      private bool maximized;
      /// <summary>
      /// Button under the pointer; it drives hover rendering and which tooltip is shown.
      /// </summary>
      private Button hotButton;
      private Button mouseDownButton;
      private bool pinned;
      private Timer toolTip;
      #endregion

      #region [.ctor().]
      /// <summary>
      /// The timers are created stopped; buttonSize must be computed before the SVG icons, because
      /// CreateSvgImage rasterises each icon at that size.
      /// </summary>
      public Header(IHeaderOwner owner)
      {
         SetStyle(ControlStyles.UserPaint
                  | ControlStyles.ResizeRedraw
                  | ControlStyles.FixedHeight
                  | ControlStyles.AllPaintingInWmPaint
                  | ControlStyles.OptimizedDoubleBuffer, true);
         SetStyle(ControlStyles.ContainerControl | ControlStyles.Selectable, false);

         this.owner = owner;
         timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
         toolTip = new Timer(ShowToolTipCallback, null, Timeout.Infinite, Timeout.Infinite);
         expandedHeight = GetExpandedHeight();
         buttonSize = CreateButtonSize();
         hotButton = Button.None;

         PinImage = CreateSvgImage("pin-3-svgrepo-com.svg");
         MaximizeImage = CreateSvgImage("maximize-svgrepo-com.svg");
         MinimizeImage = CreateSvgImage("minimize-svgrepo-com.svg");
         CloseImage = CreateSvgImage("close-svgrepo-com.svg");

         // Subscribes to the owner's SizeChanged; Dispose removes the handler again.
         WireEvents(true);
      }

      #endregion

      #region [.properties.]

      public bool Pinned
      {
         get { return pinned; }
         set
         {
            if (pinned != value)
            {
               pinned = value;

               // On unpin, the toggle timer restarts so the strip collapses if the pointer has
               // already left; while pinned OnTimer posts nothing, so the strip keeps its height.
               if (!value)
               {
                  timer.Change(ToggleTimeout, Timeout.Infinite);
               }

               // The pin tooltip switches between pin and unpin texts, so it is shown again after
               // the delay.
               toolTip.Change(ShowToolTipTimeout, Timeout.Infinite);
               Invalidate();
            }
         }
      }

      public bool Expanded
      {
         get { return expanded; }
         private set
         {
            if (expanded != value)
            {
               expanded = value;
               // Changing Height is what reveals or hides the buttons, since their squares are
               // sized from the client height.
               Height = value ? expandedHeight : CollapsedHeight;
               toolTip.Change(ShowToolTipTimeout, Timeout.Infinite);
               Invalidate();
            }
         }
      }

      /// <summary>
      /// Only selects the icon and tooltip of the size button; the owner sets it when entering or
      /// leaving full screen.
      /// </summary>
      public bool Maximized
      {
         get { return maximized; }
         set
         {
            if (maximized != value)
            {
               maximized = value;
               Invalidate();
            }
         }
      }

      private Button HotButton
      {
         get { return hotButton; }
         set
         {
            if (hotButton != value)
            {
               hotButton = value;
               // Each change restarts the tooltip delay, so the tooltip appears 300 ms after the
               // pointer settles on a button, or is hidden over empty space.
               toolTip.Change(ShowToolTipTimeout, Timeout.Infinite);
               Invalidate();
            }
         }
      }

      private Button MouseDownButton
      {
         get { return mouseDownButton; }
         set
         {
            if (mouseDownButton != value)
            {
               mouseDownButton = value;
               Invalidate();
            }
         }
      }

      protected override LayoutItemType LayoutItemType
      {
         get { return LayoutItemType.Field; }
      }

      protected override Size DefaultSize
      {
         get { return DefaultSizeValue; }
      }

      #endregion

      #region [.protected.]

      /// <summary>
      /// Unsubscribing runs first, and base.Dispose still runs if it throws.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         try
         {
            WireEvents(false);
         }
         finally
         {
            base.Dispose(disposing);
         }
      }

      /// <summary>
      /// Only the expanded height follows the font; buttonSize and the rasterised icons keep the
      /// size from construction.
      /// </summary>
      protected override void OnFontChanged(EventArgs e)
      {
         base.OnFontChanged(e);
         expandedHeight = GetExpandedHeight();
      }

      /// <summary>
      /// Positions the strip once at creation; afterwards the owner's SizeChanged repositions it.
      /// </summary>
      protected override void OnHandleCreated(EventArgs e)
      {
         base.OnHandleCreated(e);
         window = new NativeMethods.Win32WindowImpl(Handle);
         SetPosition();
      }

      protected override void OnMouseEnterImpl(EventArgs e)
      {
         base.OnMouseEnterImpl(e);

         // Дополнительно стартуем таймер, потому что мы не ждём активности мыши
         timer.Change(ToggleTimeout, Timeout.Infinite);
         // Enter carries no coordinates, so the hot button is taken from the current pointer
         // position.
         HotButton = HitTest(PointToClient(Control.MousePosition));
      }

      protected override void OnMouseMoveImpl(MouseEventArgs e)
      {
         base.OnMouseMoveImpl(e);
         HotButton = HitTest(e.Location);
      }

      protected override void OnMouseLeaveImpl(EventArgs e)
      {
         base.OnMouseLeaveImpl(e);

         // Этот метод аналогичен OnMouseEnterImpl
         timer.Change(ToggleTimeout, Timeout.Infinite);
         HotButton = HitTest(PointToClient(Control.MousePosition));
      }

      protected override void OnMouseDownImpl(MouseEventArgs e)
      {
         base.OnMouseDownImpl(e);

         if (e.Button == MouseButtons.Left)
         {
            // Only the left button arms a click; other buttons leave MouseDownButton as it is.
            MouseDownButton = HitTest(e.Location);
         }
      }

      protected override void OnMouseUpImpl(MouseEventArgs e)
      {
         base.OnMouseUpImpl(e);

         var button = HitTest(e.Location);

         // A click counts only when press and release land on the same button; releasing elsewhere
         // cancels it.
         if (MouseDownButton != Button.None && button == MouseDownButton)
         {
            switch (button)
            {
               case Button.Close:
                  owner.Close();
                  break;
               case Button.Size:
                  owner.ToggleViewMode();
                  break;
               case Button.Pin:
                  Pinned = !Pinned;
                  break;
            }
         }

         // Cleared after every release, whatever the outcome, so the pressed look ends.
         MouseDownButton = Button.None;
      }

      /// <summary>
      /// A button is drawn pressed only when it is both the pressed one and under the pointer, so
      /// dragging off a pressed button shows it normal.
      /// </summary>
      private void RenderButton(DrawingContext dc, Image image, Button button, Button hot, Button down)
      {
         var rc = GetButtonRectangle(button);
         var dc2 = dc.Create(rc);
         var state = ButtonState.Normal;

         if (down == button && hot == button)
         {
            state |= ButtonState.MousePressed | ButtonState.Hot;
         }

         if (hot == button)
         {
            state |= ButtonState.Hot;
         }

         WindowsButtonRenderer.Current.Render(dc2, new ButtonImpl(state));
         // The icon is centred in the square at buttonSize, the font height, on top of what the
         // renderer drew.
         dc.DrawImage(image, rc.Extract(buttonSize, ContentAlignment.MiddleCenter, true));
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         var rc = ClientRectangle;
         var clip = e.ClipRectangle;
         var graphics = e.Graphics;
         var dc = new DrawingContext(graphics, rc, clip);

         // The background covers the whole strip, so in the collapsed state only this 5-pixel band
         // is visible.
         dc.FillRectangle(SystemBrushes.ActiveBorder);

         if (Expanded)
         {
            var hot = HotButton;
            var down = MouseDownButton;

            // While pinned the pin button is passed as both hot and pressed, so it stays drawn
            // pushed in.
            RenderButton(dc, PinImage, Button.Pin, pinned ? Button.Pin : hot, pinned ? Button.Pin : down);
            RenderButton(dc, Maximized ? MinimizeImage : MaximizeImage, Button.Size, hot, down);
            RenderButton(dc, CloseImage, Button.Close, hot, down);
         }
      }

      protected override void WndProc(ref Message m)
      {
         switch (m.Msg)
         {
            case ToggleMessage:
               // Expanded becomes whether the pointer is inside the strip when the message
               // arrives, not when the timer was started.
               Expanded = GetExpandedCore();
               return;

            case ShowToolTipMessage:
               {
                  // GetToolTip returns null for None, which also keeps GetButtonRectangle from
                  // being called with None, where it throws.
                  var tt = GetToolTip(HotButton);
                  
                  if (tt == null)
                  {
                     HideToolTip();
                  }
                  else
                  {
                     ShowToolTip(tt, GetButtonRectangle(HotButton), false);
                  }
               }
               return;
         }

         base.WndProc(ref m);
      }

      #endregion

      #region [.private.]

      /// <summary>
      /// Each text names the action the button would do next: for Size, restoring when maximized;
      /// for Pin, unpinning when pinned.
      /// </summary>
      private string GetToolTip(Button btn)
      {
         switch (btn)
         {
            case Button.None:
               return null;

            case Button.Close:
               return RESX.CloseToolMessage;

            case Button.Size:
               return Maximized ? RESX.NormalToolMessage : RESX.MaximizedToolMessage;

            case Button.Pin:
               return Pinned ? RESX.UnpinToolMessage : RESX.PinToolMessage;

            default:
               return null;
         }
      }

      /// <summary>
      /// Minimal IButton for the renderer that carries only the state; its image and text are
      /// empty, so RenderButton draws the icon separately.
      /// </summary>
      private struct ButtonImpl : IButton
      {
         private readonly ButtonState state;

         public ButtonImpl(ButtonState state)
         {
            this.state = state;
         }

         public Padding Padding
         {
            get { return Padding.Empty; }
         }

         public Font Font
         {
            get { return null; }
         }

         public Color ForeColor
         {
            get { return Color.Black; }
         }

         public ButtonState State
         {
            get { return state; }
         }

         public Image Image
         {
            get { return null; }
         }

         public string Text
         {
            get { return string.Empty; }
         }

         public Size TextSize
         {
            get { return Size.Empty; }
         }
      }

      private void WireEvents(bool wire)
      {
         if (wire)
         {
            owner.SizeChanged += OwnerSizeChanged;
         }
         else
         {
            owner.SizeChanged -= OwnerSizeChanged;
         }
      }

      private void OwnerSizeChanged(Object sender, EventArgs e)
      {
         SetPosition();
      }

      /// <summary>
      /// Centres the strip horizontally at the owner's top edge. With an owner 1000 wide and a
      /// strip 400 wide, x = (1000 - 400) &gt;&gt; 1 = 300; a narrower owner gives a negative x,
      /// and the strip overhangs both sides.
      /// </summary>
      private void SetPosition()
      {
         var rc1 = ClientRectangle;
         var rc2 = owner.ClientRectangle;
         var bounds = new Rectangle((rc2.Width - rc1.Width) >> 1, 0, rc1.Width, rc1.Height);

         Tools.UpdateControlBounds(this, bounds);
      }

      /// <summary>
      /// Runs on a thread-pool thread, so it only posts, and the state change happens in WndProc on
      /// the UI thread; while pinned nothing is posted.
      /// </summary>
      private void OnTimer(object state)
      {
         if (!Pinned)
         {
            Post(ToggleMessage);
         }
      }

      /// <summary>
      /// Also runs on a thread-pool thread, and posts whatever the pin state.
      /// </summary>
      private void ShowToolTipCallback(object state)
      {
         Post(ShowToolTipMessage);
      }

      /// <summary>
      /// Posts msg to this window from a timer thread. Without user32 (Mono on Linux) WndProc gets
      /// it on the UI thread through BeginInvoke instead.
      /// </summary>
      private void Post(int msg)
      {
         try
         {
            NativeMethods.PostMessage(window, msg);
         }
         catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
         {
            try
            {
               BeginInvoke((Action)(() =>
               {
                  var m = Message.Create(Handle, msg, IntPtr.Zero, IntPtr.Zero);
                  WndProc(ref m);
               }));
            }
            catch (InvalidOperationException)
            {
               // The window is gone, so there is nothing left to expand or collapse.
            }
         }
      }

      /// <summary>
      /// True when the pointer lies inside the strip's current bounds, so while collapsed it must
      /// be within the 5-pixel band to expand.
      /// </summary>
      private bool GetExpandedCore()
      {
         return ClientRectangle.Contains(PointToClient(Control.MousePosition));
      }

      private int GetExpandedHeight()
      {
         return Font.Height * 2;
      }

      /// <summary>
      /// The values order the squares from the right: GetButtonRectangle turns Close=1, Size=2 and
      /// Pin=3 into shifts of 3, 2 and 1 squares.
      /// </summary>
      private enum Button
      {
         None,
         Close,
         Size,
         Pin
      }

      /// <summary>
      /// The squares do not overlap, so the order of the checks does not change the result; a point
      /// outside all three gives None.
      /// </summary>
      private Button HitTest(Point point)
      {
         if (GetButtonRectangle(Button.Close).Contains(point))
         {
            return Button.Close;
         }

         if (GetButtonRectangle(Button.Size).Contains(point))
         {
            return Button.Size;
         }

         if (GetButtonRectangle(Button.Pin).Contains(point))
         {
            return Button.Pin;
         }

         return Button.None;
      }

      /// <summary>
      /// Each button is a square as tall as the client area, counted from the right edge; when
      /// collapsed the squares are 5 pixels.
      /// </summary>
      private Rectangle GetButtonRectangle(Button button)
      {
         if (button == Button.None)
         {
            throw new ArgumentOutOfRangeException();
         }

         // Example: width 400, height 24 puts Pin at x=376, Size at 352 and Close at 328.
         int shift = (int)Button.Pin + 1 - (int)button;
         var rc = ClientRectangle;

         return new Rectangle(rc.Width - rc.Height * shift, 0, rc.Height, rc.Height);
      }

      private Image PinImage { get; set; }

      private Image MaximizeImage { get; set; }

      private Image MinimizeImage { get; set; }

      private Image CloseImage { get; set; }

      /// <summary>
      /// Loads an embedded SVG resource by name and rasterises it into a bitmap of buttonSize; a
      /// missing resource yields null.
      /// </summary>
      private Image CreateSvgImage(string key)
      {
         using (var stream = typeof(Header).GetResourceStream("Resources." + key))
         {
            if (stream == null)
            {
               return null;
            }

            var size = buttonSize;
            // Загружаем svg как документ
            var svgDocument = SvgDocument.Open<SvgDocument>(stream);
            // Создаем растровый объект для отрисовки
            var rasterImage = new Bitmap(size.Width, size.Height);

            // Рендерим документ на растровом объекте
            using (var g = Graphics.FromImage(rasterImage))
            {
               // Antialiasing and bicubic interpolation smooth the vector edges at the small icon
               // size.
               g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
               g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
               g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
               svgDocument.Draw(g, size);
            }

            // The bitmap outlives the using block, which disposes only the stream.
            return rasterImage;
         }
      }

      /// <summary>
      /// A square of the font height, which is half the side of an expanded button square.
      /// </summary>
      private Size CreateButtonSize()
      {
         int height = Font.Height;
         return new Size(height, height);
      }

      #endregion
   }
}
