/*
 * Contract for a unit of work that can be executed and aborted.
 */
namespace Norsavex.ComponentModel
{
    public interface IOperation
    {
        void Execute();
        void Abort();
    }
}
