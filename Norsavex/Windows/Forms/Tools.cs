/*
 * Static helpers for WinForms controls. They cover font-relative metrics for spacing, padding and
 * minimum sizes, and layout helpers that change only the bounds that differ or add and remove
 * children while layout is suspended. They also cover form frame sizing, saving and restoring
 * window placement, and screen height queries. Most metrics come from Font.Height by bit shifts,
 * so they scale with the font. Window placement goes through CustomFormOptions: ApplyOptions
 * restores bounds and maximized state before a form is shown, and UpdateOptions records the
 * normal-state bounds. Layout suspension is read by reflection from Control's non-public members.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Norsavex.Drawing;

namespace Norsavex.Windows.Forms
{
    public static class Tools
    {
        #region Fields

        /// <summary>
        /// Reads a non-public Control property through reflection. It is resolved once; Mono lacks
        /// it and keeps the suspend count in the field below instead.
        /// </summary>
        private static readonly PropertyInfo IsLayoutSuspendedProperty =
            typeof(Control).GetProperty("IsLayoutSuspended", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// IsLayoutSuspended uses this only when the property above was not found; a value above
        /// zero means layout is suspended.
        /// </summary>
        private static readonly FieldInfo LayoutSuspendedField =
            typeof(Control).GetField("layout_suspended", BindingFlags.Instance | BindingFlags.NonPublic);

        #endregion

        #region Methods

        public static int CalculateTreeViewItemSpacing(Font font)
        {
            // An eighth of the font height; for example, 16 gives 2.
            return font.Height >> 3;
        }

        public static int CalculateHeaderHeight(Font font)
        {
            var padding = WindowsListViewRenderer.CalculateHeaderPadding(font);
            // The font height plus the renderer's vertical header padding, top and bottom
            // together.
            return font.Height + padding.Vertical;
        }

        public static int CalculateListViewItemHeight(Font font, int? height = null)
        {
            var padding = WindowsListViewRenderer.CalculateItemPadding(font);
            // An explicit height replaces the font height before the vertical item padding is
            // added.
            return (height ?? font.Height) + padding.Vertical;
        }

        public static int CalculateListBoxItemSpacing(Font font)
        {
            // A null font falls back to the system icon-title font. The spacing is a quarter of
            // its height; for example, 15 gives 3.
            return (font ?? SystemFonts.IconTitleFont).Height >> 2;
        }

        public static int CalculateListBoxItemHeight(IListBoxGlyphRenderer glyphRenderer, Font font, int spacing)
        {
            // The row height is the larger of the font height and the glyph height, plus spacing.
            // For example, font 13, glyph 16 and spacing 3 give 19. A null renderer uses the font
            // height alone.
            int height = font.Height;
            if (glyphRenderer != null)
            {
                int glyphHeight = glyphRenderer.GlyphSize.Height;
                if (height < glyphHeight)
                {
                    height = glyphHeight;
                }
            }
            return height + spacing;
        }

        public static int EmToPixel(this int emValue, Font font)
        {
            // Extension on int: em units times the font height, with no rounding. For example, 3
            // em at 15 pixels is 45.
            return emValue * font.Height;
        }

        /// <summary>
        /// Handles WM_NCCALCSIZE for a control with a border: the proposed client rectangle, the
        /// first rectangle lParam points to, shrinks by the border on every side.
        /// </summary>
        public static void NcBorderCalcSize(ref Message m)
        {
            // Without Win32 the frame cannot be painted (no window DC), so no room is kept for it.
            if (!NativeMethods.HasWin32Api)
                return;

            // The first RECT is four Int32 fields (left, top, right, bottom) at offsets 0, 4, 8
            // and 12. Left and top grow and right and bottom shrink; for example, a 2x2 border
            // turns (0,0,100,50) into (2,2,98,48).
            var border = BorderHelper.BorderSize;
            var p = m.LParam;
            System.Runtime.InteropServices.Marshal.WriteInt32(p, 0, System.Runtime.InteropServices.Marshal.ReadInt32(p, 0) + border.Width);
            System.Runtime.InteropServices.Marshal.WriteInt32(p, 4, System.Runtime.InteropServices.Marshal.ReadInt32(p, 4) + border.Height);
            System.Runtime.InteropServices.Marshal.WriteInt32(p, 8, System.Runtime.InteropServices.Marshal.ReadInt32(p, 8) - border.Width);
            System.Runtime.InteropServices.Marshal.WriteInt32(p, 12, System.Runtime.InteropServices.Marshal.ReadInt32(p, 12) - border.Height);
            m.Result = IntPtr.Zero;
        }

        public static Padding CalculateButtonPadding(Font font)
        {
            int height = font.Height;
            // Half the font height horizontally and a quarter vertically; for example, 16 gives
            // (8, 4, 8, 4).
            int horz = height >> 1;
            int vert = height >> 2;
            return new Padding(horz, vert, horz, vert);
        }

        public static Padding CalculateTabPagePadding(Font font)
        {
            // Half the font height on the left and right, none on top and bottom.
            int horz = font.Height >> 1;
            return new Padding(horz, 0, horz, 0);
        }

        public static int CalculateSplitterSize(Font font)
        {
            // A quarter of the font height; for example, 16 gives 4.
            return font.Height >> 2;
        }

        public static Padding CalculateGroupBoxPadding(Font font)
        {
            return CalculateGroupBoxPadding(font.Height);
        }

        public static Padding CalculateGroupBoxPadding(int height)
        {
            // The top padding is the full height and the other three sides get half of it; for
            // example, 16 gives (8, 16, 8, 8).
            int horz = height >> 1;
            return new Padding(horz, height, horz, horz);
        }

        public static int CalculateStateButtonSpacing(Font font)
        {
            return font.Height >> 2;
        }

        public static Size CalculateButtonMinimumSize(Font font)
        {
            int height = font.Height;
            // Width is 4.5 font heights and height 1.5, built from shifts; for example, 16 gives
            // 72 by 24.
            int width = (height << 2) + (height >> 1);
            int minHeight = height + (height >> 1);
            return new Size(width, minHeight);
        }

        #endregion

        #region Layout Routines

        public static void UpdateControlBounds(Control control, Rectangle bounds)
        {
            if (control != null)
            {
                // A null control is ignored. Only the components that differ are passed to
                // SetBounds, and nothing is called when the bounds already match.
                var boundsSpecified = GetBoundsSpecified(control.Bounds, bounds);
                if (boundsSpecified != BoundsSpecified.None)
                {
                    control.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height, boundsSpecified);
                }
            }
        }

        /// <summary>
        /// <see cref="System.Windows.Forms.Control.PerformLayout()"/> と同等のレイアウト処理を行う
        /// <para>ただし、<see cref="System.Windows.Forms.Control.Update()"/> は呼び出さず。
        /// すなわち Paint イベントを引き起こすことはない</para>
        /// </summary>
        /// <param name="owner"></param>
        public static void PerformRootLayout(Control owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            // Layout is skipped while the owner's layout is suspended. The owner itself is passed
            // as the affected control, with PerformLayout's name as the property.
            if (!owner.IsLayoutSuspended())
            {
                owner.PerformLayout(owner, nameof(owner.PerformLayout));
            }
        }

        #endregion

        #region Form Routines

        /// <summary>
        /// 枠の分のサイズを算出
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Size CalculateBorderSize(FormBorderStyle style)
        {
            Size frameSize;
            // Only None, FixedDialog and Sizable are handled; any other style throws
            // ArgumentOutOfRangeException. The system frame sizes returned are per side.
            switch (style)
            {
                case FormBorderStyle.None:
                    return Size.Empty;

                case FormBorderStyle.FixedDialog:
                    frameSize = SystemInformation.FixedFrameBorderSize;
                    break;
                case FormBorderStyle.Sizable:
                    frameSize = SystemInformation.FrameBorderSize;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return frameSize;
        }

        /// <summary>
        /// フォームにクライアントサイズ (10x10 pixels) を与えたときに
        /// 実際の画面サイズが何ピクセルになるかを算出
        /// <para>UserControl テスト用</para>
        /// </summary>
        /// <param name="style"></param>
        /// <returns></returns>
        public static Size CalculateFrameSize(FormBorderStyle style)
        {
            Size frameSize = CalculateBorderSize(style);
            int captionHeight = SystemInformation.CaptionHeight;

            // The border counts twice on each axis, once per side, and the caption is added once
            // to the height.
            int width = frameSize.Width << 1;
            int height = (frameSize.Height << 1) + captionHeight;

            // The 10x10 client size is converted from screen resolution to the default resolution
            // before being added. If it stays 10x10, a 4x4 border with a caption of 23 gives 18 by
            // 41.
            Size defaultSize = GraphicsResolution.Convert(new Size(10, 10), GraphicsResolution.Screen, GraphicsResolution.DefaultResolution);
            return new Size(width + defaultSize.Width, height + defaultSize.Height);
        }

        /// <summary>
        /// 指定されたバウンズを元に BoundsSpecified を算出
        /// </summary>
        /// <param name="rect1"></param>
        /// <param name="rect2"></param>
        /// <returns></returns>
        public static BoundsSpecified GetBoundsSpecified(Rectangle rect1, Rectangle rect2)
        {
            // One flag is set for each coordinate that differs. Rectangles that differ only in
            // size give Width | Height, and identical ones give None.
            BoundsSpecified specified = BoundsSpecified.None;

            if (rect1.X != rect2.X)
            {
                specified |= BoundsSpecified.X;
            }
            if (rect1.Y != rect2.Y)
            {
                specified |= BoundsSpecified.Y;
            }
            if (rect1.Width != rect2.Width)
            {
                specified |= BoundsSpecified.Width;
            }
            if (rect1.Height != rect2.Height)
            {
                specified |= BoundsSpecified.Height;
            }

            return specified;
        }

        #endregion

        #region Layout Routine

        public static void AddLayoutControl(Control owner, ILayoutControl layoutControl)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            // An ILayoutControl that is not a Control is ignored. The finally block resumes layout
            // even if Add throws, and passing false means no layout pass is forced here.
            var control = layoutControl as Control;
            if (control != null)
            {
                owner.SuspendLayout();
                try
                {
                    owner.Controls.Add(control);
                }

                finally
                {
                    owner.ResumeLayout(false);
                }
            }
        }

        public static void RemoveLayoutControl(Control owner, ILayoutControl layoutControl)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            // Same suspend and resume pattern as AddLayoutControl, used for removal.
            var control = layoutControl as Control;
            if (control != null)
            {
                owner.SuspendLayout();
                try
                {
                    owner.Controls.Remove(control);
                }

                finally
                {
                    owner.ResumeLayout(false);
                }
            }
        }

        #endregion

        /// <summary>
        /// 既定の行数をクリップ
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="fallback"></param>
        /// <returns></returns>
        public static int CoerceDesiredRowCount(int value, int min = 1, int max = 10, int? fallback = null)
        {
            // An out-of-range value maps to fallback when one is given, otherwise to the bound it
            // crossed. With the defaults, 0 becomes 1 and 12 becomes 10, while a fallback of 3
            // makes both 3. Min is checked first, so when min exceeds max a value below min still
            // returns min.
            if (value < min)
            {
                return (fallback ?? min);
            }
            if (max < value)
            {
                return (fallback ?? max);
            }
            return value;
        }

        public static int GetMaxScreenHeight()
        {
            // Seeded with int.MinValue so that any working-area height replaces it; with no
            // screens the seed itself is returned.
            int height = int.MinValue;
            foreach (var screen in Screen.AllScreens)
            {
                int current = screen.WorkingArea.Height;
                if (height < current)
                {
                    height = current;
                }
            }
            return height;
        }

        public static int GetMinScreenHeight()
        {
            // Seeded with int.MaxValue so that any working-area height replaces it; with no
            // screens the seed itself is returned.
            int height = int.MaxValue;
            foreach (var screen in Screen.AllScreens)
            {
                int current = screen.WorkingArea.Height;
                if (current < height)
                {
                    height = current;
                }
            }
            return height;
        }

        public static Rectangle CreateDefaultFormBounds()
        {
            // とりあえず 800x600 で中央に表示
            Size size = new Size(800, 600);
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            // Centers the rectangle by halving the leftover space; for example, a 1920x1040
            // working area at the origin gives (560, 220). On a smaller area the offsets go
            // negative.
            return new Rectangle(new Point((screen.X + ((screen.Width - size.Width) >> 1)), (screen.Y + ((screen.Height - size.Height) >> 1))), size);
        }

        public static void ApplyOptions(this Form form, CustomFormOptions options)
        {
            if (options != null)
            {
                // Form.Show が呼ばれる前に、
                // 一応、CustomFormOptions に従い、フォームのサイズ・位置を反映しておく
                // 本当は Load イベント時にやりたかったけど、相性が悪かった…
                form.StartPosition = FormStartPosition.Manual;

                Rectangle rect = new Rectangle(options.Location, options.Size);

                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                // Only the primary screen's working area is tested, and any overlap counts. A
                // rectangle lying wholly outside it is recentered there at its saved size.
                if (!screen.IntersectsWith(rect))
                {
                    // 復元予定の位置が画面外なら中央に表示するよう調整
                    rect.X = screen.X + ((screen.Width - rect.Width) >> 1);
                    rect.Y = screen.Y + ((screen.Height - rect.Height) >> 1);
                }

                form.SetBounds(rect.Left, rect.Top, rect.Width, rect.Height, BoundsSpecified.All);
                form.WindowState = options.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
            }
        }

        public static void UpdateOptions(this Form form, CustomFormOptions options)
        {
            if (options != null)
            {
                FormWindowState state = form.WindowState;
                Rectangle bounds = form.Bounds;

                // Maximized is taken from the live state before the bounds are chosen. A minimized
                // form therefore stores Maximized as false together with its RestoreBounds.
                options.Maximized = (state == FormWindowState.Maximized);

                // ウィンドウ位置・サイズは、通常状態に戻ったときの値を保存
                //（最小化された位置は保存しない）
                if (options.Maximized || (state == FormWindowState.Minimized))
                {
                    bounds = form.RestoreBounds;
                }
                options.Location = bounds.Location;
                options.Size = bounds.Size;
            }
        }

        public static bool IsControlContainer(this Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }

            // A control implementing IControl answers for itself. Any other control is tested for
            // WS_EX_CONTROLPARENT in its native extended style. A null control throws.
            var c = control as IControl;
            if (c != null)
            {
                return c.IsContainer;
            }

            return (((int)NativeMethods.GetWindowLong(control, NativeMethods.WindowLong.ExStyle) & NativeMethods.WS_EX_CONTROLPARENT) ==
                NativeMethods.WS_EX_CONTROLPARENT);
        }

        public static bool IsLayoutSuspended(this Control control)
        {
            // When neither member was found this returns false. On the field path, a suspend count
            // above zero means suspended.
            if (IsLayoutSuspendedProperty == null)
                return LayoutSuspendedField != null && (int)LayoutSuspendedField.GetValue(control) > 0;
            return (bool)IsLayoutSuspendedProperty.GetValue(control);
        }
    }
}
