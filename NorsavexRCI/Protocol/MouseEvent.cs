using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// The pointer position scaled to 0..65535 on both axes of the remote screen, the wheel
    /// delta and the button that changed, if any.
    /// </summary>
    public sealed class MouseEvent : Message
    {
        internal MouseEvent()
        {
        }

        public MouseEvent(Point position, int wheelDelta, MouseButton button)
        {
            Position = position;
            WheelDelta = wheelDelta;
            Button = button;
        }

        public Point Position { get; private set; }

        public int WheelDelta { get; private set; }

        public MouseButton Button { get; private set; }

        public override MessageType Type => MessageType.MouseEvent;

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write(Position.X);
            writer.Write(Position.Y);
            writer.Write(WheelDelta);
            writer.Write((int)Button.Button);
            writer.Write(Button.IsDown);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Position = new Point(reader.ReadInt32(), reader.ReadInt32());
            WheelDelta = reader.ReadInt32();
            var button = (MouseButtons)reader.ReadInt32();
            Button = new MouseButton(reader.ReadBoolean(), button);
        }
    }
}
