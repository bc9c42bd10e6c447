/*
 * Runs the OCR HTTP server end to end through one lazily started server that every test shares.
 * Post and Get send requests to its root URL and parse the JSON answer as ApiResponse. The tests
 * cover three POST body forms, the order of several lines, bodies with no image, an engine left
 * unloaded, and the GET routes. PostErrorPaths unloads the engine, so each later OCR test calls
 * EnsureEngine first.
 */
using Newtonsoft.Json;
using Sdcb.PaddleOCR.Models;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace LanlaZa.Tests
{
    public class HttpApiTests
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        // One server for all tests: OcrHttpApi's channel runs once a process
        private static readonly Lazy<string> Server = new Lazy<string>(() =>
        {
            // Binding port 0 makes the system choose a free port, which is read and then released
            // for the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The URL uses the port that RunServer returns.
            return $"http://localhost:{OcrHttpApi.RunServer(port)}/";
        });

        private static async Task<ApiResponse> Post(string body)
        {
            // Only the JSON state is checked; the HTTP status code is not.
            var answer = await Client.PostAsync(Server.Value, new StringContent(body));
            return JsonConvert.DeserializeObject<ApiResponse>(await answer.Content.ReadAsStringAsync());
        }

        private static async Task<ApiResponse> Get(string path)
        {
            // GetStringAsync throws on a non-success HTTP status, so the 404 case has to arrive as
            // a success response with 404 in the JSON state.
            return JsonConvert.DeserializeObject<ApiResponse>(await Client.GetStringAsync(Server.Value + path));
        }

        [Fact]
        public async Task PostReadsBase64DataUrlAndFilePath()
        {
            TestImages.EnsureEngine();
            var path = TestImages.Write();
            var base64 = TestImages.Base64(path);

            // The same words are expected from plain base64, from a data URL with the white edge
            // added, and from a file path.
            foreach (var body in new[]
            {
                JsonConvert.SerializeObject(new { image = base64 }),
                JsonConvert.SerializeObject(new { image = "data:image/png;base64," + base64, addWhiteEdge = true }),
                JsonConvert.SerializeObject(new { image = path })
            })
            {
                var response = await Post(body);
                Assert.Equal(200, response.state);
                Assert.Equal("OK", response.msg);
                var line = Assert.Single(response.result);
                Assert.Equal(TestImages.Words, line.text);
                // x3,y3 is the corner opposite x1,y1, so the box has a positive size.
                Assert.True(line.x3 > line.x1 && line.y3 > line.y1);
            }
        }

        [Fact]
        public async Task PostAnswersTheLinesFromTheTopDown()
        {
            TestImages.EnsureEngine();
            var lines = new[] { "FIRST LINE", "SECOND ONE", "LAST WORDS" };

            var response = await Post(JsonConvert.SerializeObject(new { image = TestImages.Write(".png", lines) }));

            // The expected order is top first, which depends on the server reversing the regions
            // the engine hands back.
            Assert.Equal(lines, response.result.Select(line => line.text));
        }

        [Fact]
        public async Task PostErrorPaths()
        {
            TestImages.EnsureEngine();
            // Text that is not JSON and JSON with no image both get the same message.
            Assert.Equal("啥也不是！", (await Post("not json")).msg);
            Assert.Equal("啥也不是！", (await Post("{\"addWhiteEdge\":true}")).msg);

            // The failed load leaves Initializationed false, so the next POST reaches the branch
            // for an engine that is not loaded.
            Assert.ThrowsAny<Exception>(() => IxdeLixOfflineOcrApi.Initialization(ModelTypeEnum.EngLishModelV3));
            var response = await Post(JsonConvert.SerializeObject(new { image = TestImages.Write() }));

            Assert.Equal(-1, response.state);
            Assert.Equal("引擎没初始化！", response.msg);
        }

        [Fact]
        public async Task GetCloseEndsTheAppAndOtherPathsAre404()
        {
            // ExitFlag must start false for the close check to mean anything.
            Assert.Equal(404, (await Get("other")).state);
            Assert.False(App.ExitFlag);

            var response = await Get("close");

            Assert.Equal((200, "Success"), (response.state, response.msg));
            Assert.True(App.ExitFlag);
            // Resetting the flag keeps other code that reads ExitFlag from seeing it set.
            App.ExitFlag = false;
        }
    }
}
