// Part of the IptvStandIn stand-in server (see StandInServer.cs), not the real service: it answers
// the subtitles service's search and downloads from the files in data/.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;

namespace IptvStandIn
{
    // The subtitles service: search/query-<text>[/sublanguageid-<code>] lists the hits of
    // data/subtitles/search.json whose file name holds the text (dots read as spaces) in that
    // language; download/<file>.gz and download/<file>.zip pack data/subtitles/<file> on the fly.
    public sealed partial class StandInServer
    {
        private (int, byte[], string) Subtitles(string path)
        {
            var parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (parts[0] == "search")
            {
                var query = parts.FirstOrDefault(p => p.StartsWith("query-"))?.Substring(6) ?? "";
                var language = parts.FirstOrDefault(p => p.StartsWith("sublanguageid-"))?.Substring(14);
                var all = JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "subtitles", "search.json")).Replace("{server}", BaseUrl)).AsArray();
                var hits = all.Where(hit => hit["SubFileName"].GetValue<string>().Replace('.', ' ').Contains(query, StringComparison.OrdinalIgnoreCase)
                                            && (language == null || hit["SubLanguageID"].GetValue<string>() == language));
                return Json(new JsonArray(hits.Select(hit => hit.DeepClone()).ToArray()).ToJsonString());
            }
            var file = Path.Combine(DataDir, "subtitles", Path.GetFileNameWithoutExtension(parts[^1]));
            if (parts[0] != "download" || !File.Exists(file))
            {
                return NotFound();
            }
            using var packed = new MemoryStream();
            if (parts[^1].EndsWith(".zip"))
            {
                using var zip = new ZipArchive(packed, ZipArchiveMode.Create, true);
                zip.CreateEntryFromFile(file, Path.GetFileName(file));
            }
            else
            {
                using var gzip = new GZipStream(packed, CompressionMode.Compress, true);
                gzip.Write(File.ReadAllBytes(file));
            }
            return (200, packed.ToArray(), "application/octet-stream");
        }
    }
}
