/*
 * Internal host that can be asked to measure again, with no arguments.
 */
namespace Norsavex.Windows.Forms {
    internal interface IPoolBandHost {
        void Measure();
    }
}
