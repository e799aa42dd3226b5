/*
 * Immutable pair of start and end offsets. Length is end minus start, and IsEmpty holds when the
 * two are equal.
 */
namespace Norsavex.Windows.Forms
{
    public struct TextRange
    {
        public static readonly TextRange Empty = new TextRange(0, 0);
        /// <summary>
        /// All has end -1, so its Length is -1 and IsEmpty is false; the -1 is kept as given.
        /// </summary>
        public static readonly TextRange All = new TextRange(0, -1);

        private readonly int start;
        private readonly int end;

        public TextRange(int start, int end)
        {
            this.start = start;
            this.end = end;
        }

        public int Start
        {
            get { return this.start; }
        }

        public int End
        {
            get { return this.end; }
        }

        public bool IsEmpty
        {
            get { return (this.start == this.end); }
        }

        public int Length
        {
            // No ordering is enforced, so a range whose end lies before its start has a negative
            // Length.
            get { return (this.end - this.start); }
        }
    }
}
