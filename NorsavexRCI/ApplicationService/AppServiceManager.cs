using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using Norsavex.RCI.Configuration;

namespace Norsavex.RCI.ApplicationService
{
    /// <summary>
    /// Installs and removes the control service through the Windows service manager (sc.exe).
    /// Where there is no service manager, or the user may not install services, GetControlInfo
    /// reports that the service cannot be installed.
    /// </summary>
    internal static class AppServiceManager
    {
        public const string ControlServiceName = "Norsavex.RCI.Control";

        /// <summary>
        /// Whether the service can be installed or removed by this user, whether it is installed,
        /// and its state.
        /// </summary>
        public static (bool canInstall, bool installed, ServiceState state) GetControlInfo()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return (false, false, ServiceState.None);
            try
            {
                bool canInstall;
                using (var identity = WindowsIdentity.GetCurrent())
                    canInstall = new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                var service = ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == ControlServiceName);
                if (service == null)
                    return (canInstall, false, ServiceState.None);
                using (service)
                    return (canInstall, true, (ServiceState)(int)service.Status);
            }
            catch (Exception e) when (e is NotImplementedException || e is InvalidOperationException || e is PlatformNotSupportedException)
            {
                return (false, false, ServiceState.None);
            }
        }

        /// <summary>
        /// Registers this exe, started with "-service control" and the switches it was started
        /// with, as an automatic service, and starts it.
        /// </summary>
        public static void InstallControlService(CommandLineArguments cmd)
        {
            var arguments = cmd.ToString(key => key != CLINames.DeleteOldFiles && key != CLINames.RunAsService);
            var binPath = $"\\\"{RootSection.AppPath}\\\" -{CLINames.RunAsService} {CLINames.ServiceForControl} {arguments}".TrimEnd();
            RunServiceControl($"create {ControlServiceName} binPath= \"{binPath}\" start= auto");
            RunServiceControl($"start {ControlServiceName}");
        }

        public static void UninstallControlService()
        {
            RunServiceControl($"stop {ControlServiceName}");
            RunServiceControl($"delete {ControlServiceName}");
        }

        private static void RunServiceControl(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("sc.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
                process.WaitForExit();
        }
    }
}
