using libmpv.Extensions;
using libmpv.FastJson;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace libmpv.HttpWeb
{
    /// <summary>
    /// HttpClient with the settings the callers set before their first request (proxy and timeout
    /// cannot change after it). A failed status throws HttpRequestException, a timeout or
    /// cancellation TaskCanceledException, a reply that is not JSON JsonException.
    /// </summary>
    public class HttpClientEx : IDisposable
    {
        private readonly HttpClientHandler _handler = new HttpClientHandler { CookieContainer = new CookieContainer() };
        private readonly HttpClient _client;

        public HttpClientEx()
        {
            _client = new HttpClient(_handler);
        }

        public string UserAgent
        {
            get;
            set { field = value; SetHeader("User-Agent", value); }
        }

        public string Referer
        {
            get;
            set { field = value; SetHeader("Referer", value); }
        }

        /// <summary>"host:port" or a proxy URL; empty keeps the default proxy settings.</summary>
        public string HttpProxy
        {
            get;
            set
            {
                field = value;
                if (!value.IsEmpty()) _handler.Proxy = new WebProxy(value);
            }
        }

        /// <summary>Milliseconds.</summary>
        public int Timeout
        {
            get { return (int)_client.Timeout.TotalMilliseconds; }
            set { _client.Timeout = TimeSpan.FromMilliseconds(value); }
        }

        public void AddHeader(IEnumerable<KeyValuePair<string, string>> headers)
        {
            // A name the request headers cannot hold (empty, invalid or a content header) is skipped.
            foreach (var header in headers) _client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
        }

        public void AddCookie(List<Cookie> cookies)
        {
            foreach (var cookie in cookies) _handler.CookieContainer.Add(cookie);
        }

        public Task<string> GetStringAsync(string url, CancellationToken ct)
        {
            return _client.GetStringAsync(url, ct);
        }

        public Task<Stream> GetStreamAsync(string url, CancellationToken ct)
        {
            return _client.GetStreamAsync(url, ct);
        }

        public Task<byte[]> GetBytesAsync(string url, CancellationToken ct)
        {
            return _client.GetByteArrayAsync(url, ct);
        }

        public async Task<T> GetJsonAsync<T>(string url, CancellationToken ct)
        {
            using var stream = await _client.GetStreamAsync(url, ct);
            return JsonConvert.Deserialize<T>(stream);
        }

        /// <summary>Posts the body ("a=b&amp;c=d") as a form and reads the JSON reply.</summary>
        public async Task<T> PostJsonAsync<T>(string url, string body, CancellationToken ct)
        {
            using var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            using var response = await _client.PostAsync(url, content, ct);
            response.EnsureSuccessStatusCode();
            using var stream = await response.Content.ReadAsStreamAsync(ct);
            return JsonConvert.Deserialize<T>(stream);
        }

        private void SetHeader(string name, string value)
        {
            _client.DefaultRequestHeaders.Remove(name);
            if (!value.IsEmpty()) _client.DefaultRequestHeaders.TryAddWithoutValidation(name, value);
        }

        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
