/*
 * A Guid-identified property that reads and writes itself through XML, can reset, and reports
 * ShouldSerialize.
 */
using System;
using System.Xml;

namespace Norsavex.ComponentModel
{
    public interface IProperty
    {
        Guid Id { get; }

        bool ShouldSerialize { get; }

        void Read(XmlReader reader);

        void Write(XmlWriter writer);

        void Reset();
    }
}
