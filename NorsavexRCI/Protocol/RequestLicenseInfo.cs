namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Asks the server for this machine's licence; the answer is ResponseLicenseInfo.
    /// </summary>
    public sealed class RequestLicenseInfo : Message
    {
        public override MessageType Type => MessageType.RequestLicenseInfo;
    }
}
