using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using belreren.M3U.Xtream.Entities;
using libmpv.HttpWeb;
using Xunit;

namespace belreren.Tests
{
    public class HttpClientExTests
    {
        [Fact]
        public void ParseHttpHeaders_SkipsLineWithoutColon()
        {
            var headers = "X-Token: abc\r\nno colon here\nAccept: text/html:q".ParseHttpHeaders();
            Assert.Equal(new[] { new KeyValuePair<string, string>("X-Token", "abc"), new KeyValuePair<string, string>("Accept", "text/html:q") }, headers);
        }

        [Theory]
        [InlineData("GET")]
        [InlineData("POST")]
        public async Task RequestJson_SendsUserAgentHeadersCookiesAndReadsReply(string method)
        {
            XtreamServerInfo reply = null;
            var seen = await ServeAsync(200, """{"url":"panel.example","port":8080}""", async url =>
            {
                using var client = new HttpClientEx { UserAgent = "VLC/3.0", Referer = "http://panel.example/", Timeout = 5000 };
                client.AddHeader("X-Token: abc".ParseHttpHeaders());
                client.AddCookie("sid=42".GetHttpCookiesFromHeader("127.0.0.1"));
                reply = method == "GET"
                    ? await client.GetJsonAsync<XtreamServerInfo>(url + "?action=a", CancellationToken.None)
                    : await client.PostJsonAsync<XtreamServerInfo>(url, "username=u&password=p", CancellationToken.None);
            });
            var body = method == "GET" ? "/api?action=a" : "/api application/x-www-form-urlencoded; charset=utf-8 username=u&password=p";
            Assert.Equal(new[] { method, "VLC/3.0", "http://panel.example/", "abc", "sid=42", body }, seen);
            Assert.Equal("8080", reply.port);
        }

        [Fact]
        public async Task PostJson_NotFound_ThrowsWithStatus()
        {
            HttpRequestException error = null;
            await ServeAsync(404, "", async url =>
            {
                using var client = new HttpClientEx();
                error = await Assert.ThrowsAsync<HttpRequestException>(() => client.PostJsonAsync<XtreamServerInfo>(url, "a=b", CancellationToken.None));
            });
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        /// <summary>Answers one request on 127.0.0.1 and returns what the server saw of it.</summary>
        internal static async Task<List<string>> ServeAsync(int status, string reply, Func<string, Task> call)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var seen = new List<string>();
            var server = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                var request = context.Request;
                var body = request.HasEntityBody ? $" {request.ContentType} {new StreamReader(request.InputStream).ReadToEnd()}" : "";
                seen.AddRange(new[] { request.HttpMethod, request.UserAgent, request.Headers["Referer"], request.Headers["X-Token"], request.Headers["Cookie"], request.RawUrl + body });
                context.Response.StatusCode = status;
                using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(reply);
            });
            await call($"http://127.0.0.1:{port}/api");
            await server.WaitAsync(TimeSpan.FromSeconds(10));
            return seen;
        }
    }
}
