using System;
using System.ComponentModel;

namespace Norsavex.Windows.Forms
{
    /// <summary>
    /// How a tool strip item takes spare width: Auto (no weight) keeps its preferred width, a
    /// weight makes it fill, sharing the spare width with other filling items by weight ("2*").
    /// </summary>
    [TypeConverter(typeof(ToolStripItemSizeStrategyConverter))]
    public sealed class ToolStripItemSizeStrategy : IEquatable<ToolStripItemSizeStrategy>
    {
        public static readonly ToolStripItemSizeStrategy Auto = new ToolStripItemSizeStrategy(null);

        private readonly int? weight;

        public ToolStripItemSizeStrategy(int? weight)
        {
            if (weight <= 0)
            {
                throw new ArgumentOutOfRangeException("weight");
            }
            this.weight = weight;
        }

        public bool Filling
        {
            get { return weight.HasValue; }
        }

        public int Weight
        {
            get { return weight ?? 0; }
        }

        public bool Equals(ToolStripItemSizeStrategy other)
        {
            return other != null && weight == other.weight;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ToolStripItemSizeStrategy);
        }

        public override int GetHashCode()
        {
            return weight.GetHashCode();
        }
    }
}
