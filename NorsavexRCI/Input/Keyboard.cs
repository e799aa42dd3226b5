using System;
using System.Windows.Forms;

namespace Norsavex.RCI.Input
{
    /// <summary>
    /// The local keyboard as the remote view sees it.
    /// </summary>
    internal static class Keyboard
    {
        private const byte Down = 0x80;

        /// <summary>
        /// The state of the 256 virtual keys, the high bit set while a key is down. Without
        /// user32 (Mono on Linux) only the modifier keys are known.
        /// </summary>
        public static byte[] GetKeyboardState()
        {
            var state = new byte[256];

            try
            {
                if (NativeMethods.GetKeyboardState(state))
                {
                    return state;
                }
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
            }

            return GetKeyboardState(Control.ModifierKeys);
        }

        /// <summary>
        /// A state with only the given modifiers down, e.g. from a key event's Modifiers.
        /// </summary>
        public static byte[] GetKeyboardState(Keys modifiers)
        {
            var state = new byte[256];

            if ((modifiers & Keys.Shift) != 0)
            {
                state[(int)Keys.ShiftKey] = Down;
            }

            if ((modifiers & Keys.Control) != 0)
            {
                state[(int)Keys.ControlKey] = Down;
            }

            if ((modifiers & Keys.Alt) != 0)
            {
                state[(int)Keys.Menu] = Down;
            }

            return state;
        }

        public static bool IsKeyDown(byte[] state, Keys key)
        {
            return (state[(int)key] & Down) != 0;
        }

        /// <summary>
        /// Keys the local system would act on (switching windows, the Start menu, the window
        /// menu, closing the window); once sent to the remote side they are kept from it.
        /// </summary>
        public static bool IsInputKeys(Keys key)
        {
            switch (key)
            {
                case Keys.Tab:
                case Keys.Escape:
                case Keys.Space:
                case Keys.F4:
                case Keys.F10:
                case Keys.LWin:
                case Keys.RWin:
                case Keys.Apps:
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                    return true;

                default:
                    return false;
            }
        }
    }
}
