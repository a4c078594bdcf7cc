/*
 * Answers the tracker's questions about a browser's current document and private mode from cached
 * browser messages. GetDocumentBrowserMessage tries the process id cache first, then the name
 * cache under a lowercased, aliased process name. GetDocument turns the found message into a
 * DocumentInfo, and IsPrivate reads its flag. The caches are static, so every instance and caller
 * shares them, and a one-minute timer calls ClearCache.
 */
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using WebSocketSharp.Server;
using WebSocketSharp;
using Newtonsoft.Json;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.Logging;
using Finkit.ManicTime.Shared;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.IO;
using System.Timers;

namespace Plugins.Socket
{
    public partial class DocumentSocketServer
    {
        private int _lastHandleId = 0;
        public static LruCache<int?, BrowserMessage> DocumentCacheById { get; private set; }
        public static LruCache<string, BrowserMessage> DocumentCacheByProcessName { get; private set; }
        private WebSocketServer _wss;
        public DocumentSocketServer()
        {
            var webBrowserLifeTime = TimeSpan.FromMinutes(5);

            var timer = new System.Timers.Timer()
            {
                AutoReset = true,
                Interval = TimeSpan.FromMinutes(1).TotalMilliseconds
            };
            timer.Elapsed += Timer_Elapsed ;
            timer.Start();

            DocumentCacheByProcessName = new LruCache<string, BrowserMessage>(null, webBrowserLifeTime, null, null, null, false);
            DocumentCacheById = new LruCache<int?, BrowserMessage>(null, webBrowserLifeTime, null, null, null, false);

            //reset
            ClearCache();
            // Called only after both caches are assigned, since incoming messages write into them
            // through static properties that are null until then.
            StartServer();
        }

        /// <summary>
        /// Maps a lowercased process name to the name its messages are cached under, so a process
        /// named msedge is looked up as chrome.
        /// </summary>
        public static Dictionary<string, string> _mapProcessNames = new Dictionary<string, string>()
        {
            { "msedge","chrome" },
            { "iexplore","chrome" },
            { "brave","chrome" },
            { "vivaldi.exe","chrome" }

        };

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            ClearCache();
        }

        public static bool IsPrivate(string processName, int? processId)
        {
            var document = GetDocumentBrowserMessage(processName, processId);
            if(document != null)
            {
                // A null flag counts as not private, as does having no cached message.
                return document.IsPrivate == true;
            }
            return false;
        }

        public static DocumentInfo GetDocument(string processName, int? processId)
        {
            var document = GetDocumentBrowserMessage(processName, processId);
            if(document != null)
            {

                return CreateDocumentInfo(document);

            }
            return null;
        }

        private static DocumentInfo CreateDocumentInfo(BrowserMessage document)
        {
            // A message without a type is treated as a web page. CreateDocumentInfoFromUrl fills
            // in the type and the document, then calls back here, where the now non-null type ends
            // the recursion.
            if(document.DocumentType == null)
            {
                return CreateDocumentInfoFromUrl(document);
            }

            var type = document.DocumentType;
            // An explicit DocumentName wins; otherwise the name is derived from Document. A page
            // whose URL can't be extracted gives null, and then no DocumentInfo is produced.
            var name =  document.DocumentName ?? GetDocumentName(document.Document, type);
            if(name == null)
            {
                return null;
            }

            var groupName = document.DocumentGroup;
            if (groupName == null)
            {
                groupName = GetDocumentGroup(name, type);
            }

            return new DocumentInfo()
            {
                DocumentGroupName = groupName,
                DocumentName = name,
                DocumentType = type,
                Title = document.Title,
            };
        }

        private static DocumentInfo CreateDocumentInfoFromUrl(BrowserMessage document)
        {
            // This writes into the cached message object itself, so later lookups of the same
            // message take the typed path directly.
            document.DocumentType = "Page";
            document.Document = document.Url;
            return CreateDocumentInfo(document);
        }
        private static string GetDocumentName(string name, string type)
        {
            if(type == "Page")
            {
               
                var url = UrlHelper.ExtractUrl(name);
                if(url != null)
                {
                    return url.ToString();
                }
                return null;

            }
            return name;
        }

        /// <summary>
        /// A page is grouped by its URL host, a file by its file name, and any other type by the
        /// name itself. For example, a File named /docs/a.txt is grouped as a.txt.
        /// </summary>
        private static string GetDocumentGroup(string name, string type)
        {
            if (type == "Page")
            {

                var url = UrlHelper.ExtractUrl(name);
                if (url != null)
                {
                    return url.Host;
                }
                return null;

            }
            else if(type == "File")
            {
                return Path.GetFileName(name);
            }
            return name;
        }
        

        private static BrowserMessage GetDocumentBrowserMessage(string processName, int? processId)
        {

            if (DocumentCacheById.GetValueOrDefault(processId) is BrowserMessage messageById)
            {
                return messageById;
            }

            // The name is lowercased, replaced by its alias if one exists, and that is lowercased
            // too. For example, MSEdge becomes msedge and then chrome, while an unlisted Foo stays
            // foo.
            var exeName = _mapProcessNames.GetValueOrDefault(processName.ToLower())?.ToLower() ?? processName.ToLower();

            if (DocumentCacheByProcessName.GetValueOrDefault(exeName) is BrowserMessage messageByName)
            {
                return messageByName;
            }

            return null;
        }
    }
}
