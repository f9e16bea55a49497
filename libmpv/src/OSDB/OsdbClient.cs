using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using libmpv.Extensions;
using libmpv.HttpWeb;
using libmpv.OSDB.Models;

namespace libmpv.OSDB
{
    /// <summary>
    /// Searches the subtitles service: GET {ServerUrl}search/query-{query}[/sublanguageid-{code}]
    /// answers a JSON array of hits.
    /// </summary>
    public class OsdbClient : IDisposable
    {
        private readonly HttpClientEx _client = new HttpClientEx();

        /// <summary>The service's address; the program sets it from its settings.</summary>
        public static string ServerUrl { get; set; }

        /// <summary>
        /// An empty language code searches every language. Returns null when the server cannot be
        /// reached or answers with an error status, and an empty list when nothing matches.
        /// </summary>
        public async Task<IEnumerable<Subtitle>> SearchSubtitlesFromQueryAsync(string language, string query)
        {
            var url = ServerUrl.TrimEnd('/') + "/search/query-" + Uri.EscapeDataString(query)
                      + (language.IsEmpty() ? string.Empty : "/sublanguageid-" + Uri.EscapeDataString(language));
            try
            {
                return await _client.GetJsonAsync<List<Subtitle>>(url, CancellationToken.None) ?? new List<Subtitle>();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return null;
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
