/*
 * Validates a new password against six rules as the user types and keeps the dialog's Ok command
 * ready only while all of them hold. Changing NewPassword or ConfirmPassword runs Check, which
 * recomputes every rule flag from both values. Each flag setter passes cached event args so the
 * form can show which rules are met, and UpdateOkReady then combines the flags.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Norsavex.ComponentModel;
using Norsavex.Windows.Forms;

namespace Norsavex.RCI.UI {
    internal class ChangePasswordFormContext : NotifyPropertyChangedImpl {

        private readonly IServiceProvider serviceProvider;
        private readonly DialogCommandController ok;

        private string newPassword;
        public string NewPassword {
            get => newPassword;
            set {
                if (CompareExchange(ref newPassword, value, Comparand.Compare)) {
                    Check();
                }
            }
        }

        private string confirmPassword;
        public string ConfirmPassword {
            get => confirmPassword;
            set {
                if (CompareExchange(ref confirmPassword, value, Comparand.Compare)) {
                    Check();
                }
            }
        }

        private bool symbolRequirement;
        public bool SymbolRequirement {
            get => symbolRequirement;
            // The setter is private, so the flags change only through Check. The cached args are
            // reused for every notification rather than allocated per change.
            private set => CompareExchange(ref symbolRequirement, value, Comparand.Compare, SymbolRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs SymbolRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(SymbolRequirement));

        private bool lengthRequirement;
        public bool LengthRequirement {
            get => lengthRequirement;
            private set => CompareExchange(ref lengthRequirement, value, Comparand.Compare, LengthRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs LengthRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(LengthRequirement));

        private bool numberRequirement;
        public bool NumberRequirement {
            get => numberRequirement;
            private set => CompareExchange(ref numberRequirement, value, Comparand.Compare, NumberRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs NumberRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(NumberRequirement));

        private bool capitalLetterRequirement;
        public bool CapitalLetterRequirement {
            get => capitalLetterRequirement;
            private set => CompareExchange(ref capitalLetterRequirement, value, Comparand.Compare, CapitalLetterRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs CapitalLetterRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(CapitalLetterRequirement));

        private bool smallLetterRequirement;
        public bool SmallLetterRequirement {
            get => smallLetterRequirement;
            private set => CompareExchange(ref smallLetterRequirement, value, Comparand.Compare, SmallLetterRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs SmallLetterRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(SmallLetterRequirement));

        private bool equalsRequirement;
        public bool EqualsRequirement {
            get => equalsRequirement;
            private set => CompareExchange(ref equalsRequirement, value, Comparand.Compare, EqualsRequirementChangedEventArgs);
        }
        private static readonly PropertyChangedEventArgs EqualsRequirementChangedEventArgs = new PropertyChangedEventArgs(nameof(EqualsRequirement));


        public ChangePasswordFormContext(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
            ICommandControllerManager ccm = ServiceProvider.GetService<ICommandControllerManager>(serviceProvider);
            ok = (DialogCommandController)ccm.InitCommandController(DialogCommands.Ok);
            // Cancel is initialized with extra arguments and its controller is not kept; only Ok
            // is adjusted afterwards.
            _ = ccm.InitCommandController(DialogCommands.Cancel, null, true);
            // All flags start false, so Ok is not ready until a password satisfies every rule.
            UpdateOkReady();
        }

        /// <summary>
        /// Runs on a change of either field, so editing only the confirmation still re-evaluates
        /// equality. Example: "Abc123" confirmed as "Abc123" sets all six flags true, while "Abc12"
        /// fails only the length rule.
        /// </summary>
        private void Check() {
            string test = NewPassword;
            SymbolRequirement = CheckSymbolRequirement(test);
            LengthRequirement = CheckLengthRequirement(test);
            NumberRequirement = CheckNumberRequirement(test);
            CapitalLetterRequirement = CheckCapitalLetterRequirement(test);
            SmallLetterRequirement = CheckSmallLetterRequirement(test);
            EqualsRequirement = CheckEqualsRequirement(test, ConfirmPassword);
            UpdateOkReady();
        }

        private void UpdateOkReady() {
            ok.IsReady = SymbolRequirement && LengthRequirement && NumberRequirement && CapitalLetterRequirement && SmallLetterRequirement && EqualsRequirement;
        }

        private static bool CheckSymbolRequirement(string test) {
            // True only when every character is a char.IsDigit digit or an ASCII Latin letter. Any
            // other character, such as a space or '!', makes it false, and null or empty is false.
            return string.IsNullOrEmpty(test) ? false : !test.Any(c => !IsDigit(c) && !IsSmallLatin(c) && !IsCapitalLatin(c));
        }

        private static bool CheckLengthRequirement(string test) {
            // Requires at least 6 UTF-16 code units: "123456" passes, "12345" fails.
            return string.IsNullOrEmpty(test) ? false : !(test.Length < 6);
        }

        private static bool CheckNumberRequirement(string test) {
            return string.IsNullOrEmpty(test) ? false : test.Any(c => IsDigit(c));
        }

        private static bool CheckCapitalLetterRequirement(string test) {
            return string.IsNullOrEmpty(test) ? false : test.Any(c => IsCapitalLatin(c));
        }

        private static bool CheckSmallLetterRequirement(string test) {
            return string.IsNullOrEmpty(test) ? false : test.Any(c => IsSmallLatin(c));
        }

        private static bool CheckEqualsRequirement(string test, string confirm) {
            // Uses ordinal comparison. An empty new password fails even when the confirmation is
            // also empty.
            return string.IsNullOrEmpty(test) ? false : string.Equals(test, confirm);
        }


        private static bool IsDigit(char c) {
            // char.IsDigit accepts any Unicode decimal digit, not just '0'..'9', so such digits
            // also satisfy the number and symbol rules.
            return char.IsDigit(c);
        }

        private static bool IsSmallLatin(char c) {
            // Plain ASCII range check; accented or non-Latin letters fall outside it.
            return c >= 'a' && c <= 'z';
        }

        private static bool IsCapitalLatin(char c) {
            return c >= 'A' && c <= 'Z';
        }
    }
}
