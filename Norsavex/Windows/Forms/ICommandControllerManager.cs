/*
 * Returns the controller for a CommandKey, sets a handler and returns that controller, and finds
 * controllers by shortcut.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface ICommandControllerManager
    {
        ICommandController this[CommandKey key] { get; }
        ICommandController SetHandler(CommandKey key, System.Action<object> handler);
        bool TryFind(Keys shortcut, out ICommandController commandController);
    }
}
