
/*
 * Wraps any object so that lists show it as the text returned by FormatterImpl.Format.
 */
namespace Norsavex.Windows.Forms
{
    public class ListItem
    {
        public ListItem(object obj)
        {
            Obj = obj;
        }

        public object Obj { get; protected set; }

        public override string ToString()
        {
            return FormatterImpl.Format(Obj);
        }
    }
}
