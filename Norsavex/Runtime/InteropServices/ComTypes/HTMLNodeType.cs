namespace Norsavex.Runtime.InteropServices.ComTypes
{
    /// <summary>
    /// Values of IHTMLDOMNode.nodeType.
    /// </summary>
    public enum HTMLNodeType
    {
        Element = 1,
        Text = 3,
        Comment = 8
    }
}
