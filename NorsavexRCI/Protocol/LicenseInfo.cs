using System;
using System.Globalization;
using System.IO;
using Norsavex.RCI.Licensing;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// A licence as the server reports it. A permanent licence may carry an expiry of its own;
    /// a temporary one always expires at ExpirationTime (UTC).
    /// </summary>
    public sealed class LicenseInfo
    {
        public LicenseInfo(LicenseKind kind, string owner, DateTime? expirationTime)
        {
            Kind = kind;
            Owner = owner;
            ExpirationTime = expirationTime;
        }

        public LicenseKind Kind { get; }

        public string Owner { get; }

        public DateTime? ExpirationTime { get; }

        public bool IsPermanent => Kind == LicenseKind.Permanent;

        public bool Expired => ExpirationTime.HasValue && ExpirationTime.Value <= DateTime.UtcNow;

        /// <summary>
        /// The expiry in local time, as the licence text shows it.
        /// </summary>
        public string GetTempExpirationTime()
            => ExpirationTime.HasValue ? ExpirationTime.Value.ToLocalTime().ToString("g", CultureInfo.CurrentCulture) : string.Empty;

        public override string ToString() => string.IsNullOrEmpty(Owner) ? string.Empty : "(" + Owner + ")";

        internal static void Write(BinaryWriter writer, LicenseInfo license)
        {
            writer.Write(license != null);
            if (license != null)
            {
                writer.Write((byte)license.Kind);
                Message.WriteText(writer, license.Owner);
                writer.Write(license.ExpirationTime.HasValue);
                if (license.ExpirationTime.HasValue)
                    writer.Write(license.ExpirationTime.Value.ToUniversalTime().Ticks);
            }
        }

        internal static LicenseInfo Read(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
                return null;
            var kind = (LicenseKind)reader.ReadByte();
            var owner = Message.ReadText(reader);
            DateTime? expiration = reader.ReadBoolean() ? new DateTime(reader.ReadInt64(), DateTimeKind.Utc) : (DateTime?)null;
            return new LicenseInfo(kind, owner, expiration);
        }
    }
}
