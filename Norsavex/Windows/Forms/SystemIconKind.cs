/*
 * System icon kinds with explicit, non-sequential values, so declaration order does not decide
 * them.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public enum SystemIconKind
    {
        None = 0,
        Application = 32512,
        Error = 32513,
        Information = 32516,
        Question = 32514,
        Warning = 32515
    }
}
