/*
 * Reports an application as Private when the browser message cached for its process id or name
 * marks it private, and as None otherwise.
 */
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
    public class SocketStatusProvider : IApplicationStatusProvider
    {
        public ApplicationStatus? GetApplicationStatus(ActiveProcess process, nint windowHandle)
        {

            if (DocumentSocketServer.IsPrivate(process.ProcessName, process.ProcessId))
            {
                return ApplicationStatus.Private;
            }
            return ApplicationStatus.None;
        }
    }
}
