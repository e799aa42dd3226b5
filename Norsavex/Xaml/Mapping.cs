/*
 * Associates an XML namespace with a CLR namespace and an assembly name. It writes and reads that
 * triple as a "Mapping" processing instruction. ToString produces the instruction text, and
 * ReadXml splits it back apart on double quotes. Equality and the hash depend only on assembly and
 * CLR namespace, so two mappings that differ only in XmlNamespace are equal.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace Norsavex.Xaml
{
    public sealed class Mapping
    {
        private const string MappingProcessingInstruction = "Mapping";

        /// <summary>
        /// Computed once from assembly name and CLR namespace, the same two fields that Equals
        /// compares.
        /// </summary>
        private readonly int hashcode;

        /// <summary>
        /// Create Mapping by Type.
        /// </summary>
        /// <param name="type">type</param>
        /// <exception cref="ArgumentNullException"></exception>
        public Mapping(System.Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            this.AssemblyName = type.Assembly.GetName().Name;
            this.ClrNamespace = type.Namespace;
            this.XmlNamespace = DefaultXmlNamespaceFromClrNamespace;
            this.hashcode = CreateHashCode(this.AssemblyName, this.ClrNamespace);
        }

        private Mapping(string assemblyName, string clrNamespace, string ns)
        {
            this.hashcode = -1;
            this.AssemblyName = assemblyName;
            this.ClrNamespace = clrNamespace;
            this.XmlNamespace = ns;
            this.hashcode = CreateHashCode(this.AssemblyName, this.ClrNamespace);
        }

        public string XmlNamespace { get; private set; }
        public string ClrNamespace { get; private set; }
        public string AssemblyName { get; private set; }

        /// <summary>
        /// Keeps only the uppercase letters, lowercased: "Norsavex.Xaml" gives "sx". A namespace
        /// without capitals gives an empty string, and WriteProcessingInstruction then writes
        /// nothing.
        /// </summary>
        public string DefaultXmlNamespaceFromClrNamespace
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var ch in ClrNamespace)
                {
                    if (char.IsLetter(ch) && char.IsUpper(ch))
                        sb.Append(char.ToLower(ch, CultureInfo.InvariantCulture));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Write Processing Instruction existing if XmlNamespace is not string.Empty.
        /// </summary>
        /// <param name="writer">A XmlWriter obj.</param>
        public void WriteProcessingInstruction(XmlWriter writer)
        {
            // The empty-namespace check comes before the writer check, so a null writer with an
            // empty namespace returns without an exception.
            if (this.XmlNamespace.Length == 0)
                return;

            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            writer.WriteProcessingInstruction(MappingProcessingInstruction, this.ToString());
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var m = obj as Mapping;
            if (m == null)
                return false;

            return
                string.Compare(this.AssemblyName, m.AssemblyName, StringComparison.CurrentCulture) == 0 &&
                string.Compare(this.ClrNamespace, m.ClrNamespace, StringComparison.CurrentCulture) == 0;
        }

        public override int GetHashCode()
        {
            return this.hashcode;
        }

        public override string ToString()
        {
            // The attribute order written here, XmlNamespace, ClrNamespace, then Assembly, is the
            // order ReadXml depends on.
            return "XmlNamespace=\"{0}\" ClrNamespace=\"{1}\" Assembly=\"{2}\"".FmtInvariant(
                this.XmlNamespace, this.ClrNamespace, this.AssemblyName);
        }

        /// <summary>
        /// A XmlReader object.
        /// </summary>
        /// <param name="reader">Read Processing Instruction.</param>
        /// <returns>If could not read, return null.</returns>
        public static Mapping ReadXml(XmlReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));

            if (reader.NodeType == XmlNodeType.ProcessingInstruction && reader.Name == MappingProcessingInstruction)
            {
                // For the text XmlNamespace="x" ClrNamespace="C" Assembly="A", splitting on '"'
                // gives [XmlNamespace=, x, ClrNamespace=, C, Assembly=, A, ""], so indices 1, 3
                // and 5 hold the values. Text with fewer than three quoted values throws
                // IndexOutOfRangeException, and quotes inside a value shift the indices.
                var p = reader.Value.Split('"');
                return new Mapping(p[5], p[3], p[1]);
            }
            return null;
        }

        private static int CreateHashCode(string assemblyName, string clrNamespace)
        {
            // Concatenation can give equal codes for different pairs, such as "ab" and "c" against
            // "a" and "bc". Equals still tells those apart.
            return (assemblyName + clrNamespace).GetHashCode();
        }
    }
}
