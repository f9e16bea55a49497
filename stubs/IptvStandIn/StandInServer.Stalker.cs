// Part of the IptvStandIn stand-in server (see StandInServer.cs), not the real service: it answers
// the Stalker/MAG portal's load.php from the files in data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace IptvStandIn
{
    /// <summary>
    /// The Stalker/MAG portal's load.php. Every request must carry the mac cookie of the box in
    /// stalker/portal.json; a handshake gives it a new token, and every other request needs a live
    /// token as "Authorization: Bearer". The profile also checks the box's serial number. Lists come
    /// in pages of two; links point back at this server.
    /// </summary>
    public sealed partial class StandInServer
    {
        private const int StalkerPageSize = 2;
        private readonly HashSet<string> _stalkerTokens = new HashSet<string>();

        /// <summary>Ends every session, as a portal does when its tokens time out.</summary>
        public void ExpireStalkerTokens()
        {
            lock (_stalkerTokens) _stalkerTokens.Clear();
        }

        private (int, byte[], string) Stalker(Dictionary<string, string> parameters, HttpListenerRequest request)
        {
            string Get(string key) => parameters.TryGetValue(key, out var value) ? value ?? "" : "";
            var portal = StalkerData("portal.json");
            if (request.Cookies["mac"]?.Value != (string)portal["mac"]) return StalkerRefused();
            var type = Get("type");
            var action = type + "/" + Get("action");
            if (action == "stb/handshake")
            {
                var token = Guid.NewGuid().ToString("N").ToUpperInvariant();
                lock (_stalkerTokens) _stalkerTokens.Add(token);
                return StalkerJs(new JsonObject { ["token"] = token, ["random"] = Guid.NewGuid().ToString("N") });
            }
            var authorization = request.Headers["Authorization"] ?? "";
            bool live;
            lock (_stalkerTokens) live = authorization.StartsWith("Bearer ") && _stalkerTokens.Contains(authorization.Substring(7));
            if (!live) return StalkerRefused();
            switch (action)
            {
                case "stb/get_profile":
                    return Get("sn") == (string)portal["sn"] ? StalkerJs(portal["profile"]) : StalkerRefused();
                case "account_info/get_main_info":
                    return StalkerJs(portal["account_info"]);
                case "itv/get_genres":
                    return StalkerJs(StalkerData("genres.json"));
                case "vod/get_categories":
                case "series/get_categories":
                    return StalkerJs(StalkerData(type + "_categories.json"));
                case "itv/get_ordered_list":
                    return StalkerPage(StalkerItems("channels.json", "tv_genre_id", Get("genre"), Get("search")), Get("p"));
                case "vod/get_ordered_list":
                case "series/get_ordered_list":
                    return StalkerPage(StalkerItems(type + ".json", "category_id", Get("category"), Get("search")), Get("p"));
                case "itv/get_short_epg":
                    return StalkerJs(new JsonArray(StalkerItems("epg.json", "ch_id", Get("ch_id"), "").Select(item => item.DeepClone()).ToArray()));
                case "epg/get_simple_data_table":
                    return StalkerPage(StalkerItems("epg.json", "ch_id", Get("ch_id"), "").Where(item => ((string)item["time"]).StartsWith(Get("date"))).ToList(), Get("p"));
                case "itv/create_link":
                {
                    var channel = StalkerData("channels.json").AsArray().FirstOrDefault(item => (string)item["cmd"] == Get("cmd"));
                    return StalkerLink(channel == null ? null : $"live/{channel["id"]}.ts");
                }
                case "vod/create_link":
                {
                    // An item with episodes is linked only for one of its episode numbers.
                    var item = StalkerData("vod.json").AsArray().Concat(StalkerData("series.json").AsArray()).FirstOrDefault(i => (string)i["cmd"] == Get("cmd"));
                    var episodes = item?["series"]?.AsArray().Select(number => number.ToString()).ToList();
                    if (item == null || (episodes != null && !episodes.Contains(Get("series")))) return StalkerLink(null);
                    return StalkerLink(episodes == null ? $"vod/{item["id"]}.mp4" : $"vod/{item["id"]}_{Get("series")}.mp4");
                }
                case "tv_archive/create_link":
                {
                    // The programme's id is the first number in the command ("auto /media/503.mpg").
                    var id = Regex.Match(Get("cmd"), @"\d+").Value;
                    var programme = StalkerData("epg.json").AsArray().FirstOrDefault(item => (string)item["id"] == id);
                    return StalkerLink(programme == null ? null : $"archive/{programme["ch_id"]}/{programme["start_timestamp"]}.ts");
                }
            }
            return NotFound();
        }

        private JsonNode StalkerData(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "stalker", name)));

        /// <summary>The items whose field is value ("*" for all) and whose name holds search.</summary>
        private List<JsonNode> StalkerItems(string file, string field, string value, string search)
        {
            return StalkerData(file).AsArray().Where(item => (value == "*" || (string)item[field] == value)
                && ((string)item["name"]).Contains(search, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        private (int, byte[], string) StalkerPage(List<JsonNode> items, string page)
        {
            var number = int.TryParse(page, out var p) && p > 0 ? p : 1;
            var data = items.Skip((number - 1) * StalkerPageSize).Take(StalkerPageSize).Select(item => item.DeepClone()).ToArray();
            return StalkerJs(new JsonObject { ["total_items"] = items.Count, ["max_page_items"] = StalkerPageSize, ["data"] = new JsonArray(data) });
        }

        /// <summary>A create_link reply: the link as a command, or an empty one for nothing to play.</summary>
        private (int, byte[], string) StalkerLink(string path)
        {
            return StalkerJs(new JsonObject { ["cmd"] = path == null ? "" : "ffmpeg " + BaseUrl + path, ["error"] = path == null ? "nothing_to_play" : "" });
        }

        private (int, byte[], string) StalkerJs(JsonNode node) => Json("{\"js\":" + node.ToJsonString() + "}");

        private static (int, byte[], string) StalkerRefused() => (401, Encoding.UTF8.GetBytes("Authorization failed."), "text/plain");
    }
}
