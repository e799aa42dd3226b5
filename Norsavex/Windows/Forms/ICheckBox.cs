/*
 * A button that also exposes spacing and a three-state check value.
 */
namespace Norsavex.Windows.Forms
{
    public interface ICheckBox : IButton
    {
        int Spacing { get; }
        ThreeState CheckState { get; }
    }
}
