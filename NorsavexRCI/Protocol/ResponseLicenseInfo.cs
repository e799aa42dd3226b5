using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The answer to RequestLicenseInfo; a null License means no licence was found.
    /// </summary>
    public sealed class ResponseLicenseInfo : Message
    {
        internal ResponseLicenseInfo()
        {
        }

        public ResponseLicenseInfo(LicenseInfo license)
        {
            License = license;
        }

        public LicenseInfo License { get; private set; }

        public override MessageType Type => MessageType.ResponseLicenseInfo;

        protected override void WriteBody(BinaryWriter writer) => LicenseInfo.Write(writer, License);

        protected override void ReadBody(BinaryReader reader) => License = LicenseInfo.Read(reader);
    }
}
