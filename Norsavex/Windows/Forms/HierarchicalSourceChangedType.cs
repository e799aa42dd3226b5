/*
 * Kinds of change a hierarchical source reports: insert, modify, delete, move, reset.
 */
namespace Norsavex.Windows.Forms
{
    public enum HierarchicalSourceChangedType
    {
        Insert,
        Modify,
        Delete,
        Move,
        Reset
    }
}
