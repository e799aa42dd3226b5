using System.Drawing;
using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// One picture of the remote screen, sent by the remote side while a remote-control session
    /// runs. Data is the picture in a format System.Drawing reads (PNG), length-prefixed on the
    /// wire.
    /// </summary>
    public sealed class ScreenFrame : Message
    {
        internal ScreenFrame()
        {
        }

        public ScreenFrame(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }

        public override MessageType Type => MessageType.ScreenFrame;

        /// <summary>
        /// A new bitmap of the picture; the caller owns it.
        /// </summary>
        public Image ToImage()
        {
            using (var stream = new MemoryStream(Data, false))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        protected override void WriteBody(BinaryWriter writer)
        {
            WriteBytes(writer, Data);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Data = ReadBytes(reader);
        }
    }
}
