/*
 * Checks that the GetHttpCookiesFromHeader extension splits a Set-Cookie style header into
 * cookies. The given host becomes the default domain and "/" the default path, and a part without
 * a name=value pair is dropped.
 */
using System;
using System.Net;
using libmpv.HttpWeb;
using Xunit;

namespace belreren.Tests
{
    public class NetCoreTests
    {
        [Fact]
        public void CookieHeaderParsesAndSkipsAMalformedPart()
        {
            // The comma inside the expires date must not split a cookie, while the commas before
            // "b=2" and "junk" do.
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
