/*
 * Takes Keys data and a parameter and returns a bool result.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public interface IKeyboardConsumer
    {
        bool TranslateAccelerator(Keys keyData, object param);
    }
}
