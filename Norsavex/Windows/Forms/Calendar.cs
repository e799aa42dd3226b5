/*
 * Declares an empty public Calendar class with only a parameterless constructor.
 */
using System.Windows.Forms;

namespace Norsavex.Windows.Forms
{
    public class Calendar
    {
        public Calendar() { }
    }
}
