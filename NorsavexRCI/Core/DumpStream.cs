/*
 * Forward-only stream over a record file. Each Write appends one record (a four-byte signature,
 * the current UTC ticks, a four-byte length and the payload) and then flushes. Read walks the
 * records back, checks each signature and hands out only payload bytes. An instance either writes,
 * creating or truncating the file, or reads, never both. Seeking, Length and Position throw.
 */
using System;
using System.IO;

namespace Norsavex.RCI.Core
{
  public sealed class DumpStream : Stream
  {
    private const int TimeStampLength = 8;

    private Stream stream;

    private readonly byte[] buffer;
    private readonly bool write;
    /// <summary>
    /// Payload bytes of the current record that Read has not yet returned.
    /// </summary>
    private int remaining;

    public DumpStream(string fileName, bool write)
    {
      this.write = write;
      stream = File.Open(fileName, write ? FileMode.Create : FileMode.Open, write ? FileAccess.Write : FileAccess.Read, FileShare.Read);
      // Sized to hold the signature plus the timestamp header; the length prefix reuses its first
      // four bytes.
      buffer = new byte[Math.Max(Signature.Length, HeaderSize)];
    }

    public override bool CanRead => !write;

    public override bool CanSeek => false;

    public override bool CanWrite => write;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
      get => throw new NotSupportedException();
      set => throw new NotSupportedException();
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Flush()
    {
      stream.Flush();
    }

    /// <summary>
    /// Each call returns the payload of one record, in pieces of at most count bytes when the
    /// payload is longer; it returns 0 once the file is exhausted.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      // A new header is read only when the previous payload is used up. A 10-byte payload read
      // with count 4 comes back as 4, 4 and 2 before the next record starts.
      if (remaining == 0 && stream.Position < stream.Length)
      {
        stream.Read(this.buffer, 0, HeaderSize);
        CheckSignature();
        stream.Read(this.buffer, 0, 4);
        remaining = BitConverter.ToInt32(this.buffer, 0);
      }
      if (remaining > 0)
      {
        var length = Math.Min(count, remaining);
        if (stream.Read(buffer, offset, length) == length)
        {
          remaining -= length;
          return length;
        }
        // A short read means the file ends inside a payload.
        throw new InvalidOperationException("Bad stream data.");
      }
      return 0;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      stream.Write(Signature, 0, Signature.Length);
      stream.Write(BitConverter.GetBytes(DateTime.UtcNow.Ticks), 0, TimeStampLength);
      stream.Write(BitConverter.GetBytes(count), 0, 4);
      stream.Write(buffer, offset, count);
      stream.Flush();
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          // The using captures the stream before the field is cleared, so the file is still
          // disposed.
          using (stream)
            stream = null;
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    private DateTime CheckSignature()
    {
      for (int i = 0, l = Signature.Length; i < l; i++)
        if (buffer[i] != Signature[i])
          throw new InvalidOperationException("Bad signature in buffer.");
      return new DateTime(BitConverter.ToInt64(buffer, Signature.Length), DateTimeKind.Utc);
    }

    private static readonly byte[] Signature = new byte[] { 0x44, 0x75, 0x6d, 0x70 };

    private static int HeaderSize = Signature.Length + TimeStampLength;
  }
}
