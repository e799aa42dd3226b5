/*
 * Reads and writes an object through an XmlReader and an XmlWriter.
 */
using System.Xml;

namespace Norsavex.Xml
{
    public interface ISerializable
    {
        void Read(XmlReader reader);
        void Write(XmlWriter writer);
    }
}
