// Stand-in for the host: loads the plug-in named on the command line as the host does, then for each line
// "processName processId" read from standard input (the active window) asks the plug-in what it shows.
using System.Reflection;
using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

var registry = new ServiceRegistry();
foreach (var type in Assembly.LoadFrom(Path.GetFullPath(args[0])).GetTypes())
{
    if (type.GetCustomAttribute<PluginAttribute>() != null)
        Activator.CreateInstance(type, registry);
}
Console.WriteLine("Plug-in loaded. Type lines: processName processId");

string? line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length != 2 || !int.TryParse(parts[1], out var processId))
    {
        Console.WriteLine("expected: processName processId");
        continue;
    }
    foreach (var retriever in registry.GetAll<IDocumentRetreiver>())
    {
        var document = retriever.GetDocument(new ApplicationInfo { ProcessName = parts[0], ProcessId = processId });
        Console.WriteLine(document == null ? "document: none"
            : $"document: {document.DocumentType} {document.DocumentName} group {document.DocumentGroupName} title {document.Title}");
    }
    foreach (var provider in registry.GetAll<IApplicationStatusProvider>())
        Console.WriteLine($"status: {provider.GetApplicationStatus(new ActiveProcess { ProcessName = parts[0], ProcessId = processId }, 0)}");
}
