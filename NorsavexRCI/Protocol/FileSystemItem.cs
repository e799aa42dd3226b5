using System;
using System.IO;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// One row of a remote directory listing. LastWriteTime travels as UTC ticks.
    /// </summary>
    public sealed class FileSystemItem
    {
        public FileSystemItem(string name, FileSystemItemType type, DateTime lastWriteTime, long size)
        {
            Name = name;
            Type = type;
            LastWriteTime = lastWriteTime;
            Size = size;
        }

        public string Name { get; }

        public FileSystemItemType Type { get; }

        public DateTime LastWriteTime { get; }

        public long Size { get; }

        internal void Write(BinaryWriter writer)
        {
            Message.WriteText(writer, Name);
            writer.Write((byte)Type);
            writer.Write(LastWriteTime.ToUniversalTime().Ticks);
            writer.Write(Size);
        }

        internal static FileSystemItem Read(BinaryReader reader)
        {
            return new FileSystemItem(Message.ReadText(reader), (FileSystemItemType)reader.ReadByte(), new DateTime(reader.ReadInt64(), DateTimeKind.Utc), reader.ReadInt64());
        }
    }
}
