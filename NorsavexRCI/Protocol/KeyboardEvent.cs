using System.IO;
using System.Windows.Forms;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// A key going down or up (Input), or the release that completes the local layout-switch
    /// shortcut (ChangeLayout), which the remote side repeats with its own HotKey.
    /// </summary>
    public sealed class KeyboardEvent : Message
    {
        internal KeyboardEvent()
        {
        }

        public KeyboardEvent(Keys key, bool isDown)
        {
            EventType = KeyboardEventType.Input;
            Key = key;
            IsDown = isDown;
        }

        public KeyboardEvent(Keys key, ChangeLayoutHotKey hotKey)
        {
            EventType = KeyboardEventType.ChangeLayout;
            Key = key;
            HotKey = hotKey;
        }

        public KeyboardEventType EventType { get; private set; }

        public Keys Key { get; private set; }

        public bool IsDown { get; private set; }

        /// <summary>
        /// Set only for ChangeLayout; 0 otherwise.
        /// </summary>
        public ChangeLayoutHotKey HotKey { get; private set; }

        public override MessageType Type => MessageType.KeyboardEvent;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)EventType);
            writer.Write((int)Key);
            writer.Write(IsDown);
            writer.Write((byte)HotKey);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            EventType = (KeyboardEventType)reader.ReadByte();
            Key = (Keys)reader.ReadInt32();
            IsDown = reader.ReadBoolean();
            HotKey = (ChangeLayoutHotKey)reader.ReadByte();
        }
    }
}
