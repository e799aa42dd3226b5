/*
 * Control collection that admits only controls accepted by the checker. A rejected control makes
 * Add throw ArgumentOutOfRangeException.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public sealed class SpecialControlCollection : Control.ControlCollection
    {
        public SpecialControlCollection(Control owner, Func<Control, bool> checker) : base(owner)
        {
            this.checker = checker;
        }
        private readonly Func<Control, bool> checker;
        public override void Add(Control value)
        {
            if (checker(value)) { base.Add(value); }
            else { throw new ArgumentOutOfRangeException(nameof(value)); }
        }
        public override void AddRange(Control[] controls)
        {
            // Every control is checked before any is added, so one rejected control means none are
            // added. An empty array passes the check.
            if (controls.All(checker)) { base.AddRange(controls); }
            else { throw new ArgumentOutOfRangeException(nameof(controls)); }
        }
    }
}
