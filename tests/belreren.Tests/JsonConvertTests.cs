using System.Collections.Generic;
using System.IO;
using belreren.M3U.Xtream.Entities;
using libmpv.FastJson;
using libmpv.FastJson.Enums;
using libmpv.Player.Tracks;
using Xunit;

namespace belreren.Tests
{
    public class JsonConvertTests
    {
        [Fact]
        public void Deserialize_XtreamLoginReply_NumbersAndStringsEitherWay()
        {
            var json = """
                {"user_info":{"username":"u1","password":"p1","message":"","auth":1,"status":"Active","exp_date":"1700000000",
                  "is_trial":"0","active_cons":0,"created_at":"1600000000","max_connections":"2","allowed_output_formats":["m3u8","ts"]},
                 "server_info":{"url":"panel.example","port":8080,"https_port":"8443","server_protocol":"http","rtmp_port":"8880",
                  "timezone":"Europe/Berlin","timestamp_now":1700000000,"time_now":"2023-11-14 22:13:20","process":true}}
                """;
            var api = JsonConvert.Deserialize<XtreamPlayerApi>(json);
            Assert.Equal(new[] { "u1", "Active", "1700000000", "0", "2" }, new[] { api.user_info.username, api.user_info.status, api.user_info.exp_date, api.user_info.active_cons, api.user_info.max_connections });
            Assert.Equal(new[] { "panel.example", "8080", "8880", "2023-11-14 22:13:20" }, new[] { api.server_info.url, api.server_info.port, api.server_info.rtmp_port, api.server_info.time_now });
        }

        [Fact]
        public void Deserialize_JsonPropertyNameAndOwnNamesAreCaseSensitive()
        {
            var node = JsonConvert.Deserialize<VideoParamsNode>("""{"hw-pixelformat":"nv12","hwPixelformat":"x","w":"1920","W":1}""");
            Assert.Equal("nv12", node.hwPixelformat);
            Assert.Equal(1920, node.w);
        }

        [Fact]
        public void Serialize_Indented_RoundTripsFields()
        {
            var list = new List<MagResponse<XtreamCategory>> { new MagResponse<XtreamCategory> { js = new XtreamCategory { category_id = 7, category_name = "News" } } };
            using var stream = new MemoryStream();
            JsonConvert.Serialize(stream, list, JsonTextFormatting.Indented);
            Assert.Contains("\n", System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            stream.Position = 0;
            var read = JsonConvert.Deserialize<List<MagResponse<XtreamCategory>>>(stream);
            Assert.Equal((7, "News"), (read[0].js.category_id, read[0].js.category_name));
        }
    }
}
