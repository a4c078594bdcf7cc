/*
 * Loads the plug-in into a ServiceRegistry, connects a WebSocket client to its port, sends JSON
 * messages and checks what the registered retriever and status provider return. Send appends a
 * sentinel message and polls until that sentinel's document appears, so the earlier messages have
 * been taken by the time a test looks them up.
 */
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Plugins;
using ManicTime.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Newtonsoft.Json;
using WebSocketSharp;
using Xunit;

namespace Plugins.Socket.Tests
{
    // The plug-in as the host starts it, with a browser extension's connection; it has no stop, so tests share it.
    public class PluginFixture
    {
        public ServiceRegistry Registry { get; } = new ServiceRegistry();
        private readonly WebSocket _socket = new WebSocket($"ws://127.0.0.1:{DocumentSocketServer.Port}/");
        /// <summary>
        /// Starting at 10000 keeps sentinel ids, 10001 upward, apart from the test ids 101 to 131,
        /// and each Send waits on a fresh id rather than one left by an earlier call.
        /// </summary>
        private int _sentinel = 10000;

        public PluginFixture()
        {
            // The instance is not kept; the loading test checks that one retriever and one status
            // provider are in Registry after this.
            new PluginRegistrator(Registry);
            _socket.Connect();
        }

        // Sends the messages and one more, then waits for that one: a connection's messages are taken in order.
        public void Send(params object[] messages)
        {
            var id = ++_sentinel;
            // The sentinel has no ProcessName, so it is looked up by id with an empty name.
            foreach (var message in messages.Append(new { ProcessId = id, Url = "https://sentinel/" }))
                _socket.Send(JsonConvert.SerializeObject(message));
            // Up to 500 polls 10 ms apart, about five seconds, before the assert below fails the
            // test.
            for (var i = 0; i < 500 && Document("", id) == null; i++)
                Thread.Sleep(10);
            Assert.NotNull(Document("", id));
        }

        /// <summary>
        /// Single throws when the registry holds no retriever or more than one.
        /// </summary>
        public DocumentInfo Document(string processName, int processId) =>
            Registry.GetAll<IDocumentRetreiver>().Single().GetDocument(new ApplicationInfo { ProcessName = processName, ProcessId = processId });

        public ApplicationStatus? Status(string processName, int processId) =>
            Registry.GetAll<IApplicationStatusProvider>().Single().GetApplicationStatus(new ActiveProcess { ProcessName = processName, ProcessId = processId }, 0);
    }

    /// <summary>
    /// IClassFixture gives every test in the class the same PluginFixture, so each test uses its
    /// own process ids to keep its documents apart.
    /// </summary>
    public class PluginTests(PluginFixture plugin) : IClassFixture<PluginFixture>
    {
        [Fact]
        public void Loading_registers_a_retriever_and_a_status_provider_and_the_server_takes_messages()
        {
            Assert.Single(plugin.Registry.GetAll<IDocumentRetreiver>());
            Assert.Single(plugin.Registry.GetAll<IApplicationStatusProvider>());
            plugin.Send();
        }

        [Fact]
        public void A_page_message_gives_a_page_document()
        {
            // The group name is the address's host, and Title passes through unchanged.
            plugin.Send(new { ProcessName = "chrome", ProcessId = 101, Title = "A", Url = "https://example.com/a?q=1" });

            var document = plugin.Document("chrome", 101);
            Assert.Equal(("Page", "https://example.com/a?q=1", "example.com", "A"),
                (document.DocumentType, document.DocumentName, document.DocumentGroupName, document.Title));
        }

        [Fact]
        public void A_private_window_gives_private_and_another_none()
        {
            plugin.Send(new { ProcessId = 102, IsPrivate = true, Url = "https://example.org/" },
                new { ProcessId = 103, IsPrivate = false, Url = "https://example.org/" });

            // Neither id was sent with a process name, so the status is found by id alone.
            Assert.Equal(ApplicationStatus.Private, plugin.Status("firefox", 102));
            Assert.Equal(ApplicationStatus.None, plugin.Status("firefox", 103));
        }

        /// <summary>
        /// Without a given name, a File document's group is the file name at the end of the path
        /// and a Word document's is its text; a given name and group are used as they are; a Page
        /// takes the first web address in the text and that address's host.
        /// </summary>
        [Theory]
        [InlineData(111, "File", "/home/user/report.txt", null, null, "/home/user/report.txt", "report.txt")]
        [InlineData(112, "Word", "letter", null, null, "letter", "letter")]
        [InlineData(113, "File", "/home/user/report.txt", "Report", "Reports", "Report", "Reports")]
        [InlineData(114, "Page", "read https://example.net/x today", null, null, "https://example.net/x", "example.net")]
        public void A_typed_document_gets_its_name_and_group(int id, string type, string text, string? name, string? group,
            string expectedName, string expectedGroup)
        {
            plugin.Send(new { ProcessId = id, DocumentType = type, Document = text, DocumentName = name, DocumentGroup = group });

            var document = plugin.Document("editor", id);
            Assert.Equal((type, expectedName, expectedGroup), (document.DocumentType, document.DocumentName, document.DocumentGroupName));
        }

        [Fact]
        public void Lookup_is_by_process_id_then_by_lower_cased_and_mapped_process_name()
        {
            // The first message has no ProcessId, so it can be found only by name.
            plugin.Send(new { ProcessName = "Opera", Url = "https://by-name.example/" },
                new { ProcessName = "opera", ProcessId = 121, Url = "https://by-id.example/" },
                new { ProcessName = "Chrome", Url = "https://mapped.example/" });

            Assert.Equal("https://by-id.example/", plugin.Document("OPERA", 121).DocumentName);
            // Id 122 was never sent, so the lookup falls back to the name, and "OPERA" matches the
            // "Opera" message.
            Assert.Equal("https://by-name.example/", plugin.Document("OPERA", 122).DocumentName);
            // No message named msedge, so this finds the Chrome message by a mapped name.
            Assert.Equal("https://mapped.example/", plugin.Document("msedge", 123).DocumentName);
        }

        [Fact]
        public void No_web_address_or_an_unknown_process_gives_no_document()
        {
            plugin.Send(new { ProcessId = 131, DocumentType = "Page", Document = "no address here" });

            // A Page document with no web address in its text gives no document.
            Assert.Null(plugin.Document("chrome", 131));
            Assert.Null(plugin.Document("notepad", 5));
            // An unknown process gets None, not null.
            Assert.Equal(ApplicationStatus.None, plugin.Status("notepad", 5));
        }
    }
}
