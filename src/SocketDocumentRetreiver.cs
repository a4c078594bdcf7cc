/*
 * Supplies the tracker with an application's document by delegating to DocumentSocketServer's
 * static lookup. The held server instance exists so that constructing this retriever creates the
 * server and its caches.
 */
using Finkit.ManicTime.Shared;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using System.Collections.Concurrent;

namespace Plugins.Socket
{
    public class SocketDocumentRetreiver : IDocumentRetreiver
    {
        private DocumentSocketServer _socket;
        public SocketDocumentRetreiver()
        {
            _socket = new DocumentSocketServer();
        }

        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            return DocumentSocketServer.GetDocument(application.ProcessName, application.ProcessId);
        }

    }

}
