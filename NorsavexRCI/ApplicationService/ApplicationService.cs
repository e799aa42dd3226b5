using Norsavex.RCI.ApplicationService;
using System.ServiceProcess;

namespace Norsavex.RCI.ApplicationService
{
    /// <summary>
    /// Selects which kind of service process is run; None is the default value.
    /// </summary>
    internal enum ControlServiceType
    {
        None,
        Control,
        Stream
    }

    public enum ServiceState
    {
        None,
        Stopped,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused
    }
}
