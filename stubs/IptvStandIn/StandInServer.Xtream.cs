// Part of the IptvStandIn stand-in server (see StandInServer.cs), not the real service: it answers
// the Xtream panel's player_api.php from the files in data/.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;

namespace IptvStandIn
{
    /// <summary>
    /// An Xtream panel's player_api.php: the login reply (data/xtream/player_api.json, its
    /// server_info port set to this server's) without an action, else data/xtream/[action].json,
    /// a stream or series list kept to the asked category_id. A wrong username or password gets
    /// {"user_info":{"auth":0}}, as a panel answers.
    /// </summary>
    public sealed partial class StandInServer
    {
        /// <summary>The player_api.php requests answered, as "METHOD action" ("login" without one).</summary>
        public List<string> XtreamRequests { get; } = new List<string>();

        private (int, byte[], string) XtreamPlayerApi(Dictionary<string, string> parameters, HttpListenerRequest request)
        {
            parameters.TryGetValue("action", out var action);
            XtreamRequests.Add(request.HttpMethod + " " + (action ?? "login"));
            var login = File.ReadAllText(Path.Combine(DataDir, "xtream", "player_api.json")).Replace("\"$PORT\"", "\"" + request.Url.Port + "\"");
            var user = JsonNode.Parse(login)["user_info"];
            if (parameters.GetValueOrDefault("username") != (string)user["username"] || parameters.GetValueOrDefault("password") != (string)user["password"])
                return Json("""{"user_info":{"auth":0}}""");
            if (action == null)
                return Json(login);
            var reply = DataFile(Path.Combine("xtream", Path.GetFileName(action) + ".json"));
            if (reply.Item1 != 200 || !parameters.TryGetValue("category_id", out var category))
                return reply;
            var items = JsonNode.Parse(reply.Item2).AsArray().Where(item => (string)item["category_id"] == category);
            return Json(new JsonArray(items.Select(item => item.DeepClone()).ToArray()).ToJsonString());
        }
    }
}
