namespace Norsavex.Windows.Forms
{
    using System.Windows.Forms;

    /// <summary>
    /// Default spacing between neighbouring layout items and around a form's content.
    /// </summary>
    public static class RulesStorage
    {
        private static readonly LayoutRule Related = new LayoutRule(4, 4);
        private static readonly LayoutRule Unrelated = new LayoutRule(8, 8);

        public static Padding RootPadding { get { return new Padding(8); } }

        /// <summary>
        /// A caption sits close to the item after it, and so do option buttons of one group; all
        /// other neighbours get the wider gap.
        /// </summary>
        public static LayoutRule GetLayoutRule(LayoutItemType prior, LayoutItemType current)
        {
            if (prior == LayoutItemType.Caption || (prior == LayoutItemType.OptionButton && current == LayoutItemType.OptionButton))
            {
                return Related;
            }
            return Unrelated;
        }
    }
}
