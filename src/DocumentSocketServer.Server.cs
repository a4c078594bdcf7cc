/*
 * Starts a WebSocket server on the fixed port with DocumentExtension serving the root path, and
 * drops expired entries from both document caches.
 */
using WebSocketSharp.Server;
using System.Net;

namespace Plugins.Socket
{
    public partial class DocumentSocketServer
    {
        // The browser extension connects to ws://127.0.0.1:8765/
        public const int Port = 8765;

        private void StartServer()
        {
            // Binding to IPAddress.Loopback means only connections from this machine reach the
            // server.
            _wss = new WebSocketServer(IPAddress.Loopback, Port);
            _wss.AddWebSocketService<DocumentExtension>("/");
            _wss.Start();
        }

        private void ClearCache()
        {
            DocumentCacheById.RemoveExpired();
            DocumentCacheByProcessName.RemoveExpired();
        }
    }
}
