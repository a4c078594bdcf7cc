/*
 * Receives WebSocket text messages from browsers and parses each one as a BrowserMessage. Each
 * message is stored in one of DocumentSocketServer's two static caches, where the tracker's
 * lookups later read it.
 */
using WebSocketSharp.Server;
using WebSocketSharp;
using Newtonsoft.Json;

namespace Plugins.Socket
{
    public class DocumentExtension : WebSocketBehavior
    {
        public DocumentExtension()
        {
            IgnoreExtensions = true;
        }

        protected override void OnMessage(MessageEventArgs e)
        {

            var document = JsonConvert.DeserializeObject<BrowserMessage>(e.Data);
            // A process id takes priority. Otherwise the name is lowercased to match the
            // lowercased key that GetDocumentBrowserMessage looks up.
            if(document.ProcessId != null)
            {
                DocumentSocketServer.DocumentCacheById[document.ProcessId.Value] = document;

            }
            else {
                DocumentSocketServer.DocumentCacheByProcessName[document.ProcessName.ToLower()] = document;
            }

        }
        protected override void OnOpen()
        {
        }

        protected override void OnClose(CloseEventArgs e)
        {
        }
        protected override void OnError(ErrorEventArgs e)
        {

        }
    }
}
