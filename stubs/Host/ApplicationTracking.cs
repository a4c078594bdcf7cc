// Stand-in for the host's SDK: what the host asks a plug-in about the active window.
using Finkit.ManicTime.Shared;

namespace ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public class ApplicationInfo
    {
        public string ProcessName { get; set; } = "";
        public int ProcessId { get; set; }
    }

    public class ActiveProcess
    {
        public string ProcessName { get; set; } = "";
        public int ProcessId { get; set; }
    }

    public enum ApplicationStatus
    {
        None,
        Private
    }

    public interface IDocumentRetreiver
    {
        DocumentInfo? GetDocument(ApplicationInfo application);
    }

    public interface IApplicationStatusProvider
    {
        ApplicationStatus? GetApplicationStatus(ActiveProcess process, nint windowHandle);
    }
}
