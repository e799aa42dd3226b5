/*
 * Stores a Size as two integer child properties, width and height, with fixed ids; Value combines
 * them on read and splits them on write.
 */
using Norsavex.ComponentModel;
using System;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public sealed class SizeProperty : StableObject
    {
        public SizeProperty(Guid id, Size defaultValue) : base(id)
        {
            this.defaultSize = defaultValue;

            Properties.Add(width = new IntegerProperty(WidthPropertyId, ShouldSerializeProperty) { Value = defaultValue.Width });
            Properties.Add(height = new IntegerProperty(HeightPropertyId, ShouldSerializeProperty) { Value = defaultValue.Height });
        }
        private readonly Size defaultSize;
        private readonly IntegerProperty width, height;

        public Size Value
        {
            get { return new Size(width.Value, height.Value); }
            set
            {
                width.Value = value.Width;
                height.Value = value.Height;
            }
        }

        /// <summary>
        /// Both children share this whole-size comparison. With a default of 400 by 300, a value of
        /// 400 by 350 gives true for width and height alike, and setting 400 by 300 again gives
        /// false for both.
        /// </summary>
        private bool ShouldSerializeProperty(IProperty property) { return Value != defaultSize; }

        private static readonly Guid WidthPropertyId = new Guid("09dc6b31-53e8-480d-8aef-fa8c85b1177e");
        private static readonly Guid HeightPropertyId = new Guid("580df8f8-79dd-422e-9e7b-fb3ad44601f3");
    }
}
