/*
 * Subclasses an existing window through NativeWindow and gives it scroll bars sized from a logical
 * content size. UpdateView builds the Win32 scroll info from ContentSize plus padding against the
 * client area, correcting that area when a bar appears or disappears. Scroll-bar messages, the
 * mouse wheel, ProcessKey and the static SetPosition helpers all end in ScrollVertical or
 * ScrollHorizontal. There, Scroll computes a clamped position that is written back and then
 * applied either by scrolling the window or by an IScrollViewOwner that scrolls itself; the owner
 * is then notified. Attach must run first, since UpdateView does nothing without a handle. The
 * static helpers accept a null view and convert between bar positions and content coordinates
 * using the padding.
 */
using Norsavex.ComponentModel;
using System;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

using Win32 = Norsavex.NativeMethods;

namespace Norsavex.Windows.Forms
{
    public sealed class ScrollView : NativeWindow
    {
        /// <summary>
        /// Both bars by default; GetScrollBars also returns this for a null view.
        /// </summary>
        public const ScrollBars ScrollBarsDefault =
            ScrollBars.Vertical | ScrollBars.Horizontal;

        /// <summary>
        /// Nonzero message result that marks a wheel message as handled by this view.
        /// </summary>
        public static readonly IntPtr ProcessedResult =
            new IntPtr(1);

        /// <summary>
        /// A page step from PageUp, PageDown or the wheel moves by the system wheel delta, not by
        /// the view height.
        /// </summary>
        private static readonly int ScrollPageSize =
            SystemInformation.MouseWheelScrollDelta;

        private static readonly Padding PaddingDefault =
            Padding.Empty;

        /// <summary>
        /// Units moved per line command, such as an arrow key or a bar's arrow button.
        /// </summary>
        private const int ScrollLineSize = 4;

        private readonly IScrollViewOwner owner;
        private Size contentSize;
        private ScrollBars scrollBars;
        /// <summary>
        /// While set, Scroll still computes a position but reports no change, so no command moves
        /// the view.
        /// </summary>
        private bool locked;
        private Padding padding;

        /// <summary>
        /// Set on mouse-enter and cleared on mouse-leave; with CheckMouseOver the wheel scrolls
        /// only while it is true.
        /// </summary>
        private bool mouseOver;

        public ScrollView(
            IScrollViewOwner owner = null, 
            ScrollBars scrollBars = ScrollBarsDefault,
            Padding? padding = null)
        {
            this.owner = owner;
            // The parameter is nullable because Padding.Empty isn't a constant and can't be a
            // default argument; null gives PaddingDefault.
            this.padding = padding ?? PaddingDefault;
            this.scrollBars = scrollBars;
            CanMouseScroll = true;
            CheckMouseOver = true;
            ShouldProcessMouseWheel = true;
        }

        public bool CanMouseScroll { get; set; }
        public bool CheckMouseOver { get; set; }
        public bool ShouldProcessMouseWheel { get; set; }

        public bool HasVerticalScroll
        {
            get
            {
                // Read from the window on each call, so it reflects the last UpdateView or scroll.
                var verticalScrollInfo = Win32.GetVerticalScrollInfo(this);
                return verticalScrollInfo.HasScroll;
            }
        }

        public Size ContentSize
        {
            get { return contentSize; }
            set 
            {
                // Negative sizes throw; an unchanged size returns before UpdateView, so no scroll
                // info is rewritten.
                if(value.Width < 0 || value.Height < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                
                if(contentSize == value)
                {
                    return;
                }

                contentSize = value;
                UpdateView();
            }
        }

        public Size ViewSize
        {
            get
            {
                // The client rectangle excludes the scroll bars, which is why UpdateView corrects
                // it when a bar appears or disappears.
                var clientRect = Win32.GetClientRect(this);
                return clientRect.Size;
            }
        }
        
        public bool ProcessMouseWheel(MouseEventArgs e)
        {
            // is ctrl not pressed
            bool isVScroll = 
                Win32.GetKeyState((int)Keys.ControlKey) >= 0;

            if(isVScroll)
            {
                // A positive Delta maps to PageUp, and each wheel message moves one ScrollPageSize
                // whatever the size of its Delta.
                bool down = e.Delta > 0;

                var command = down ?
                    Win32.ScrollBarCommand.PageUp :
                    Win32.ScrollBarCommand.PageDown;
                
                // At an edge, or while locked, nothing moves, so the event stays unhandled and
                // false is returned.
                if(!ScrollVertical(command, 0))
                {
                    return false;
                }

                var handledArgs = e as HandledMouseEventArgs;
                if(handledArgs != null)
                {
                    handledArgs.Handled = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Not counted: a single Unlock clears any number of Lock calls.
        /// </summary>
        public void Lock()
        {
            if(!locked)
            {
                locked = true;
            }
        }

        public void Unlock()
        {
            if(locked)
            {
                locked = false;
            }
        }

        public bool ProcessKey(Keys keyData)
        {
            // keyData includes modifiers, so Shift+Up, for instance, matches no case and returns
            // false.
            switch(keyData)
            {
                case Keys.Up:
                    return ScrollVertical(Win32.ScrollBarCommand.LineUp, 0);
                     
                // Left and Right reuse LineUp and LineDown on the horizontal bar.
                case Keys.Left:
                    return ScrollHorizontal(Win32.ScrollBarCommand.LineUp, 0);                    

                case Keys.Down:
                    return ScrollVertical(Win32.ScrollBarCommand.LineDown, 0);                    

                case Keys.Right:
                    return ScrollHorizontal(Win32.ScrollBarCommand.LineDown, 0);                    

                case Keys.Prior:
                    return ScrollVertical(Win32.ScrollBarCommand.PageUp, 0);
                    
                case Keys.Next:
                    return ScrollVertical(Win32.ScrollBarCommand.PageDown, 0);
                    
                case Keys.Home:
                    // Both axes are scrolled before the results are combined; a single ||
                    // expression would skip the vertical call whenever the horizontal one moved.
                    bool scrolledLeft = ScrollHorizontal(Win32.ScrollBarCommand.Top, 0);
                    bool scrolledTop = ScrollVertical(Win32.ScrollBarCommand.Top, 0);
                    return scrolledLeft || scrolledTop;
                    
                case Keys.End:
                    bool scrolledRight = ScrollHorizontal(Win32.ScrollBarCommand.Bottom, 0);
                    bool scrolledBottom = ScrollVertical(Win32.ScrollBarCommand.Bottom, 0);
                    return scrolledRight || scrolledBottom;
            }

            return false;          
        }

        public void Attach(IWin32Window window)
        {
            // From here on, the window's messages pass through WndProc.
            AssignHandle(window.Handle);

            // Both bars start with an empty range carrying only the disable-no-scroll flag from
            // scrollBars; UpdateView then sizes them.
            var vScrollInfo = Win32.ScrollInfo.Create(
                0, 0, ScrollBarsHelper.DisableNoVScroll(scrollBars)
            );

            var hScrollInfo = Win32.ScrollInfo.Create(
                0, 0, ScrollBarsHelper.DisableNoHScroll(scrollBars)
            );

            Win32.SetHorizontalScrollInfo(this, ref hScrollInfo);
            Win32.SetVerticalScrollInfo(this, ref vScrollInfo);

            UpdateView();
        }

        public void Detach()
        {
            // Stops receiving the window's messages.
            ReleaseHandle();
        }

        [SecurityPermission(
            SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // Checked before the switch, so mouseOver is set even though MouseEnter then reaches
            // base through the default case.
            if(m.Msg == Win32.Messages.MouseEnter)
            {
                mouseOver = true;
            }

            switch(m.Msg)
            {
                // Scroll messages are consumed here and are not passed to the base window
                // procedure.
                case Win32.Messages.VScroll:
                    OnWmVScroll(ref m);
                    break;

                case Win32.Messages.HScroll:
                    OnWmHScroll(ref m);
                    break;

                case Win32.Messages.WindowPositionChanged:
                    // Base runs first, so the window has applied its new size before UpdateView
                    // reads the client rectangle.
                    base.WndProc(ref m);
                    OnWmWindowPosChanged(ref m);
                    break;
                
                case Win32.Messages.MouseLeave:
                    base.WndProc(ref m);
                    mouseOver = false;
                    break;
                
                case Win32.Messages.MouseWheel:
                    if(ShouldProcessMouseWheel)
                    {
                        // Handled here only if no result is set yet, the pointer is over the
                        // window (or that check is off) and mouse scrolling is allowed; otherwise
                        // the window gets the message.
                        if(m.Result == IntPtr.Zero &&
                            (mouseOver || !CheckMouseOver) && 
                            CanMouseScroll)
                        {
                            var wheelArgs = HandledMouseEventArgsFromMessage(this, m);
                            // Once handled here, base is not called even if nothing scrolled; the
                            // result then stays zero.
                            m.Result = ProcessMouseWheel(wheelArgs) ?
                                ProcessedResult : IntPtr.Zero;
                        }
                        else
                        {
                            base.WndProc(ref m);
                        }
                    }
                    else
                    {
                        base.WndProc(ref m);
                    }
                    break;

                default:
                    base.WndProc(ref m);
                    break;
            }
        }

        private void OnWmVScroll(ref Message m)
        {
            // The low word of WParam is the scroll command; the drag position comes from
            // TrackPosition of the current vertical info and is used only by ThumbTrack.
            var verticalScrollInfo = Win32.GetVerticalScrollInfo(this);

            ScrollVertical(
                (Win32.ScrollBarCommand)((int)m.WParam).LoWord(),
                verticalScrollInfo.TrackPosition);
        }

        private void OnWmHScroll(ref Message m)
        {
            // Same steps as OnWmVScroll, for the horizontal bar.
            var horizontalScrollInfo = Win32.GetHorizontalScrollInfo(this);

            ScrollHorizontal(
                (Win32.ScrollBarCommand)((int)m.WParam).LoWord(),
                horizontalScrollInfo.TrackPosition);
        }

        private unsafe void OnWmWindowPosChanged(ref Message m)
        {
            var pos = (Win32.WindowPosition*)m.LParam;
            
            // resize? (Mono sends the message without a WINDOWPOS)
            if(pos == null || (pos->flags & Win32.WindowPositionFlags.NoSize) == 0)
            {
                UpdateView();
            }
        }

        private void UpdateView()
        {
            // Nothing to do before Attach or after the handle is released.
            if(Handle == IntPtr.Zero)
            {
                return;
            }

            // original size
            var viewSize = ViewSize;
            // A zero or negative client size, as for a minimized window, would give meaningless
            // page sizes, so the bars are left as they are.
            if(viewSize.Width <= 0 || viewSize.Height <= 0)
            {
                return;
            }

            // desired size
            var size = ContentSize + padding.Size;

            // current scroll state
            bool curHScroll =
                Win32.GetHorizontalScrollInfo(this).HasScroll;

            bool curVScroll =
                Win32.GetVerticalScrollInfo(this).HasScroll;

            // enabled scroll bars flags
            bool enableVScroll =
                ScrollBarsHelper.EnabledVScroll(scrollBars);

            // A disabled axis gets range 0 below; an enabled axis spans ContentSize plus
            // padding.Size, so both paddings on that axis add to the range.
            bool enableHScroll =
                ScrollBarsHelper.EnabledHScroll(scrollBars);

            // disable no scroll flags
            bool disableNoVScroll =
                ScrollBarsHelper.DisableNoVScroll(scrollBars);

            bool disableNoHScroll =
                ScrollBarsHelper.DisableNoHScroll(scrollBars);

            // update sizes and reset scroll position if needed
            Win32.ScrollInfo horizontalScrollInfo = Win32.ScrollInfo.Create(
                enableHScroll ? size.Width : 0, viewSize.Width, disableNoHScroll
            );

            // viewSize reflects the bars present now, so the client height changes only when the
            // horizontal bar's presence flips: a new bar takes its height and a removed one gives
            // it back.
            if(curHScroll ^ horizontalScrollInfo.HasScroll && !disableNoHScroll)
            {
                int scrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
                viewSize.Height += horizontalScrollInfo.HasScroll ? -scrollBarHeight : scrollBarHeight;
            }

            // The vertical bar is sized against the height corrected for the horizontal bar.
            Win32.ScrollInfo verticalScrollInfo = Win32.ScrollInfo.Create(
                enableVScroll ? size.Height : 0, viewSize.Height, disableNoVScroll
            );
            
            // Flipping the vertical bar changes the width, so the horizontal info is rebuilt; a
            // 200-wide view with a 17-pixel bar leaves 183, which content 190 wide may now
            // overflow.
            if(curVScroll ^ verticalScrollInfo.HasScroll && !disableNoVScroll)
            {
                int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
                viewSize.Width += verticalScrollInfo.HasScroll ? -scrollBarWidth : scrollBarWidth;

                horizontalScrollInfo = Win32.ScrollInfo.Create(
                    enableHScroll ? size.Width : 0, viewSize.Width, disableNoHScroll
                );

                // If that flips the horizontal bar too, the height changes again and the vertical
                // info is rebuilt one last time; no further passes follow.
                if(curHScroll ^ horizontalScrollInfo.HasScroll && !disableNoHScroll)
                {
                    int scrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
                    viewSize.Height += horizontalScrollInfo.HasScroll ? -scrollBarHeight : scrollBarHeight;

                    verticalScrollInfo = Win32.ScrollInfo.Create(
                        enableVScroll ? size.Height : 0, viewSize.Height, false
                    );
                }
            }

            // update control
            Win32.SetHorizontalScrollInfo(this, ref horizontalScrollInfo);
            Win32.SetVerticalScrollInfo(this, ref verticalScrollInfo);

            // Both axes may have changed range or position, so the owner is told about both.
            NotifyScroll(ScrollTypes.Both);
        }

        private bool ScrollHorizontal(Win32.ScrollBarCommand command, int thumbTrack)
        {
            Win32.ScrollInfo horizontalScrollInfo =
                Win32.GetHorizontalScrollInfo(this);

            int nPos = 0;
            if(Scroll(horizontalScrollInfo, command, thumbTrack, out nPos))
            {
                // Only the new position is written back; ProcessScroll gets old minus new, so
                // moving from 40 to 44 by LineDown passes -4.
                var scrollInfo = new Win32.ScrollInfo(nPos);
                Win32.SetHorizontalScrollInfo(this, ref scrollInfo);
                ProcessScroll(ScrollTypes.Horizontal, horizontalScrollInfo.Position - nPos);

                return true;
            }
          
            return false;
        }

        private bool ScrollVertical(Win32.ScrollBarCommand command, int thumbTrack)
        {
            // Same steps as ScrollHorizontal, on the vertical bar.
            Win32.ScrollInfo verticalScrollInfo =
                Win32.GetVerticalScrollInfo(this);

            int nPos = 0;
            if(Scroll(verticalScrollInfo, command, thumbTrack, out nPos))
            {
                var scrollInfo = new Win32.ScrollInfo(nPos);
                Win32.SetVerticalScrollInfo(this, ref scrollInfo);
                ProcessScroll(ScrollTypes.Vertical, verticalScrollInfo.Position - nPos);

                return true;
            }
          
            return false;
        }
        
        private void ProcessScroll(ScrollTypes type, int value)
        {
            // With no owner, or one that doesn't scroll itself, the window's pixels are shifted by
            // the delta; otherwise the owner applies it.
            if(owner == null || !owner.SelfScroll)
            {
                if(type == ScrollTypes.Vertical)
                {
                    Win32.ScrollWindowY(this, value);
                }
                else
                {
                    Win32.ScrollWindowX(this, value);
                }
            }
            else
            {
                owner.Scroll(type, value);
            }

            // Called on both paths, after the move.
            NotifyScroll(type);
        }

        private void NotifyScroll(ScrollTypes type)
        {
            // The owner is optional; scrolling still works without one.
            if(owner != null)
            {
                owner.NotifyScroll(type);
            }
        }

        private bool Scroll(Win32.ScrollInfo scrollInfo, 
            Win32.ScrollBarCommand command, int thumbTrack, out int position)
        {
            // default value
            position = scrollInfo.Position;

            // An empty 0..0 range has nothing to scroll.
            if(scrollInfo.Min == scrollInfo.Max && scrollInfo.Max == 0)
            {
                return false;
            }

            // apply command
            switch(command)
            {
                case Win32.ScrollBarCommand.LineUp:
                    position -= ScrollLineSize;
                    break;

                case Win32.ScrollBarCommand.LineDown:
                    position += ScrollLineSize;
                    break;

                case Win32.ScrollBarCommand.PageUp:
                    position -= ScrollPageSize;
                    break;

                case Win32.ScrollBarCommand.PageDown:
                    position += ScrollPageSize;
                    break;

                case Win32.ScrollBarCommand.ThumbTrack:
                    position = thumbTrack;
                    break;

                case Win32.ScrollBarCommand.Top:
                    position = 0;
                    break;

                case Win32.ScrollBarCommand.Bottom:
                    // The largest position at which a full page still fits: Max 299 and Page 100
                    // give 200.
                    position = scrollInfo.Max - scrollInfo.Page + 1;
                    break;

                case Win32.ScrollBarCommand.EndScroll:
                    break;
            }

            // check locked state
            if(locked)
            {
                // Checked after the command, so position is computed, but a locked view reports no
                // change and callers don't apply it.
                return false;
            }
            
            // normalize position
            if(position < 0)
            {
                position = 0;
            }

            // Clamped to 0..Max-Page+1, so ThumbTrack targets and page steps can't overshoot; true
            // only if the result differs from the current position.
            if(position > scrollInfo.Max - scrollInfo.Page + 1)
            {
                position = scrollInfo.Max - scrollInfo.Page + 1;
            }

            return scrollInfo.Position != position;
        }

        private bool AssignScrollBars(ScrollBars value)
        {
            // Only a real change triggers UpdateView; the window style follows scrollBars only
            // through ApplyWindowStyle.
            if(scrollBars != value)
            {
                scrollBars = value;
                UpdateView();
                return true;
            }

            return false;
        }

        private bool AssignPadding(Padding value)
        {
            if(padding != value)
            {
                padding = value;
                UpdateView();
                return true;
            }

            return false;
        }

        private bool AssignContentSize(Size value)
        {
            // Goes through the ContentSize setter, so negative sizes still throw and UpdateView
            // runs.
            if(ContentSize != value)
            {
                ContentSize = value;
                return true;
            }

            return false;
        }

        #region Public Static

        public static HandledMouseEventArgs HandledMouseEventArgsFromMessage(
            IWin32Window target, Message m)
        {
            // WM_MOUSEWHEEL carries screen coordinates in LParam, which are mapped here to the
            // target's client coordinates; the wheel delta is WParam's signed high word, and
            // clicks are 0.
            if(m.Msg == Win32.Messages.MouseWheel)
            {
                var p = new Point(SignedLoWord(m.LParam), SignedHiWord(m.LParam));
                p = Win32.MapPoint(Win32.ScreenWindow, target, p);

                return new HandledMouseEventArgs(
                    Control.MouseButtons, 0, p.X, p.Y, SignedHiWord(m.WParam));
            }
            else
            {
                // Any other message is rejected.
                throw new ArgumentException("m");
            }
        }

        public static Padding GetPadding(ScrollView scrollView)
        {
            // A null view yields defaults instead of throwing, and the setters below return false
            // for it.
            return scrollView != null ? 
                scrollView.padding : PaddingDefault;
        }

        public static bool SetPadding(ScrollView scrollView, Padding value)
        {
            return scrollView != null && scrollView.AssignPadding(value);
        }

        public static ScrollBars GetScrollBars(ScrollView scrollView)
        {
            return scrollView != null ?
                scrollView.scrollBars : ScrollBarsDefault;
        }

        public static bool SetScrollBars(ScrollView scrollView, ScrollBars value)
        {
            return scrollView != null && scrollView.AssignScrollBars(value);
        }

        public static void ApplyWindowStyle(ScrollView scrollView, ref CreateParams @params)
        {
            if(scrollView != null)
            {
                var scrollBars = scrollView.scrollBars;

                // Each bit is set or cleared to match scrollBars; a null view leaves params
                // untouched.
                if(ScrollBarsHelper.EnabledHScroll(scrollBars)) {
                    @params.Style |= (int)Win32.WindowStyle.HScroll;}
                else {
                    @params.Style &= ~(int)Win32.WindowStyle.HScroll;}

                if(ScrollBarsHelper.EnabledVScroll(scrollBars)) {
                    @params.Style |= (int)Win32.WindowStyle.VScroll;}
                else {
                    @params.Style &= ~(int)Win32.WindowStyle.VScroll;}
            }
        }

        /// <summary>
        /// With contentOffset, padding.Left is subtracted, so 0 is the first content pixel rather
        /// than the padding edge.
        /// </summary>
        public static int GetPositionX(ScrollView scrollView, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Horizontal;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            return GetPosition(scrollView, positionFlags).X;
        }

        public static int GetPositionY(ScrollView scrollView, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Vertical;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            return GetPosition(scrollView, positionFlags).Y;
        }

        public static Point GetPosition(ScrollView scrollView, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Both;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            return GetPosition(scrollView, positionFlags);
        }

        public static Size GetViewSize(ScrollView scrollView)
        {
            return scrollView != null ?
                scrollView.ViewSize : Size.Empty;
        }

        public static Size GetContentSize(ScrollView scrollView)
        {
            return scrollView != null ?
                scrollView.ContentSize : Size.Empty;
        }

        public static bool SetContentSize(ScrollView scrollView, Size value)
        {
            return scrollView != null && scrollView.AssignContentSize(value);
        }

        public static void SetPositionX(ScrollView scrollView, int x, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Horizontal;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            SetPosition(scrollView, x, 0, positionFlags);
        }

        public static void SetPositionY(ScrollView scrollView, int y, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Vertical;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            SetPosition(scrollView, 0, y, positionFlags);
        }

        public static void SetPosition(ScrollView scrollView, Point point, bool contentOffset = true)
        {
            var positionFlags = PositionFlags.Both;
            if(contentOffset)
            {
                positionFlags |= PositionFlags.ContentOffset;
            }
            SetPosition(scrollView, point.X, point.Y, positionFlags);
        }

        public static void EnsureVisible(ScrollView scrollView, IScrollElementInformation information)
        {
            int index = information.Index;
            int itemHeight = information.ItemHeight;

            int overlapped = information.Overlapped;

            // Items are stacked with overlap: index 5, ItemHeight 20 and Overlapped 1 give a top
            // of 95.
            int itemTop = index * (itemHeight - overlapped);
            // In content coordinates, the same frame as itemTop.
            int position = GetPositionY(scrollView);
            
            Size viewSize = scrollView.ViewSize;
            Padding padding = GetPadding(scrollView);

            // top margin
            if(index == 0)
            {
                // The first item also brings the top padding into view, and the last item the
                // bottom padding.
                itemTop -= padding.Top;
            }
            // bottom margin
            else
            if(padding.Bottom > 0 && index == information.Count - 1)
            {
                itemTop += padding.Bottom;
            }

            // is visible
            bool visible = 
                position <= itemTop && itemTop + itemHeight <= position + viewSize.Height;

            if(!visible)
            {
                // Scrolls the least amount needed: aligns the top if the item lies above, else its
                // bottom; position 0, view height 100, top 95 and height 20 give 15.
                SetPositionY(scrollView, (position > itemTop) ?
                    itemTop : (itemTop + itemHeight - viewSize.Height), true);
            }
        }

        public static bool CheckHorizontalOffset(ScrollView scrollView, int x, bool fullRowSelect)
        {
            Point position = GetPosition(scrollView, true);

            Padding padding = GetPadding(scrollView);

            int viewWidth = GetViewSize(scrollView).Width - padding.Horizontal;
            int contentWidth = GetContentSize(scrollView).Width;

            int maxWidth = fullRowSelect ? viewWidth : contentWidth;

            // x is valid from -position.X to the width limit minus position.X: position.X 30 and
            // content width 200 give -30..170; fullRowSelect uses the view width less the
            // horizontal padding instead.
            return x >= -position.X && maxWidth - position.X >= x;
        }

        private static Point GetPosition(
            ScrollView scrollView,
            PositionFlags flags = PositionFlags.Both)
        {
            int x = 0;
            int y = 0;

            // A null view reads as (0, 0), with no padding correction.
            if(scrollView != null)
            {
                // get position
                if((flags & PositionFlags.Horizontal) == PositionFlags.Horizontal) {
                    // Only the requested axes are read; the other stays 0.
                    x = Win32.GetHorizontalScrollInfo(scrollView).Position;}
                
                if((flags & PositionFlags.Vertical) == PositionFlags.Vertical) {
                    y = Win32.GetVerticalScrollInfo(scrollView).Position;}

                // content offset correction
                if((flags & PositionFlags.ContentOffset) == PositionFlags.ContentOffset)
                {
                    // Subtracting padding turns the raw bar position into content coordinates;
                    // SetPosition adds it back.
                    Padding padding = scrollView.padding;

                    x -= padding.Left;
                    y -= padding.Top;
                }
            }

            return new Point(x, y);
        }

        private static void SetPosition(ScrollView scrollView,
            int x, int y, PositionFlags flags = PositionFlags.Both)
        {
            if(scrollView != null)
            {
                // content offset correction
                if((flags & PositionFlags.ContentOffset) == PositionFlags.ContentOffset)
                {
                    // Padding is added back, so callers pass content coordinates.
                    Padding padding = scrollView.padding;

                    x += padding.Left;
                    y += padding.Top;
                }

                // set position
                if((flags & PositionFlags.Horizontal) == PositionFlags.Horizontal &&
                    Win32.GetHorizontalScrollInfo(scrollView).Position != x)
                {
                    // ThumbTrack makes Scroll take x as the target and clamp it; unchanged axes
                    // are skipped, and a locked view doesn't move.
                    scrollView.ScrollHorizontal(Win32.ScrollBarCommand.ThumbTrack, x);
                }

                if((flags & PositionFlags.Vertical) == PositionFlags.Vertical &&
                    Win32.GetVerticalScrollInfo(scrollView).Position != y)
                {
                    scrollView.ScrollVertical(Win32.ScrollBarCommand.ThumbTrack, y);
                }
            }
        }

        private static int SignedHiWord(IntPtr n)
        {
            // (uint)(ulong) keeps the low 32 bits on either pointer size, and the short cast
            // sign-extends the word, so 0xFFF6 becomes -10 and coordinates left of or above the
            // primary screen stay negative.
            return (short)((((uint)(ulong)n) >> 16) & 0xffff);
        }

        private static int SignedLoWord(IntPtr n)
        {
            // Same conversion for the low word.
            return (short)(((uint)(ulong)n) & 0xffff);
        }

        #endregion
    }
}
