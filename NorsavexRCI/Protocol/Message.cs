using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// Base of every protocol message. On the wire a message is its MessageType byte followed by
    /// the body its class writes with a little-endian BinaryWriter; enums travel as bytes, strings
    /// as a presence byte and a length-prefixed UTF-8 text, byte arrays as a 32-bit length and
    /// the bytes. A new message is a subclass with a
    /// parameterless constructor, a MessageType value and an entry in Factories.
    /// </summary>
    public abstract class Message
    {
        private static readonly Dictionary<MessageType, Func<Message>> Factories = new Dictionary<MessageType, Func<Message>>
        {
            [MessageType.Register] = () => new Register(),
            [MessageType.ConnectionInfo] = () => new ConnectionInfo(),
            [MessageType.ConnectionStatus] = () => new ConnectionStatus(),
            [MessageType.PasswordChanged] = () => new PasswordChanged(),
            [MessageType.SetPassword] = () => new SetPassword(),
            [MessageType.GetClient] = () => new GetClient(),
            [MessageType.BeginRemoteControl] = () => new BeginRemoteControl(),
            [MessageType.BeginFileTransferControl] = () => new BeginFileTransferControl(),
            [MessageType.RemoteConnectResult] = () => new RemoteConnectResult(),
            [MessageType.RequestPaymentUrl] = () => new RequestPaymentUrl(),
            [MessageType.ResponsePaymentUrl] = () => new ResponsePaymentUrl(),
            [MessageType.RequestLicenseInfo] = () => new RequestLicenseInfo(),
            [MessageType.ResponseLicenseInfo] = () => new ResponseLicenseInfo(),
            [MessageType.EndStream] = () => new EndStream(),
            [MessageType.MouseEvent] = () => new MouseEvent(),
            [MessageType.KeyboardEvent] = () => new KeyboardEvent(),
            [MessageType.WatchContacts] = () => new WatchContacts(),
            [MessageType.ContactPresence] = () => new ContactPresence(),
            [MessageType.OrderLicense] = () => new OrderLicense(),
            [MessageType.ScreenFrame] = () => new ScreenFrame(),
            [MessageType.RequestDirectory] = () => new RequestDirectory(),
            [MessageType.ResponseDirectory] = () => new ResponseDirectory(),
            [MessageType.CreateFolder] = () => new CreateFolder(),
            [MessageType.RenameItem] = () => new RenameItem(),
            [MessageType.DeleteItem] = () => new DeleteItem(),
            [MessageType.RequestFileData] = () => new RequestFileData(),
            [MessageType.FileData] = () => new FileData(),
            [MessageType.WriteFileData] = () => new WriteFileData(),
            [MessageType.FileOperationResult] = () => new FileOperationResult(),
        };

        public abstract MessageType Type { get; }

        protected virtual void WriteBody(BinaryWriter writer)
        {
        }

        protected virtual void ReadBody(BinaryReader reader)
        {
        }

        public byte[] ToArray()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    writer.Write((byte)Type);
                    WriteBody(writer);
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// An unknown type byte or a body shorter than its type needs is an InvalidDataException.
        /// </summary>
        public static Message FromArray(byte[] data, int offset, int count)
        {
            if (count < 1 || !Factories.TryGetValue((MessageType)data[offset], out var factory))
                throw new InvalidDataException("Unknown message type.");
            var message = factory();
            using (var reader = new BinaryReader(new MemoryStream(data, offset + 1, count - 1, false), Encoding.UTF8))
            {
                try
                {
                    message.ReadBody(reader);
                }
                catch (EndOfStreamException e)
                {
                    throw new InvalidDataException("Truncated " + message.Type + " message.", e);
                }
            }
            return message;
        }

        internal static void WriteText(BinaryWriter writer, string value)
        {
            writer.Write(value != null);
            if (value != null)
                writer.Write(value);
        }

        internal static string ReadText(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        internal static void WriteBytes(BinaryWriter writer, byte[] value)
        {
            writer.Write(value.Length);
            writer.Write(value);
        }

        internal static byte[] ReadBytes(BinaryReader reader)
        {
            var length = reader.ReadInt32();
            if (length < 0 || length > reader.BaseStream.Length)
                throw new InvalidDataException("Bad data length " + length + ".");
            var value = reader.ReadBytes(length);
            if (value.Length != length)
                throw new EndOfStreamException();
            return value;
        }

        public override string ToString() => Type.ToString();
    }
}
