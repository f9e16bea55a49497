/*
 * Maps a JSON object's "fw-bytes" key onto an unsigned 64-bit property.
 */
using libmpv.FastJson.Attributes;

namespace libmpv.Player
{
    public class DemuxerCacheState
    {
        [JsonProperty("fw-bytes")]
        public ulong FwBytes { get; set; }
    }
}
