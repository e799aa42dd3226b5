namespace Norsavex.Windows.Forms
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Lays a layout owner out by arranging its layout element in the owner's layout bounds.
    /// </summary>
    public class LayoutEngine : System.Windows.Forms.Layout.LayoutEngine
    {
        private static System.Windows.Forms.Layout.LayoutEngine defaultEngine;

        private readonly ILayoutOwner owner;

        public LayoutEngine(ILayoutOwner owner)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            this.owner = owner;
        }

        /// <summary>
        /// The given engine, or the framework's default one while a control has none yet (its
        /// base constructor asks before the engine field is set).
        /// </summary>
        public static System.Windows.Forms.Layout.LayoutEngine Get(System.Windows.Forms.Layout.LayoutEngine engine)
        {
            if (engine != null) return engine;
            if (defaultEngine == null)
            {
                using (var control = new Control())
                {
                    defaultEngine = control.LayoutEngine;
                }
            }
            return defaultEngine;
        }

        public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
        {
            ItemGroup element = this.owner.LayoutElement;
            if (element != null)
            {
                element.Arrange(this.owner.LayoutBounds);
            }
            return false;
        }
    }
}
