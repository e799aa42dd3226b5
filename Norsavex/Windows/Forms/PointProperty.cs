/*
 * Stores a Point as two integer child properties, X and Y, with fixed ids; Value builds the point
 * from them and writes both coordinates back.
 */
using Norsavex.ComponentModel;
using System;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public sealed class PointProperty : StableObject
    {
        public PointProperty(Guid id, Point defaultValue) : base(id)
        {
            this.defaultValue = defaultValue;

            Properties.Add(x = new IntegerProperty(XPropertyId, ShouldSerializeProperty) { Value = defaultValue.X });
            Properties.Add(y = new IntegerProperty(YPropertyId, ShouldSerializeProperty) { Value = defaultValue.Y });
        }
        private readonly Point defaultValue;
        private readonly IntegerProperty x, y;

        public Point Value
        {
            get { return new Point(x.Value, y.Value); }
            set
            {
                x.Value = value.X;
                y.Value = value.Y;
            }
        }

        /// <summary>
        /// Both children share this predicate, and it compares the whole point with the default.
        /// With a default of (10,20) and a value of (10,25), it returns true for X as well as Y.
        /// </summary>
        private bool ShouldSerializeProperty(IProperty property) { return Value != defaultValue; }

        private static readonly Guid XPropertyId = new Guid("ca0b613f-c29f-44ee-b741-e557d421f200");
        private static readonly Guid YPropertyId = new Guid("089a15e3-e965-40be-a780-7d1b31c1352d");
    }
}
