using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using libmpv.Extensions;
using libmpv.HttpWeb;
using libmpv.NetCore;
using Xunit;

namespace belreren.Tests
{
    public class NetCoreTests
    {
        [Theory]
        [InlineData("#EXTM3U\nhttp://a\n", new[] { "#EXTM3U", "http://a" })]
        [InlineData("#EXTM3U\r\n\r\nhttp://a\r\n", new[] { "#EXTM3U", "", "http://a" })]
        [InlineData("\uFEFF#EXTM3U\nhttp://a", new[] { "#EXTM3U", "http://a" })]
        public void EnumerateLinesSplitsLfAndCrlf(string text, string[] expected)
        {
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(text));
            Assert.Equal(expected, stream.EnumerateLines().Select(l => l.Span.ToString()).ToArray());
        }

        [Fact]
        public void BinaryWriterWriteLineWritesPlainUtf8()
        {
            using var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.WriteLine("#EXTINF:-1,Café");
            writer.WriteLine(null);
            Assert.Equal("#EXTINF:-1,Café\n\n", Encoding.UTF8.GetString(stream.ToArray()));
        }

        [Fact]
        public void CookieHeaderParsesAndSkipsAMalformedPart()
        {
            var cookies = "a=1; path=/p; secure; HttpOnly, b=2; expires=Wed, 09 Jun 2021 10:18:14 GMT; domain=cdn.example.com, junk"
                .GetHttpCookiesFromHeader("example.com");

            Assert.Equal(2, cookies.Count);
            var a = cookies[0];
            Assert.Equal(("a", "1", "/p", "example.com", true, true), (a.Name, a.Value, a.Path, a.Domain, a.Secure, a.HttpOnly));
            var b = cookies[1];
            Assert.Equal(("b", "2", "/", "cdn.example.com"), (b.Name, b.Value, b.Path, b.Domain));
            Assert.Equal(new DateTime(2021, 6, 9, 10, 18, 14, DateTimeKind.Utc), b.Expires.ToUniversalTime());
            // The cookies can go into a container for the host.
            new CookieContainer().Add(new Uri("http://example.com/p"), a);
        }
    }
}
