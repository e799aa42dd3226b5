using System.Windows.Forms;

namespace Norsavex.RCI.Protocol
{
    /// <summary>
    /// A button press or release carried by MouseEvent; Empty means no button changed.
    /// </summary>
    public struct MouseButton
    {
        public static MouseButton Empty { get; } = default;

        public MouseButton(bool isDown, MouseButtons button)
        {
            IsDown = isDown;
            Button = button;
        }

        public bool IsDown { get; }

        public MouseButtons Button { get; }

        public bool IsEmpty => Button == MouseButtons.None;
    }
}
