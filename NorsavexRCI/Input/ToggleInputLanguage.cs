using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norsavex.RCI.Input
{
    /// <summary>
    /// The user's shortcut for switching the input language, as set in the registry under
    /// HKCU\Keyboard Layout\Toggle; where it is not set (always under Mono) it is Alt+Shift, the
    /// system default.
    /// </summary>
    internal sealed class ToggleInputLanguage
    {
        public ToggleInputLanguage(ToggleInputLanguageHotKey hotKey)
        {
            HotKey = hotKey;
        }

        /// <summary>
        /// Read anew on each use, so a change of the setting applies at once.
        /// </summary>
        public static ToggleInputLanguage Current
        {
            get { return new ToggleInputLanguage(ReadHotKey()); }
        }

        public ToggleInputLanguageHotKey HotKey { get; }

        /// <summary>
        /// True when releasing key completes the shortcut: one key of the pair released while
        /// the other is down, or the grave key released alone.
        /// </summary>
        public bool ShouldSwitchInputLanguage(Keys key, byte[] keyboardState)
        {
            bool shift = Keyboard.IsKeyDown(keyboardState, Keys.ShiftKey);
            bool ctrl = Keyboard.IsKeyDown(keyboardState, Keys.ControlKey);
            bool alt = Keyboard.IsKeyDown(keyboardState, Keys.Menu);

            switch (HotKey)
            {
                case ToggleInputLanguageHotKey.Alt:
                    return !ctrl && (IsShift(key) ? alt : IsAlt(key) && shift);

                case ToggleInputLanguageHotKey.Ctrl:
                    return !alt && (IsShift(key) ? ctrl : IsCtrl(key) && shift);

                case ToggleInputLanguageHotKey.Oemtilde:
                    return key == Keys.Oemtilde && !shift && !ctrl && !alt;

                default:
                    return false;
            }
        }

        private static bool IsShift(Keys key)
        {
            return key == Keys.ShiftKey || key == Keys.LShiftKey || key == Keys.RShiftKey;
        }

        private static bool IsCtrl(Keys key)
        {
            return key == Keys.ControlKey || key == Keys.LControlKey || key == Keys.RControlKey;
        }

        private static bool IsAlt(Keys key)
        {
            return key == Keys.Menu || key == Keys.LMenu || key == Keys.RMenu;
        }

        private static ToggleInputLanguageHotKey ReadHotKey()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Keyboard Layout\Toggle"))
                {
                    // Newer systems keep the value as "Language Hotkey", older ones as "Hotkey".
                    var value = key?.GetValue("Language Hotkey") ?? key?.GetValue("Hotkey");

                    if (int.TryParse(value as string, out var n)
                        && Enum.IsDefined(typeof(ToggleInputLanguageHotKey), n))
                    {
                        return (ToggleInputLanguageHotKey)n;
                    }
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException)
            {
            }

            return ToggleInputLanguageHotKey.Alt;
        }
    }
}
