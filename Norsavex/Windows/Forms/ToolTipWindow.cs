namespace Norsavex.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// A tracking tooltip window (tooltips_class32) that shows tips for one owner control at a
    /// given screen position. Where the Win32 API is missing (Mono on Linux) the same tip is shown
    /// by a managed ToolTip on the owner window.
    /// </summary>
    internal sealed class ToolTipWindow : NativeWindow
    {
        private const int WS_POPUP = unchecked((int)0x80000000);
        private const int WS_EX_TOPMOST = 0x00000008;
        private const int TTM_ACTIVATE = 0x0401;
        private const int TTM_TRACKACTIVATE = 0x0411;
        private const int TTM_TRACKPOSITION = 0x0412;
        private const int TTM_GETBUBBLESIZE = 0x041E;
        private const int TTM_ADDTOOLW = 0x0432;
        private const int TTM_DELTOOLW = 0x0433;
        private const int TTM_GETCURRENTTOOLW = 0x043B;

        private readonly IToolTipWindowOwner owner;
        private readonly ToolTipWindowStyle style;

        private ToolTip managedTip;
        private ToolInfo managedTool;
        private bool managedShown;
        private Point trackPosition;

        private ToolTipWindow(IToolTipWindowOwner owner, ToolTipWindowStyle style)
        {
            this.owner = owner;
            this.style = style ?? new ToolTipWindowStyle();
        }

        public static ToolTipWindow Create(IToolTipWindowOwner owner, ToolTipWindowStyle style)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            var window = new ToolTipWindow(owner, style);
            window.CreateHandle();
            return window;
        }

        public bool Active
        {
            set
            {
                if (NativeMethods.HasWin32Api)
                    Send(TTM_ACTIVATE, value ? NativeMethods.True : IntPtr.Zero, IntPtr.Zero);
                else
                    ManagedTip.Active = value;
            }
        }

        /// <summary>
        /// True while a tip is shown.
        /// </summary>
        public bool HasCurrentTool
        {
            get
            {
                if (!NativeMethods.HasWin32Api)
                    return managedShown;
                return Handle != IntPtr.Zero && Send(TTM_GETCURRENTTOOLW, IntPtr.Zero, IntPtr.Zero) != IntPtr.Zero;
            }
        }

        public Point TrackPosition
        {
            set
            {
                trackPosition = value;
                if (NativeMethods.HasWin32Api)
                    Send(TTM_TRACKPOSITION, IntPtr.Zero, new IntPtr((value.Y << 16) | (value.X & 0xFFFF)));
                else if (managedShown)
                    ShowManaged();
            }
        }

        public void CreateHandle()
        {
            if (!NativeMethods.HasWin32Api || Handle != IntPtr.Zero)
                return;
            NativeMethods.InitToolTipControls();
            CreateHandle(new CreateParams
            {
                ClassName = "tooltips_class32",
                Style = WS_POPUP | style.ToInt(),
                ExStyle = WS_EX_TOPMOST,
                Parent = owner.Window.Handle
            });
        }

        public void Add(ToolInfo info)
        {
            if (NativeMethods.HasWin32Api)
                SendTool(TTM_ADDTOOLW, IntPtr.Zero, info);
            else
                managedTool = info;
        }

        public void Delete(ToolInfo info)
        {
            if (NativeMethods.HasWin32Api)
            {
                SendTool(TTM_DELTOOLW, IntPtr.Zero, info);
                return;
            }
            if (managedShown)
                HideManaged();
            managedTool = null;
        }

        public Rectangle GetWindowRect()
        {
            if (NativeMethods.HasWin32Api)
                return NativeMethods.GetWindowRect(this);
            return new Rectangle(trackPosition, MeasureManaged());
        }

        public Size GetBubbleSize(ToolInfo info)
        {
            if (!NativeMethods.HasWin32Api)
                return MeasureManaged();
            int size = SendTool(TTM_GETBUBBLESIZE, IntPtr.Zero, info).ToInt32();
            return new Size(size & 0xFFFF, (size >> 16) & 0xFFFF);
        }

        /// <summary>
        /// Shows or hides the tip of the tool at TrackPosition and tells the owner.
        /// </summary>
        public void TrackActivate(bool activate, ToolInfo info)
        {
            if (NativeMethods.HasWin32Api)
                SendTool(TTM_TRACKACTIVATE, activate ? NativeMethods.True : IntPtr.Zero, info);
            else if (activate)
                ShowManaged();
            else
                HideManaged();

            if (activate)
                owner.ProcessShow();
            else
                owner.ProcessPop();
        }

        private ToolTip ManagedTip
        {
            get { return managedTip ?? (managedTip = new ToolTip { UseAnimation = !style.NoAnimate, UseFading = !style.NoFade, IsBalloon = style.Balloon }); }
        }

        private void ShowManaged()
        {
            var control = owner.Window as Control;
            if (control == null || managedTool == null || string.IsNullOrEmpty(managedTool.Text))
                return;
            ManagedTip.Show(managedTool.Text, control, control.PointToClient(trackPosition));
            managedShown = true;
        }

        private void HideManaged()
        {
            var control = owner.Window as Control;
            if (managedTip != null && control != null)
                managedTip.Hide(control);
            managedShown = false;
        }

        private Size MeasureManaged()
        {
            string text = managedTool == null ? null : managedTool.Text;
            if (string.IsNullOrEmpty(text))
                return Size.Empty;
            Size size = TextRenderer.MeasureText(text, SystemFonts.StatusFont);
            return new Size(size.Width + 8, size.Height + 4);
        }

        private IntPtr Send(int msg, IntPtr wParam, IntPtr lParam)
        {
            return NativeMethods.SendToolTipMessage(new HandleRef(this, Handle), msg, wParam, lParam);
        }

        private IntPtr SendTool(int msg, IntPtr wParam, ToolInfo info)
        {
            NativeMethods.ToolInfoNative native = info.ToNative();
            return NativeMethods.SendToolTipMessage(new HandleRef(this, Handle), msg, wParam, ref native);
        }
    }
}
