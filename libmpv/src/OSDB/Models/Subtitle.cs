using System.Collections.Generic;
using System.Linq;
using libmpv.Extensions;
using libmpv.FastJson.Attributes;

namespace libmpv.OSDB.Models
{
    /// <summary>
    /// One search hit as the service sends it.
    /// </summary>
    public class Subtitle
    {
        [JsonProperty("SubFileName")]
        public string FileName { get; set; }

        [JsonProperty("LanguageName")]
        public string SubLanguageName { get; set; }

        /// <summary>The subtitle file packed as .gz.</summary>
        [JsonProperty("SubDownloadLink")]
        public string DownloadLink { get; set; }

        /// <summary>The subtitle file packed in a .zip.</summary>
        public string ZipDownloadLink { get; set; }

        /// <summary>The links the file can be had from: the .gz one, then the .zip one, those that are set.</summary>
        public IEnumerable<string> BucketLinks => new[] { DownloadLink, ZipDownloadLink }.Where(link => link.IsNotEmpty());
    }
}
