/*
 * Serialisable shape of one node and, through Items, its whole subtree, written to and read from
 * UTF-8 JSON with Json.NET. Properties left null are left out of the output, so a folder carries
 * no Id, and that absence is how loading tells folders from contacts.
 */
using System.ComponentModel;
using System.IO;
using System.Text;

using Newtonsoft.Json;

namespace Norsavex.RCI
{
    class NodeData
    {
        private static readonly JsonSerializer Serializer = new();

        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get; set; }

        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Comment { get; set; }

        /// <summary>
        /// An Id being present marks a contact when the data is loaded back.
        /// </summary>
        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Id { get; set; }

        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Password { get; set; }

        [DefaultValue((string)null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public NodeData[] Items { get; set; }

        /// <summary>
        /// Replaces any existing file rather than appending to it.
        /// </summary>
        public void Save(string fileName)
        {
            using var writer = new StreamWriter(fileName, false, Encoding.UTF8);
            using var jwriter = new JsonTextWriter(writer);
            Serializer.Serialize(jwriter, this);
        }

        /// <summary>
        /// Returns null when the file is missing, which the address book treats as an empty book.
        /// </summary>
        public static NodeData FromFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                using var reader = new StreamReader(fileName, Encoding.UTF8);
                using var jreader = new JsonTextReader(reader);
                return Serializer.Deserialize<NodeData>(jreader);
            }
            return null;
        }
    }
}
