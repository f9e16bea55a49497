/*
 * Receives audio parameters from JSON; the attributes bind hyphenated keys such as "channel-count"
 * and "hr-channels" to camel-case properties.
 */
using libmpv.FastJson.Attributes;

namespace libmpv.Player.Tracks
{
    public class AudioParamsNode
    {
        public string format { get; set; }
        public long samplerate { get; set; }
        public string channels { get; set; }
        [JsonProperty("channel-count")]
        public long channelCount { get; set; }
        [JsonProperty("hr-channels")]
        public string hrChannels { get; set; }
    }
}
