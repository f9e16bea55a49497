/*
 * Covers small helpers the program relies on: LogWriter obeying the shared ConfigMng.IsLogging
 * flag, the Hash digest and random-string helpers, GetCaptureFilePath, and
 * M3UFile.GetUserInfoAsync against a local HttpListener that answers one request. The class sits
 * in the "ConfigDir" collection, so xUnit does not run it in parallel with other tests of that
 * collection that touch the same singleton settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using belreren.Extensions;
using belreren.Logging;
using belreren.M3U;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// The small parts the program rests on: the log, Hash, file paths and the user-info call.
    /// </summary>
    [Collection("ConfigDir")]
    public class SupportTests : IDisposable
    {
        /// <summary>
        /// A unique temp path per test instance; nothing creates it until a helper under test
        /// writes there.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "belreren-support-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // IsLogging lives on a singleton that outlives this instance, so it is switched back
            // off for later tests.
            AppSettings.ConfigMng.Instance.IsLogging = false;
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        [Fact]
        public void LogWriter_WritesTheDailyHeaderOnce_AndNothingWhenOff()
        {
            var writer = new LogWriter(_dir);
            AppSettings.ConfigMng.Instance.IsLogging = false;
            writer.Write("hidden");
            // With logging off, Write must not even create the Logs folder.
            Assert.False(Directory.Exists(Path.Combine(_dir, "Logs")));

            AppSettings.ConfigMng.Instance.IsLogging = true;
            writer.Write("first");
            writer.Write("second");
            var file = Assert.Single(Directory.GetFiles(Path.Combine(_dir, "Logs")));
            Assert.Equal("SFLog" + DateTime.Now.ToString("yyyyMMdd") + ".txt", Path.GetFileName(file));
            var lines = File.ReadAllLines(file);
            // Two writes in one day share one file, and its "Log file created:" header appears
            // only once.
            Assert.Single(lines, l => l.StartsWith("Log file created:"));
            Assert.Equal(new[] { "first", "second" }, lines.Where(l => l == "first" || l == "second"));
        }

        [Fact]
        public void Hash_DigestsOnKnownValues()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hash.Md5Hash("abc", 0, 'a', "none"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", Hash.Sha256Hash("abc", 0, 'a', "none"));
            // An empty input returns the fallback argument instead of a digest.
            Assert.Equal("none", Hash.Md5Hash("", 0, 'a', "none"));
            // RandomGenerator returns 12 characters drawn only from the alphabet "01".
            Assert.Matches("^[01]{12}$", Hash.RandomGenerator(12, "01"));
        }

        [Fact]
        public void FilePaths_CapturePathInNewFolder()
        {
            // The shots folder does not exist beforehand; GetCaptureFilePath creates it.
            var capture = Path.Combine(_dir, "shots").GetCaptureFilePath("snap", ".png");
            Assert.True(Directory.Exists(Path.Combine(_dir, "shots")));
            Assert.Matches(@"^snap-\d+-\d+-\d+-\d+-\d+-\d+-\d+\.png$", Path.GetFileName(capture));
        }

        [Fact]
        public async Task GetUserInfo_ReadsUserInfoFromThePlayerApiReply()
        {
            belreren.M3U.Xtream.Entities.MagUserInfo info = null;
            await ServeAsync("""{"user_info":{"username":"u","status":"Active","exp_date":"1700000000","max_connections":1}}""", async url => info = await M3UFile.Instance.GetUserInfoAsync(url, "VLC/3.0", CancellationToken.None));
            Assert.Equal("Active", info?.status);
        }

        /// <summary>Answers one request on 127.0.0.1 with the reply.</summary>
        private static async Task ServeAsync(string reply, Func<string, Task> call)
        {
            // Binding a TcpListener to port 0 lets the OS choose a free port. It is stopped again
            // so the HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var server = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                // Disposing the writer closes the response stream, which completes the single
                // reply.
                using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(reply);
            });
            await call($"http://127.0.0.1:{port}/api");
            // WaitAsync throws a TimeoutException if the server task has not finished within 10 s.
            await server.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
