using System;
using System.Xml;

namespace Norsavex
{
    /// <summary>
    /// Forward moves of an XmlReader in document order. Each move reads at least once, so from an
    /// element (or one of its attributes) it goes into that element's content.
    /// </summary>
    public static class XmlReaderExtensions
    {
        /// <summary>
        /// Reads until a node the predicate accepts; false at the end of the document.
        /// </summary>
        public static bool MoveToNextNodeByType(this XmlReader reader, Func<XmlNodeType, bool> predicate)
        {
            do
            {
                if (!reader.Read())
                {
                    return false;
                }
            }
            while (!predicate(reader.NodeType));
            return true;
        }

        /// <summary>
        /// The next start element in document order: the first child if there is one, else the
        /// next sibling or a later element.
        /// </summary>
        public static bool MoveToNextElement(this XmlReader reader)
        {
            return reader.MoveToNextNodeByType(t => t == XmlNodeType.Element);
        }

        /// <summary>
        /// Positions a reader that has not passed the document element on that element.
        /// </summary>
        public static bool MoveToRootElement(this XmlReader reader)
        {
            return reader.MoveToContent() == XmlNodeType.Element;
        }
    }
}
