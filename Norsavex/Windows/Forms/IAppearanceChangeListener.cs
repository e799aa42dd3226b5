/*
 * Parameterless appearance-change hook; implementers get no detail of what changed.
 */
namespace Norsavex.Windows.Forms {
    public interface IAppearanceChangeListener {
        void Changed();
    }
}
