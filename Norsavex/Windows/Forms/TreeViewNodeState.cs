using System;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// Flags of a tree view node. HotButton is the pointer over the +/- box and HotText over the
    /// label; both are set together with Hot by the tree that tracks the pointer.
    /// </summary>
    public struct TreeViewNodeState : IEquatable<TreeViewNodeState>
    {
        [Flags]
        private enum States
        {
            Normal    = 0,
            Selected  = 1,
            Expanded  = 2,
            Hot       = 4,
            HotButton = 8,
            HotText   = 16
        }

        private readonly States value;

        public static readonly TreeViewNodeState Normal    = new TreeViewNodeState(States.Normal);
        public static readonly TreeViewNodeState Selected  = new TreeViewNodeState(States.Selected);
        public static readonly TreeViewNodeState Expanded  = new TreeViewNodeState(States.Expanded);
        public static readonly TreeViewNodeState Hot       = new TreeViewNodeState(States.Hot);
        public static readonly TreeViewNodeState HotButton = new TreeViewNodeState(States.HotButton);
        public static readonly TreeViewNodeState HotText   = new TreeViewNodeState(States.HotText);

        private TreeViewNodeState(States value)
        {
            this.value = value;
        }

        public bool IsSelected  => (value & States.Selected) != 0;
        public bool IsExpanded  => (value & States.Expanded) != 0;
        public bool IsHot       => (value & States.Hot) != 0;
        public bool IsHotButton => (value & States.HotButton) != 0;
        public bool IsHotText   => (value & States.HotText) != 0;

        public bool Equals(TreeViewNodeState other) => value == other.value;
        public override bool Equals(object obj) => obj is TreeViewNodeState && Equals((TreeViewNodeState)obj);
        public override int GetHashCode() => (int)value;
        public override string ToString() => value.ToString();

        public static TreeViewNodeState operator |(TreeViewNodeState left, TreeViewNodeState right) => new TreeViewNodeState(left.value | right.value);
    }
}
