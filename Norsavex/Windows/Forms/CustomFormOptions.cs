/*
 * Keeps a form's location, size and maximized state as three child property objects, registered in
 * the inherited Properties collection under fixed Guid ids. The public accessors read and write
 * through to those objects, so each value is held in one place only.
 */
using Norsavex.ComponentModel;
using System;
using System.Drawing;

namespace Norsavex.Windows.Forms
{
    public class CustomFormOptions : StableObject
    {
        public CustomFormOptions(Guid id, Rectangle bounds, bool isMaximized = false)
        {
            // The bounds and flag become the children's defaults. CreateProperties has to run
            // first because every accessor dereferences fields that stay null until it has run.
            CreateProperties(bounds.Location, bounds.Size, isMaximized);
            this.Id = id;
        }
        private PointProperty location;
        private SizeProperty size;
        private BooleanProperty maximized;

        public Point Location { get { return location.Value; } set { location.Value = value; } }
        public Size Size { get { return size.Value; } set { size.Value = value; } }
        public bool Maximized { get { return maximized.Value; } set { maximized.Value = value; } }

        private void CreateProperties(Point defaultLocation, Size defaultSize, bool isMaximized)
        {
            Properties.Add(location = new PointProperty(LocationPropertyId, defaultLocation));
            Properties.Add(size = new SizeProperty(SizePropertyId, defaultSize));
            Properties.Add(maximized = new BooleanProperty(MaximizedPropertyId, isMaximized));
        }

        private static readonly Guid LocationPropertyId = new Guid("6e1c7af3-4970-4a0f-9c7e-6e3a0f1beae8");
        private static readonly Guid SizePropertyId = new Guid("27f1baed-ec67-43ec-9a66-8721cbe4f898");
        private static readonly Guid MaximizedPropertyId = new Guid("5257e0af-ae20-4ac5-ab17-ca440e63b9e2");
    }
}
