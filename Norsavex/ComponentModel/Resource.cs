namespace Norsavex.ComponentModel
{
    /// <summary>
    /// A keyed value declared in a layout's resources, e.g. &lt;Resource Key="Warn"&gt; with a
    /// Style as its child element; the child (or text content) becomes the Value.
    /// </summary>
    public class Resource : Xaml.IAddChild
    {
        public object Key { get; set; }

        public object Value { get; set; }

        void Xaml.IAddChild.AddChild(object child)
        {
            this.Value = child;
        }
    }
}
