using System.Runtime.InteropServices;

namespace Norsavex.Runtime.InteropServices.ComTypes
{
  /// <summary>
  /// Early-bound calls use the vtable, so declaration order must follow the native interface, not
  /// the DispId values.
  /// </summary>
  [ComImport]
  [Guid("3050f5da-98b5-11cf-bb82-00aa00bdce0b")]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IHTMLDOMNode
  {
    /// <summary>
    /// DispIds from here on are consecutive negatives; each must stay paired with its member, or
    /// late-bound calls hit the wrong property.
    /// </summary>
    [DispId(-2147417066)]
    HTMLNodeType NodeType { get; }

    [DispId(-2147417065)]
    IHTMLDOMNode ParentNode { [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(-2147417064)]
    bool HasChildNodes { [return: MarshalAs(UnmanagedType.VariantBool)] get; }

    /// <summary>
    /// Returned as IDispatch; cast it to IHTMLDOMChildrenCollection to get Length and Item.
    /// </summary>
    [DispId(-2147417063)]
    object ChildNodes { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

    /// <summary>
    /// Returned as IDispatch, so the caller casts it to the attribute collection type it needs.
    /// </summary>
    [DispId(-2147417062)]
    object Attributes { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

    /// <summary>
    /// 消化一个新节点到此节点的子节点集合.
    /// </summary>
    /// <param name="newChild">要插入的新对象. This object can be an A, IMG, OPTION object, and so on. Alternatively, this object can be a DOM node. Specifying a null value forces the object to be appended after all children.</param>
    /// <param name="refChild">（可选） A child before which the element specified by the newChild parameter is placed. Specifying a null value inserts the element after all children.</param>
    /// <returns>返回=新插入对象的句柄.</returns>
    [DispId(-2147417061)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode InsertBefore([In] [MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object refChild);

    /// <summary>
    /// 从此类型子节点集合中消化删除一个子节点.
    /// </summary>
    /// <param name="oldChild">删除的子节点. </param>
    /// <returns>返回其子节点的节点句柄</returns>
    [DispId(-2147417060)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode RemoveChild([In] [MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);

    [DispId(-2147417059)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode ReplaceChild([In][MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild, [In][MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode oldChild);

    /// <param name="fDeep">（可选的，默认为FALSE）指定是否使用该节点的后代创建副本。真是包含使用该节点的子节点创建节点副本。假，复制节点不包含该节点的子节点。</param>
    [DispId(-2147417051)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode CloneNode([In][MarshalAs(UnmanagedType.VariantBool)] bool fDeep);

    /// <summary>
    /// Removes the node from its parent.
    /// </summary>
    /// <param name="fDeep">可选参数（默认假）指定是否使用节点的后代克隆副本。请 TRUE 亦若要删除该节点的子节点，（也）删节点的子级。False 删除节点但不删除子节点。</param>
    /// <returns><para>如果成功，节点传递给方法则返回；</para>否则为空。</returns>
    [DispId(-2147417046)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode RemoveNode([In][MarshalAs(UnmanagedType.VariantBool)] bool fDeep = false);

    /// <summary>
    /// SwapNode comes before ReplaceNode here although its DispId is lower; the vtable follows this
    /// order, so do not sort them by DispId.
    /// </summary>
    [DispId(-2147417044)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode SwapNode([In] [MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode otherNode);

    /// <summary>
    /// Returns a node reference like the other mutators, so calls can be chained.
    /// </summary>
    [DispId(-2147417045)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode ReplaceNode([In] [MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode replacement);

    /// <summary>
    /// 消化一个新节点到此节点的子节点集合.
    /// </summary>
    /// <param name="newChild">要插入的新对象. </param>
    /// <returns>返回=新插入对象的一个节点的引用.</returns>
    [DispId(-2147417039)]
    [return: MarshalAs(UnmanagedType.Interface)]
    IHTMLDOMNode AppendChild([In] [MarshalAs(UnmanagedType.Interface)] IHTMLDOMNode newChild);

    /// <summary>
    /// Returned as a BSTR, which marshals to a managed string.
    /// </summary>
    [DispId(-2147417038)]
    string NodeName { [return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// Struct marshalling passes the value as a VARIANT, so the object may hold a string, a number
    /// or null.
    /// </summary>
    [DispId(-2147417037)]
    object NodeValue { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

    /// <summary>
    /// 返回第一个节点的子节点集合中的引用.
    /// </summary>
    [DispId(-2147417036)]
    IHTMLDOMNode FirstChild { [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// 返回此节点的子节点集合的最后一个节点的引用.
    /// </summary>
    [DispId(-2147417035)]
    IHTMLDOMNode LastChild { [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// 返回上一个兄弟节点
    /// </summary>
    [DispId(-2147417034)]
    IHTMLDOMNode PreviousSibling { [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// 返回下一个同级节点
    /// </summary>
    [DispId(-2147417033)]
    IHTMLDOMNode NextSibling { [return: MarshalAs(UnmanagedType.Interface)] get; }
  }
}
