// Stand-in for the servers the program's clients talk to and that can't be had here: an Xtream
// panel, a Stalker/MAG portal and the subtitles service. It is not one of them: it answers the
// requests the clients make, on 127.0.0.1 only, from the files in its data folder. Tests start it
// in-process; by hand: dotnet run --project stubs/IptvStandIn -- [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace IptvStandIn
{
    public sealed partial class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public StandInServer(int port = 0, string dataDir = null)
        {
            DataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public string DataDir { get; }

        /// <summary>http://127.0.0.1:port/</summary>
        public string BaseUrl { get; }

        /// <summary>The last request's headers, as the server received them.</summary>
        public WebHeaderCollection LastHeaders { get; private set; }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch
                {
                    return;
                }
                var response = context.Response;
                try
                {
                    // Each request overwrites this, so only the newest request's headers are kept,
                    // for tests to read.
                    LastHeaders = (WebHeaderCollection)context.Request.Headers;
                    var (status, body, type) = Route(context.Request.Url.AbsolutePath, ReadParameters(context.Request), context.Request);
                    response.StatusCode = status;
                    response.ContentType = type;
                    response.OutputStream.Write(body);
                }
                catch
                {
                    response.StatusCode = 500;
                }
                finally
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// One listener answers for all three services, told apart by path, and both load.php paths
        /// reach the same portal handler; any other path gets 404 with an empty body.
        /// </summary>
        private (int, byte[], string) Route(string path, Dictionary<string, string> parameters, HttpListenerRequest request)
        {
            return path switch
            {
                "/player_api.php" => XtreamPlayerApi(parameters, request),
                _ when path.StartsWith("/osdb/") => Subtitles(path.Substring("/osdb/".Length)),
                "/stalker_portal/server/load.php" or "/server/load.php" => Stalker(parameters, request),
                _ => NotFound()
            };
        }

        /// <summary>The query string and a posted form, as one set of parameters.</summary>
        private static Dictionary<string, string> ReadParameters(HttpListenerRequest request)
        {
            var parameters = new Dictionary<string, string>();
            void Add(string text)
            {
                var values = HttpUtility.ParseQueryString(text);
                foreach (string key in values)
                {
                    if (key != null) parameters[key] = values[key];
                }
            }
            Add(request.Url.Query);
            if (request.HasEntityBody)
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                Add(reader.ReadToEnd());
            }
            return parameters;
        }

        private (int, byte[], string) Json(string json) => (200, Encoding.UTF8.GetBytes(json), "application/json");

        private (int, byte[], string) DataFile(string name, string type = "application/json")
        {
            var path = Path.Combine(DataDir, name);
            return File.Exists(path) ? (200, File.ReadAllBytes(path), type) : NotFound();
        }

        private static (int, byte[], string) NotFound() => (404, Array.Empty<byte>(), "text/plain");

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using var server = new StandInServer(args.Length > 0 ? int.Parse(args[0]) : 0);
            Console.WriteLine($"Listening on {server.BaseUrl} (data: {server.DataDir}); Enter stops.");
            Console.ReadLine();
        }
    }
}
