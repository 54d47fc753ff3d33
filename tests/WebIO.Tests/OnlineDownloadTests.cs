/*
 * Tests downloads against a local HttpListener. One test checks that the saved file takes its name
 * from the reply's Content-Disposition header, or else from the default name. The other checks
 * that an async fetch ends with a timeout when the server takes the request but never answers.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.WEB.Action;
using WelmeLio.Core.WEB.Resource;
using Xunit;

namespace WebIO.Tests
{
    public class OnlineDownloadTests
    {
        [Theory]
        [InlineData("attachment; filename=Product_1.2_setup.exe", "Product_1.2_setup.exe")]
        [InlineData(null, "Setup.exe")]
        public async Task DownloadTakesTheReplysFileNameOrElseTheDefault(string disposition, string expected)
        {
            // Binding to port 0 lets the system pick a free port, which is then released for the
            // HttpListener to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string folder = Path.Combine(Path.GetTempPath(), "DownloadTests_" + Guid.NewGuid().ToString("N"));
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                // Answers the first request with three bytes, adding the header only when one is
                // given.
                Task served = listener.GetContextAsync().ContinueWith(t =>
                {
                    if (disposition != null) t.Result.Response.AddHeader("Content-Disposition", disposition);
                    t.Result.Response.Close(new byte[] { 1, 2, 3 }, false);
                });
                var result = Background.Messenger.Run<AsyncOnlineDownload, AsyncOnlineDownloadParams, AsyncOnlineDownloadResult>(
                    new AsyncOnlineDownloadParams { SourceURL = $"http://localhost:{port}/latest/Setup.exe", TargetFolder = folder, DefaultFileName = "Setup.exe" });
                await served;
                Assert.Equal(Path.Combine(folder, expected), result.FileName);
                // Three bytes on disk shows the body was saved in full.
                Assert.Equal(3, new FileInfo(result.FileName).Length);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task AsyncFetchGivesUpWhenTheServerNeverAnswers()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://localhost:{port}/");
                listener.Start();
                listener.GetContextAsync(); // taken, never answered
                // The fetch runs on a worker task so it can be raced against a 15-second delay.
                Task fetching = Task.Run(() => new ResourceFetch_Async(1).Fetch($"http://localhost:{port}/page", new ResultText()));
                Assert.Same(fetching, await Task.WhenAny(fetching, Task.Delay(15000)));
                // The fetch must finish first and fail with a WebException whose status is
                // Timeout.
                Assert.Equal(WebExceptionStatus.Timeout, (await Assert.ThrowsAsync<WebException>(() => fetching)).Status);
            }
        }
    }
}
