/*
 * Checks core rules: WebApp URL helpers, WSApiRequest deserialization, path checks in the fs zip
 * handler, and the WebSocket file endpoint driven by a raw ClientWebSocket. On the socket, the
 * client sends text frames starting with "R" and a JSON request, followed by "D" frames carrying
 * data. The replies asserted are "D" and the data, "S" for success, or "E" and an error message.
 * The tests share the "app" collection with the app tests and write under the same storage folder.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Unity;
using Xunit;
using ZALLELIX.Core;
using ZALLELIX.Core.Models.WSApi;

namespace ZALLELIX.Tests
{
    [Collection("app")]
    public class CoreRulesTests
    {
        readonly AppHarness app;
        static string Root => WebApp.Container.Resolve<IFileService>().GetFilesExternalStorageFolder();

        public CoreRulesTests(AppHarness app) => this.app = app;

        /// <summary>
        /// Sends a raw message through the harness and returns the parsed reply.
        /// </summary>
        JObject Post(string message) => app.Post(message);

        [Theory]
        [InlineData("external://https://example.org/a", true, "https://example.org/a")]
        [InlineData("https://example.org/a", false, "https://example.org/a")]
        public void ExternalUrlsLoseTheirPrefix(string url, bool external, string plain)
        {
            Assert.Equal(external, WebApp.IsExternalUrl(url, out var plainUrl));
            Assert.Equal(plain, plainUrl);
        }

        [Theory]
        [InlineData("https://facts.service.example/app_version/3.0/", true)]
        [InlineData("https://presentation.service.example/x", true)]
        [InlineData("https://example.org/", false)]
        public void InternalUrlsAreTheServiceHosts(string url, bool expected)
        {
            Assert.Equal(expected, WebApp.IsInternalUrl(url));
        }

        [Theory]
        [InlineData("/dir/", "/a.zip", false)]
        [InlineData("/dir/", "/../../evil.zip", true)]
        [InlineData("/../dir/", "/a.zip", true)]
        public void ZipChecksSourceAndTarget(string source, string target, bool error)
        {
            // The folder exists, so only a ".." path on either side can cause the error.
            Directory.CreateDirectory(Path.Combine(Root, "dir"));
            var reply = Post($"{{\"id\":3,\"type\":\"fs\",\"action\":\"zip\",\"arguments\":{{\"src\":\"{source}\",\"target\":\"{target}\"}}}}");
            Assert.Equal(error, (bool)reply["error"]);
        }

        [Theory]
        [InlineData("{\"action\":\"READ\",\"arguments\":{\"paths\":[\"/a.bin\"]}}", WSApiRequest.RequestAction.Read, true)]
        [InlineData("{\"action\":\"write\",\"arguments\":{\"paths\":[{\"path\":\"/a.txt\",\"binary\":false}]}}", WSApiRequest.RequestAction.Write, false)]
        public void ReadWritePathsAreBinaryUnlessSaidOtherwise(string json, WSApiRequest.RequestAction action, bool binary)
        {
            // The action name matches regardless of case ("READ"); paths may be plain strings,
            // which count as binary, or objects with a binary flag.
            var request = Newtonsoft.Json.JsonConvert.DeserializeObject<WSApiRequest>(json);
            Assert.Equal(action, request.Action);
            var args = Assert.IsType<WSApiFilesystemReadWriteArguments>(request.Arguments);
            Assert.Equal(binary, Assert.Single(args.Paths).IsBinary);
        }

        [Theory]
        [InlineData("{\"action\":\"move\",\"arguments\":{}}")]
        [InlineData("{\"action\":\"size\"}")]
        public void UnknownActionOrMissingArgumentsGiveNoArguments(string json)
        {
            // An unknown action or missing arguments leave Arguments null rather than failing to
            // deserialize.
            Assert.Null(Newtonsoft.Json.JsonConvert.DeserializeObject<WSApiRequest>(json).Arguments);
        }

        static async Task<string> Receive(ClientWebSocket socket)
        {
            // Returns what a single ReceiveAsync delivers, up to 4096 bytes, and gives up after 5
            // seconds.
            var buffer = new byte[4096];
            using var cancel = new CancellationTokenSource(5000);
            var result = await socket.ReceiveAsync(buffer, cancel.Token);
            return Encoding.UTF8.GetString(buffer, 0, result.Count);
        }

        /// <summary>
        /// Each text goes out as one complete frame.
        /// </summary>
        static Task Send(ClientWebSocket socket, string text) =>
            socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);

        [Fact]
        public async Task WebSocketWritesAndReadsFiles()
        {
            // Turns the endpoint on before connecting, whatever its state was.
            WebAppHost.Instance.ForceWSEndpointActive();
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(WebAppHost.Instance.WsEndpoint), CancellationToken.None);

            // A write request expects one D frame per path, and S arrives only after the data is
            // written.
            await Send(socket, "R{\"action\":\"write\",\"arguments\":{\"paths\":[{\"path\":\"/w/x.txt\",\"binary\":false}]}}");
            await Send(socket, "Dhello");
            Assert.Equal("S", await Receive(socket));
            Assert.Equal("hello", File.ReadAllText(Path.Combine(Root, "w", "x.txt")));

            await Send(socket, "R{\"action\":\"read\",\"arguments\":{\"paths\":[{\"path\":\"/w/x.txt\",\"binary\":false}]}}");
            // A read answers with the data frame first, then S.
            Assert.Equal("Dhello", await Receive(socket));
            Assert.Equal("S", await Receive(socket));
        }

        [Fact]
        public async Task WebSocketWriteToAFolderFailsWithoutShiftingTheNextWrite()
        {
            WebAppHost.Instance.ForceWSEndpointActive();
            Directory.CreateDirectory(Path.Combine(Root, "w", "folder"));
            File.WriteAllText(Path.Combine(Root, "w", "kept.txt"), "old");
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(WebAppHost.Instance.WsEndpoint), CancellationToken.None);

            // The second path is a folder and must fail; each path still takes its own D frame, so
            // "one" is used up by the failed write.
            await Send(socket, "R{\"action\":\"write\",\"arguments\":{\"paths\":[{\"path\":\"/w/kept.txt\",\"binary\":false},{\"path\":\"/w/folder\",\"binary\":false},{\"path\":\"/w/y.txt\",\"binary\":false}]}}");
            await Send(socket, "Dnew");
            await Send(socket, "Done");
            await Send(socket, "Dtwo");
            Assert.StartsWith("EError while trying to write to /w/folder", await Receive(socket));
            Assert.True(File.Exists(Path.Combine(Root, "w", "kept.txt"))); // a file that was there is not deleted by the failed write

            // The next request gets "three", not a leftover frame, showing that requests and data
            // frames stay in step after the error.
            await Send(socket, "R{\"action\":\"write\",\"arguments\":{\"paths\":[{\"path\":\"/w/z.txt\",\"binary\":false}]}}");
            await Send(socket, "Dthree");
            Assert.Equal("S", await Receive(socket));
            Assert.Equal("three", File.ReadAllText(Path.Combine(Root, "w", "z.txt")));
        }

        [Theory]
        [InlineData("R{\"action\":\"size\"}", "EInvalid request 'size'")]
        [InlineData("R{not json", "ERequest could not be parsed")]
        [InlineData("R{\"action\":\"list\",\"arguments\":{\"path\":\"/..\",\"maxdepth\":1}}", "EUnable to list requested path: Path /.. is outside the storage folder")]
        [InlineData("R{\"action\":\"size\",\"arguments\":{\"path\":\"/../x.txt\"}}", "EUnable to get the size of the requested path: Path /../x.txt is outside the storage folder")]
        [InlineData("R{\"action\":\"copy\",\"arguments\":{\"source\":\"/w/x.txt\",\"destination\":\"/../x.txt\"}}", "ECould not perform the file copy: Path /../x.txt is outside the storage folder")]
        public async Task BadWebSocketRequestsGetAnErrorReply(string frame, string expected)
        {
            WebAppHost.Instance.ForceWSEndpointActive();
            using var socket = new ClientWebSocket();
            await socket.ConnectAsync(new Uri(WebAppHost.Instance.WsEndpoint), CancellationToken.None);
            await Send(socket, frame);
            // StartsWith is used because the error text may continue after the expected prefix.
            Assert.StartsWith(expected, await Receive(socket));
        }
    }
}
