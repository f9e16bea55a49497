/*
 * Receives video parameters from JSON as plain settable properties. Attributes bind hyphenated
 * keys such as "hw-pixelformat", "sig-peak" and "average-bpp" to camel-case names. Numeric
 * properties stay at zero and strings at null if never set.
 */
using libmpv.FastJson.Attributes;

namespace libmpv.Player.Tracks
{
    public class VideoParamsNode
    {
        public string pixelformat { get; set; }
        [JsonProperty("hw-pixelformat")]
        public string hwPixelformat { get; set; }
        public long w { get; set; }
        public long h { get; set; }
        public long dw { get; set; }
        public long dh { get; set; }
        public double aspect { get; set; }
        public double par { get; set; }
        public string colormatrix { get; set; }
        public string colorlevels { get; set; }
        public string primaries { get; set; }
        public string gamma { get; set; }
        /// <summary>
        /// This is a double, unlike the long-typed size and rotation fields, so fractional values
        /// keep their precision.
        /// </summary>
        [JsonProperty("sig-peak")]
        public double sigPeak { get; set; }
        public string light { get; set; }
        [JsonProperty("chroma-location")]
        public string chromaLocation { get; set; }
        public long rotate { get; set; }
        [JsonProperty("stereo-in")]
        public string stereoIn { get; set; }
        [JsonProperty("average-bpp")]
        public long averageBpp { get; set; }
        public string alpha { get; set; }
    }
}
