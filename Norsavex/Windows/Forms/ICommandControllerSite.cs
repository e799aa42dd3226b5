/*
 * Lets an object expose its ICommandController.
 */
namespace Norsavex.Windows.Forms
{
    public interface ICommandControllerSite
    {
        ICommandController CommandController { get; }
    }
}
