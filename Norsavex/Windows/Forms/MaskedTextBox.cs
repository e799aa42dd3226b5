/*
 * Implements a text box whose content lives in a parsed mask rather than in the native edit
 * control. Pattern is parsed into a row of placements, each a fixed literal or an input slot with
 * a validator and an optional case transform. Key, character, clipboard and replace-selection
 * messages are intercepted in WndProc and turned into edits on those slots. After each change the
 * shown text is rebuilt from the mask with '_' for empty slots, and Value is recomputed: it holds
 * the slot contents only once every required slot is filled, otherwise null. A Value that does not
 * fit the current mask is kept aside and tried again when Pattern changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;

using Norsavex.Drawing;
using Norsavex.Windows.Forms.Interop;

namespace Norsavex.Windows.Forms {
    /// <summary>
    /// Представляет элемент управления MaskedTextBox.
    /// </summary>
    [ToolboxItem(true)]
    [DefaultProperty(nameof(Value))]
    [DefaultEvent(nameof(ValueChanged))]
    [ToolboxBitmap(typeof(TextBox), "Images.MaskedTextBox.bmp")]
    public class MaskedTextBox : TextBoxBase {
        /// <summary>
        /// Значение <see cref="Pattern"/> по умолчанию.
        /// </summary>
        private const string PatternDefault = "";

        /// <summary>
        /// Character shown for an input slot that has no value; Value and the clipboard use a space
        /// in its place.
        /// </summary>
        private const char Prompt = '_';

        private string pattern;
        /// <summary>
        /// Null until every required input slot is filled; then the slots rendered with spaces for
        /// empty optional ones, with or without literals depending on IsValueFormatted.
        /// </summary>
        private string value;
        /// <summary>
        /// Holds a rejected Value until a later pattern accepts it; SyncValue drops it as soon as
        /// the value really changes.
        /// </summary>
        private string storedValue;
        private Mask mask;
        /// <summary>
        /// True only while SyncText writes the text, so that WndProc lets its own WM_SETTEXT
        /// through and swallows every other one.
        /// </summary>
        private bool allowSetText;

        private static readonly EventKey ValueChangedKey = new EventKey(nameof(ValueChanged));
        private static readonly EventKey MaskedTextProviderChangedKey = new EventKey(nameof(MaskedTextProviderChanged));

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="MaskedTextBox"/>.
        /// </summary>
        public MaskedTextBox() {
            pattern = PatternDefault;
            // Builds the initial mask from the empty pattern; with no handle yet SyncText only
            // updates Value, so the text is pushed later from OnHandleCreated.
            OnPatternChanged();
        }

        /// <summary>
        /// Получает или задаёт шаблон маски.
        /// </summary>
        [DefaultValue(PatternDefault)]
        public string Pattern {
            get { return this.pattern; }
            set {
                // Ordinal check: setting the same pattern keeps the current mask and its filled
                // slots, since parsing again would build a fresh, empty mask.
                if(String.Equals(pattern, value, StringComparison.Ordinal)) {
                    return;
                }

                // Read before parsing because OnPatternChanged ends in SyncValue, which nulls
                // storedValue whenever the value changes. Only a pending rejected value is applied
                // again; what was typed into the old mask is dropped with it.
                var text = storedValue;

                this.pattern = value;
                OnPatternChanged();

                if(!String.IsNullOrEmpty(text)) {
                    this.Value = text;
                }
            }
        }

        /// <summary>
        /// Получает или задаёт признак отображения <see cref="Value"/> по маске.
        /// </summary>
        [DefaultValue(false)]
        public bool IsValueFormatted { get; set; }

        /// <summary>
        /// Получает текст, отображаемый в элементе управления. Задание значения игнорируется.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text {
            get { return base.Text; }
            set { }
        }

        /// <summary>
        /// Получает или задаёт значение элемента управления.
        /// </summary>
        [DefaultValue(null)]
        public string Value {
            get { return this.value; }
            set {
                // Compared with the current culture against the last synced value, so setting the
                // same string again leaves the slots and the caret alone.
                if(!String.Equals(this.value, value, StringComparison.CurrentCulture)) {
                    // IsFullMatch accepts null and empty, so they take this branch and clear every
                    // slot. Example: pattern "00-00" accepts "1234" while IsValueFormatted is
                    // false and "12-34" while it is true.
                    if(IsFullMatch(value)) {
                        var range = new TextRange(0, this.mask.Length);
                        if(this.IsReadOnly) {
                            // InsertText does nothing on a read-only control, so the mask is
                            // cleared and refilled directly here. The non-short-circuit | makes
                            // Insert run even when ClearImpl already reported a change; the text
                            // is resynced if either step altered a slot.
                            if(this.ClearImpl(range) | this.Insert(0, value, out _)) {
                                SyncText();
                            }
                        } else {
                            // Clears all slots and refills them from position 0; the caret is left
                            // just after the last slot written.
                            this.InsertText(value, range);
                        }
                    } else {
                        // A value that does not fit is neither shown nor reported; Value keeps its
                        // old content in the meantime.
                        this.storedValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Получает IMaskedTextProvider, соответствующий заданному Mask.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMaskedTextProvider MaskedTextProvider => this.mask;

        /// <summary>
        /// Добавляет обработчик события, возникающего при изменении значения <see cref="Value"/>.
        /// </summary>
        public event EventHandler ValueChanged {
            add { AddEventHandler(ValueChangedKey, value); }
            remove { RemoveEventHandler(ValueChangedKey, value); }
        }

        /// <summary>
        /// Добавляет обработчик события, возникающего при изменении значения <see cref="MaskedTextProvider"/>.
        /// </summary>
        public event EventHandler MaskedTextProviderChanged {
            add { AddEventHandler(MaskedTextProviderChangedKey, value); }
            remove { RemoveEventHandler(MaskedTextProviderChangedKey, value); }
        }

        #region Overrides of ControlBase

        /// <inheritdoc/>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);

            // The native text is written only once a handle exists, so the prompt-filled mask
            // built by the constructor or by earlier Pattern and Value changes is pushed here.
            SyncText();
        }

        /// <inheritdoc/>
        [SecurityPermission(SecurityAction.InheritanceDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m) {
            // Every editing path goes through the mask: the native edit never changes its own
            // text, and its content is rewritten only by SyncText.
            switch((WindowMessages)m.Msg) {
                case WindowMessages.WM_KEYDOWN:
                    // Only Delete is consumed by ProcessKeyDown; arrows, Home and other keys fall
                    // through to base, so caret movement keeps working.
                    if(ProcessKeyDown((Keys)(int)(long)m.WParam, ModifierKeys)) {
                        return;
                    }
                    break;
                case WindowMessages.WM_CHAR:
                    // Every character message is consumed, control characters for copy, paste, cut
                    // and backspace included, so the native control never inserts typed text
                    // itself.
                    ProcessChar((Char)(long)m.WParam);
                    return;
                case WindowMessages.WM_SETTEXT:
                    // Any text set from outside by this message is discarded, so the native text
                    // cannot drift away from the mask.
                    if(!this.allowSetText) {
                        return;
                    }
                    break;
                case WindowMessages.EM_REPLACESEL:
                    // The replacement string is written at the current selection through the mask,
                    // the same way a paste is.
                    InsertText(Marshal.PtrToStringUni(m.LParam));
                    return;
                case WindowMessages.WM_CUT:
                    Cut();
                    return;
                case WindowMessages.WM_COPY:
                    Copy();
                    return;
                case WindowMessages.WM_PASTE:
                    Paste();
                    return;
                case WindowMessages.WM_CLEAR:
                    Clear();
                    return;
                case WindowMessages.EM_UNDO:
                // Undo is dropped; the mask keeps no edit history to restore.
                case WindowMessages.WM_UNDO:
                    return;
            }

            base.WndProc(ref m);
        }

        #endregion

        /// <summary>
        /// Вызывается при возникновении события <see cref="ValueChanged"/>.
        /// </summary>
        /// <param name="e">
        /// Объект <see cref="EventArgs"/>, содержащий данные о событии.
        /// </param>
        protected virtual void OnValueChanged(EventArgs e) {
            RaiseEvent(ValueChangedKey, e);
        }

        /// <summary>
        /// Вызывается при возникновении события <see cref="MaskedTextBox.MaskedTextProviderChanged"/>.
        /// </summary>
        /// <param name="e">
        /// Объект <see cref="EventArgs"/>, содержащий данные о событии.
        /// </param>
        protected virtual void OnMaskedTextProviderChanged(EventArgs e) {
            RaiseEvent(MaskedTextProviderChangedKey, e);
        }

        private void OnPatternChanged() {
            // Parse returns a new mask for a non-empty pattern, so all slots start empty; SyncText
            // then shows the prompts and recomputes Value, which becomes null if the new mask has
            // a required slot.
            AssignMask(Mask.Parse(this.pattern));
            SyncText();
        }

        private void AssignMask(Mask value) {
            // Mask does not override Equals, so this is a reference check: each non-empty pattern
            // gives a new instance and raises MaskedTextProviderChanged, while repeated empty
            // patterns share Mask.Empty and raise nothing.
            if(!Equals(mask, value)) {
                this.mask = value;
                OnMaskedTextProviderChanged(EventArgs.Empty);
            }
        }

        private void SyncText() {
            if(IsHandleCreated) {
                this.allowSetText = true;
                try {
                    // Renders every placement with '_' for empty slots; for the empty mask
                    // ToString returns null.
                    base.Text = this.mask.ToString(Prompt);
                }
                finally {
                    this.allowSetText = false;
                }
            }
            // Example: pattern "00-00" holding 1, 2, 3 and 4 gives "1234", or "12-34" when
            // IsValueFormatted is true; while any required slot is empty the result is null.
            SyncValue(
                this.mask.IsFullFill
                ? this.mask.ToString(' ', withLiteral: this.IsValueFormatted)
                : null
            );
        }

        private void SyncValue(string text) {
            // ValueChanged is raised only when the derived string actually differs from the stored
            // one.
            if(String.Equals(value, text, StringComparison.CurrentCulture)) {
                return;
            }

            this.value = text;
            // Any real change discards a pending rejected Value, so a later Pattern change no
            // longer applies it.
            this.storedValue = null;
            OnValueChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Handles Delete only and returns true for it even on a read-only control, so the native
        /// control never deletes text; other keys return false and reach the base handler.
        /// </summary>
        private bool ProcessKeyDown(Keys virtKeyCode, Keys modifiers) {
            if(virtKeyCode == Keys.Delete) {
                if(!IsReadOnly) {
                    var selection = Selection;

                    if(selection.IsEmpty) {
                        switch(modifiers) {
                            case Keys.None:
                                // Plain Delete at a caret clears the first input slot at or after
                                // it, skipping literals; Clear then moves the caret to that slot.
                                if(mask.FindInputPositionFrom(selection.Start, forward: true, c: null, out var i)) {
                                    this.Clear(new TextRange(i, i + 1));
                                }
                                break;
                            case Keys.Shift:
                                // Shift+Delete at a caret clears the nearest input slot before it;
                                // at caret 0 the search starts at -1 and finds nothing.
                                if(mask.FindInputPositionFrom(selection.Start - 1, forward: false, c: null, out var j)) {
                                    this.Clear(new TextRange(j, j + 1));
                                }
                                break;
                            case Keys.Control:
                                if(mask.FindInputPositionFrom(selection.Start, forward: true, c: null, out var k)) {
                                    // Ctrl+Delete clears from the next input slot to the end of
                                    // the mask. Other modifier combinations change nothing, but
                                    // the key is still consumed.
                                    this.Clear(new TextRange(k, mask.Length));
                                }
                                break;
                        }
                    }
                    else {
                        // With a selection, Shift+Delete cuts it to the clipboard and any other
                        // Delete clears the slots in it; literals inside the range stay as they
                        // are.
                        if(modifiers == Keys.Shift) {
                            this.Cut();
                        }
                        else {
                            this.Clear(selection);
                        }
                    }
                }
                return true;
            }

            return false;
        }

        private void ProcessChar(Char c) {
            if(Control.MouseButtons != MouseButtons.None || IsReadOnly && c != '\u0003') {
                return;
            }

            switch(c) {
                case '\u0003':
                    Copy();
                    return;
                // Backspace at a caret clears the nearest input slot before it, and does nothing
                // at caret 0 or with only literals to the left; with a selection it clears the
                // whole selection. The caret ends at the start of what was cleared.
                case '\b': {
                        var selection = Selection;
                        if(selection.IsEmpty) {
                            if(mask.FindInputPositionFrom(selection.Start - 1, forward: false, c: null, out var i)) {
                                selection = new TextRange(i, i + 1);
                            }
                            else {
                                return;
                            }
                        }
                        Clear(selection);
                    }
                    return;
                case '\u0016':
                    Paste();
                    return;
                case '\u0018':
                    Cut();
                    return;
            }

            // Printable input: the selection is cleared first, then the character goes to the
            // first placement at or after the selection start that is an input slot or a literal
            // equal to it.
            if(c >= 30) {
                var selection = Selection;

                var cleared = ClearImpl(selection);
                var index = selection.Start;

                // On success the caret moves just past the slot written. Example: pattern "00-00"
                // with the caret at 2 on the '-' literal; typing '5' skips the literal and fills
                // slot 3, so the caret lands on 4. A rejected character leaves the caret at the
                // selection start.
                if(Insert(index, c, out var lastModified)) {
                    cleared = true;
                    index = lastModified + 1;
                }

                // The display and Value are rebuilt once, covering both the clear and the insert.
                if(cleared) {
                    SyncText();
                }
                // The caret is placed even when nothing changed, which collapses a selection left
                // by a rejected character.
                Selection = new TextRange(index, index);
            }
        }

        private void InsertText(String text, TextRange? textRange = null) {
            if(!IsReadOnly) {
                // Without an explicit range the current selection is replaced: its slots are
                // cleared, then the text is fed in from its start.
                var range = textRange ?? Selection;

                var anyChanged = ClearImpl(range);

                var index = range.Start;

                if(Insert(range.Start, text, out var lastModified)) {
                    anyChanged = true;
                    index = lastModified + 1;
                }

                // One resync for the whole string means ValueChanged is raised at most once per
                // insert.
                if(anyChanged) {
                    SyncText();
                }
                Selection = new TextRange(index, index);
            }
        }

        /// <summary>
        /// Writes text one character at a time, each search starting after the last slot written. A
        /// rejected character uses up nothing, so the next one tries the same slot. Example:
        /// pattern "00", text "a12": 'a' is refused at 0, '1' fills 0, '2' fills 1; lastModified is
        /// 1 and true is returned.
        /// </summary>
        private bool Insert(int index, String text, out int lastModified) {
            lastModified = -1;
            if(String.IsNullOrEmpty(text)) {
                return false;
            }

            var inserted = false;
            foreach(var c in text) {
                var modified = Insert(index, c, out var lastIndex);
                inserted |= modified;
                if(modified) {
                    index = lastIndex + 1;
                    lastModified = lastIndex;
                }
                // -1 means no input slot or matching literal remains ahead, so the rest of the
                // text is dropped. Example: "123" into "00" stops after "12".
                if(lastIndex == -1) {
                    break;
                }
            }

            return inserted;
        }

        private bool Insert(int index, Char c, out int modified) {
            if(mask.FindInputPositionFrom(index, forward: true, c: c, out modified)) {
                // A space clears the slot and counts as written even when the slot was already
                // empty, so spaces move the caret past a slot. When the search stops on a matching
                // literal, SetCharValue refuses it and false is returned with modified pointing at
                // the literal.
                return mask.SetCharValue(modified, c) || (c == ' ');
            }
            return false;
        }

        private void Cut() {
            if(!IsReadOnly) {
                var range = Selection;
                Copy(range);
                Clear(range);
            }
        }

        /// <summary>
        /// Copies the range as shown, mapped to placement indexes, with spaces instead of prompts
        /// and literals included; an empty range leaves the clipboard untouched.
        /// </summary>
        private void Copy(TextRange? textRange = null) {
            var range = textRange ?? Selection;
            if(!range.IsEmpty) {
                var text = mask.ToString(' ', range: range);

                Clipboard.Clear();
                Clipboard.SetData(DataFormats.UnicodeText, text);
            }
        }

        private void Paste() {
            if(!IsReadOnly && Clipboard.ContainsData(DataFormats.UnicodeText)) {
                // The pasted text replaces the selection by the same path as EM_REPLACESEL, so
                // characters that do not fit are skipped rather than failing the paste.
                InsertText(((String)Clipboard.GetData(DataFormats.UnicodeText)));
            }
        }

        private void Clear(TextRange? textRange = null) {
            if(!IsReadOnly) {
                var range = textRange ?? Selection;
                // An empty range clears nothing and keeps the caret where it is, so WM_CLEAR
                // without a selection has no effect.
                if(!range.IsEmpty) {
                    if(ClearImpl(range)) {
                        SyncText();
                    }
                    // The caret collapses to the start of the range even when all its slots were
                    // already empty.
                    Selection = new TextRange(range.Start, range.Start);
                }
            }
        }

        private bool ClearImpl(TextRange range) {
            var cleared = false;
            // The end is clamped to the mask length, and the non-short-circuit |= keeps going
            // after the first change so every slot in range is emptied.
            for(int to = Math.Min(range.End, this.mask.Length), from = range.Start; from < to; from++) {
                cleared |= mask.Clear(from);
            }

            return cleared;
        }

        /// <summary>
        /// Checks a candidate Value against the mask without changing any slot. Unformatted text
        /// maps its characters to input slots only, skipping literals; formatted text maps one
        /// character to each placement, and literals must then match exactly.
        /// </summary>
        private bool IsFullMatch(string text) {
            if(String.IsNullOrEmpty(text)) {
                return true;
            }

            var textLength = text.Length;
            var index = 0;

            for(int i = 0; i < textLength; i++) {
                // Example for pattern "00-00" unformatted with "1234": the characters go to slots
                // 0, 1, 3 and 4; a fifth character would find no slot and fail.
                if(!IsValueFormatted) {
                    if(!mask.FindInputPositionFrom(index, true, null, out index)) {
                        return false;
                    }
                }
                // A space passes at any input slot, required or not, because Input.CanAssign
                // accepts it.
                if(!mask.IsAllowed(index, text[i])) {
                    return false;
                }
                index++;
            }

            return true;
        }

        #region Inner Types

        /// <summary>
        /// Holds the parsed pattern as an array of placements whose indexes the control uses as
        /// text positions. Input slots keep their own values, so the mask object is the whole state
        /// of the edit, and a new pattern means a new Mask.
        /// </summary>
        private sealed class Mask : IMaskedTextProvider {
            /// <summary>
            /// Представляет отсутствие индекса при поиске.
            /// </summary>
            public const int InvalidFindIndex = -1;

            /// <summary>
            /// Shared result for a null or empty pattern; every query on it finds nothing, refuses
            /// changes and renders null.
            /// </summary>
            private static readonly Mask Empty = new Mask(new Placement[] { });

            private readonly Placement[] placements;

            private Mask(Placement[] placements) {
                this.placements = placements ?? throw new ArgumentNullException(nameof(placements));
            }

            #region Properties

            /// <inheritdoc/>
            public Int32 Length => this.placements.Length;

            private bool IsEmpty => this.placements.Length == 0;

            /// <summary>
            /// Literals always count as filled; an input slot counts once it has a value or is
            /// optional. The empty mask is therefore fully filled, though it renders null.
            /// </summary>
            public bool IsFullFill => this.placements.All(o => !(o is Input input) || input.IsFullFill);

            #endregion

            /// <inheritdoc/>
            public bool SetCharValue(int position, char value) {
                if(IsEmpty) {
                    return false;
                }

                var total = this.placements.Length;

                if(0 <= position && position < total) {
                    // Only input slots accept a value; a literal or an out-of-range position gives
                    // false.
                    return this.placements[position] is Input input && input.Assign(value);
                }

                return false;
            }

            public bool IsAllowed(int position, Char value) {
                if(IsEmpty) {
                    return false;
                }

                var total = this.placements.Length;

                if(0 <= position && position < total) {
                    var p = this.placements[position];
                    // Input slots use CanAssign, which applies the slot's case transform before
                    // validating; a literal matches only its own pattern character, not the
                    // culture string it displays.
                    return p is Input input ? input.CanAssign(value) : p is Literal literal ? (literal.Char == value) : false;
                }

                return false;
            }

            /// <inheritdoc/>
            public bool Clear(int index) {
                if(!IsEmpty) {
                    var total = this.placements.Length;

                    if(0 <= index && index < total) {
                        return this.placements[index] is Input input && input.Clear();
                    }
                }

                return false;
            }

            /// <inheritdoc/>
            public bool FindInputPositionFrom(int position, bool forward, Char? c, out int index) {
                // Walks one placement at a time in the given direction and stops at the first
                // input slot or, when c is given, at a literal equal to c. A start outside the
                // mask gives false with index -1. Example: in "00-00" a forward search from 2 with
                // c null returns 3; with c '-' it returns 2.
                index = -1;

                if(IsEmpty) {
                    return false;
                }

                var direction = forward ? 1 : -1;

                var count = this.placements.Length;
                while(0 <= position && position < count) {

                    var p = this.placements[position];
                    if(p is Input) {
                        index = position;
                        return true;
                    }

                    if(c != null && (p is Literal literal) && (literal.Char == c)) {
                        index = position;
                        return true;
                    }

                    position += direction;
                }

                return false;
            }

            /// <inheritdoc/>
            public String ToString(Char prompt, bool withLiteral = true, TextRange? range = null) {
                if(IsEmpty) {
                    return null;
                }

                // A given range is in displayed characters, so it is mapped to placement indexes
                // first; without one the whole mask is rendered.
                var textRange = range.HasValue ? ToPlacementRange(range.Value, prompt) : new TextRange(0, this.placements.Length);

                var builder = new StringBuilder();

                var strPrompt = new String(prompt, 1);
                for(int i = textRange.Start; i < textRange.End; i++) {
                    var p = this.placements[i];
                    // With withLiteral false only input slots are rendered, which is how the
                    // unformatted Value leaves out separators.
                    if(withLiteral || p is Input) {
                        builder.Append(p.ToString(strPrompt));
                    }
                }
                return builder.ToString();
            }

            /// <summary>
            /// Maps a range of displayed text positions to placement indexes; a literal may be
            /// shown as several characters.
            /// </summary>
            private TextRange ToPlacementRange(TextRange range, Char prompt) {
                var strPrompt = new String(prompt, 1);
                var start = this.placements.Length;
                var end = this.placements.Length;
                var offset = 0;
                for(int i = 0; i < this.placements.Length; i++) {
                    offset += this.placements[i].ToString(strPrompt).Length;
                    // start becomes the first placement whose displayed text ends after
                    // range.Start; the start > i test keeps that first match, since start begins
                    // at the array length.
                    if(start > i && range.Start < offset) {
                        start = i;
                    }
                    // end is set at the placement whose displayed text reaches range.End. Example:
                    // shown lengths 1, 3 and 1 with range 1 to 4 give placements 1 to 2, the
                    // middle one only. If range.End lies past the text, end stays at the length.
                    if(range.End <= offset) {
                        end = i + 1;
                        break;
                    }
                }
                // Math.Max keeps the result from being reversed when no start placement was found.
                return new TextRange(start, Math.Max(start, end));
            }

            /// <summary>
            /// Reads the pattern left to right. Example: "&gt;LL-00" gives two required letter
            /// slots that uppercase their input, a literal '-', and two required digit slots, so
            /// Length is 5.
            /// </summary>
            public static Mask Parse(string pattern) {
                if(String.IsNullOrEmpty(pattern)) {
                    return Mask.Empty;
                }

                var list = new List<Placement>();
                Transformer transform = null;

                var isEscape = false;

                // A character after a backslash is always a literal, even a mask character such as
                // '0'; a trailing backslash adds nothing.
                foreach(var c in pattern) {
                    if(isEscape) {
                        list.Add(Placement.Create(c, null, null));
                        isEscape = false;
                        continue;
                    }

                    switch(c) {
                        // '<' and '>' set lowercase or uppercase for every later input slot until
                        // '|' removes it; these three and the backslash add no placement.
                        case '<':
                            transform = Transformer.Down;
                            continue;
                        case '>':
                            transform = Transformer.Up;
                            break;
                        case '|':
                            transform = null;
                            break;
                        case '\\':
                            isEscape = true;
                            break;
                        default:
                            // Characters without a validator become literals; the current
                            // transform is passed along, but only input slots use it.
                            list.Add(Placement.Create(c, Validator.Create(c), transform));
                            break;
                    }
                }

                return new Mask(list.ToArray());
            }

            /// <summary>
            /// True when every input slot is empty and required; an optional slot counts as filled,
            /// and a mask with no input slots is also reported empty.
            /// </summary>
            public bool IsTextEmpty {
                get {
                    return this.placements.OfType<Input>().All(o => !o.IsFullFill);
                }
            }

            #region Inner Types

            /// <summary>
            /// A fixed placement whose shown string is fixed at construction from the current UI
            /// culture.
            /// </summary>
            private class Literal : Placement {
                private readonly Char @char;
                private readonly String literal;

                public Literal(Char c) {
                    this.@char = c;
                    this.literal = CreateLiteral(c);
                }

                public char Char => this.@char;

                public override String ToString() {
                    return this.literal;
                }

                /// <summary>
                /// Five pattern characters are localized: '.' and ',' become the number decimal and
                /// group separators, ':' and '/' the time and date separators, '$' the currency
                /// symbol. These can be longer than one character, which ToPlacementRange accounts
                /// for.
                /// </summary>
                private static String CreateLiteral(Char c) {
                    var culture = CultureInfo.CurrentUICulture;
                    switch(c) {
                        case '.':
                            return culture.NumberFormat.NumberDecimalSeparator;
                        case ',':
                            return culture.NumberFormat.NumberGroupSeparator;
                        case ':':
                            return culture.DateTimeFormat.TimeSeparator;
                        case '/':
                            return culture.DateTimeFormat.DateSeparator;
                        case '$':
                            return culture.NumberFormat.CurrencySymbol;
                        default:
                            return new String(c, 1);
                    }
                }
            }

            /// <summary>
            /// An editable slot holding at most one character; it is empty while value is null.
            /// </summary>
            private class Input : Placement {
                private readonly Transformer transformer;
                private readonly Validator validator;

                private Char? value;
                private String sValue;

                public Input(Validator validator, Transformer transformer) {
                    this.transformer = transformer;
                    this.validator = validator;
                }

                /// <summary>
                /// An optional slot counts as filled even while empty.
                /// </summary>
                public bool IsFullFill => this.value != null || !this.validator.Required;

                public bool Assign(Char c) {

                    // A space empties the slot instead of being stored; the result says whether a
                    // value was removed.
                    if(c == ' ') {
                        return Clear();
                    }

                    // The transform runs before validation, so after '>' a letter slot given 'a'
                    // stores 'A'.
                    if(this.transformer != null) {
                        c = this.transformer.Transform(c);
                    }

                    if(this.validator.IsAllowed(c)) {
                        this.value = c;
                        this.sValue = null;
                        return true;
                    }

                    return false;
                }

                public bool CanAssign(Char c) {
                    if(c == ' ') {
                        return true;
                    }

                    if(this.transformer != null) {
                        c = this.transformer.Transform(c);
                    }

                    return this.validator.IsAllowed(c);
                }

                public bool Clear() {
                    if(this.value != null) {
                        this.value = null;
                        this.sValue = null;
                        return true;
                    }

                    return false;
                }

                public override string ToString(string prompt) {
                    if(this.value != null) {
                        // The one-character string is cached until the next Assign or Clear resets
                        // it.
                        return this.sValue ?? (this.sValue = new String((Char)this.value, 1));
                    }
                    return prompt ?? Blank;
                }

                public override String ToString() {
                    if(this.value == null) {
                        return Blank;
                    }
                    return new String((char)this.value, 1);
                }

                private static readonly String Blank = String.Intern(" ");
            }

            /// <summary>
            /// Base for literals and input slots; Create picks the kind by whether the pattern
            /// character has a validator.
            /// </summary>
            private abstract class Placement {
                public virtual string ToString(String prompt) {
                    return this.ToString();
                }

                public static Placement Create(char c, Validator validator, Transformer transformer) {
                    if(validator == null) {
                        return new Literal(c);
                    }

                    return new Input(validator, transformer);
                }
            }

            /// <summary>
            /// Maps mask characters to shared validators: '0' and '9' digits, '#' digit or sign,
            /// 'L' and '?' letters, '&amp;' and 'C' any letter, digit, punctuation or symbol, 'A'
            /// and 'a' letter or digit; the first of each pair is required, the rest optional. Any
            /// other character gets null and becomes a literal.
            /// </summary>
            private abstract class Validator {
                private static readonly Validator Digit = new DigitValidator(required: true, signAllowed: false);
                private static readonly Validator OptionalDigit = new DigitValidator(required: false, signAllowed: false);
                private static readonly Validator OptionalDigitWithSign = new DigitValidator(required: false, signAllowed: true);
                private static readonly Validator Letter = new LetterValidator(required: true);
                private static readonly Validator OptionalLetter = new LetterValidator(required: false);
                private static readonly Validator Character = new CharacterValidator(required: true);
                private static readonly Validator OptionalCharacter = new CharacterValidator(required: false);
                private static readonly Validator AlphaNumeric = new AlphaNumericValidator(required: true);
                private static readonly Validator OptionalAlphaNumeric = new AlphaNumericValidator(required: false);

                private readonly bool required;

                private Validator(bool required) {
                    this.required = required;
                }

                public bool Required => this.required;

                public bool IsAllowed(char c) {
                    if(c == ' ') {
                        return !this.required;
                    }
                    return IsAllowedCore(c);
                }

                protected abstract bool IsAllowedCore(char c);

                public static Validator Create(char c) {
                    switch(c) {
                        case '0':
                            return Digit;
                        case '9':
                            return OptionalDigit;
                        case '#':
                            return OptionalDigitWithSign;
                        case 'L':
                            return Letter;
                        case '?':
                            return OptionalLetter;
                        case '&':
                            return Character;
                        case 'C':
                            return OptionalCharacter;
                        case 'A':
                            return AlphaNumeric;
                        case 'a':
                            return OptionalAlphaNumeric;
                        default:
                            return null;
                    }
                }

                #region Inner Types

                private class DigitValidator : Validator {
                    private readonly bool signAllowed;

                    public DigitValidator(bool required, bool signAllowed)
                        : base(required) {
                        // A sign is allowed only on optional slots, so among the shared instances
                        // only '#' accepts '+' and '-'.
                        this.signAllowed = !required && signAllowed;
                    }

                    protected override bool IsAllowedCore(Char c) {
                        if(c == '+' || c == '-') {
                            return signAllowed;
                        }
                        return Char.IsDigit(c);
                    }
                }

                private class LetterValidator : Validator {
                    public LetterValidator(bool required)
                        : base(required) { }

                    protected override bool IsAllowedCore(Char c) {
                        return Char.IsLetter(c);
                    }
                }

                private class CharacterValidator : Validator {
                    public CharacterValidator(bool required)
                       : base(required) { }

                    protected override bool IsAllowedCore(Char c) {
                        // Tabs, line breaks and other control characters fail all three tests and
                        // are refused.
                        return Char.IsLetterOrDigit(c) || Char.IsPunctuation(c) || Char.IsSymbol(c);
                    }
                }

                private class AlphaNumericValidator : Validator {
                    public AlphaNumericValidator(bool required)
                       : base(required) { }

                    protected override bool IsAllowedCore(Char c) {
                        return Char.IsLetter(c) || Char.IsDigit(c);
                    }
                }

                #endregion
            }

            /// <summary>
            /// The private constructor limits subclasses to the two nested ones, which use
            /// Char.ToLower and Char.ToUpper and so follow the current culture.
            /// </summary>
            private abstract class Transformer {
                private Transformer() { }

                public static readonly Transformer Down = new DownTransformer();
                public static readonly Transformer Up = new UpTransformer();

                public abstract Char Transform(Char c);

                #region Inner Types

                private class DownTransformer : Transformer {
                    public override Char Transform(Char c) {
                        return Char.ToLower(c);
                    }
                }

                private class UpTransformer : Transformer {
                    public override Char Transform(Char c) {
                        return Char.ToUpper(c);
                    }
                }

                #endregion
            }

            #endregion
        }

        #endregion
    }
}
