/*
 * Turns a raw cookie header into System.Net.Cookie objects. GetHttpCookiesFromHeader first
 * replaces commas inside expires values with spaces, because commas otherwise separate cookies. It
 * then splits on commas and passes each piece to ToCookie. ToCookie reads the first name=value
 * pair as the cookie and later matches as attributes. Both methods swallow exceptions, so a bad
 * piece is dropped and the list may hold fewer cookies than the header.
 */
using libmpv.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace libmpv.HttpWeb
{
    public static class HttpCookieExtension
    {
        /// <summary>
        /// Matches either a name=value pair ending in ';' or a bare secure/httponly flag. Lazy
        /// groups stop at the first '=' and ';', so a value may contain '=' but a name cannot.
        /// </summary>
        private static Regex _rxCookieParts = new Regex(@"(?<name>.*?)\=(?<value>.*?)\;|(?<name>\bsecure\b|\bhttponly\b)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        /// <summary>
        /// Spans an expires value up to its ';' or the line end, so that RemoveComma only touches
        /// commas inside the date.
        /// </summary>
        private static Regex _rxRemoveCommaFromDate = new Regex(@"\bexpires\b\=.*?(\;|$)", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>Extracts cookies from a cookie header string.</summary>
        /// <param name="cookieHeader">Raw http cookie header string.</param>
        public static List<Cookie> GetHttpCookiesFromHeader(this string cookieHeader, string host)
        {
            var cookies = new List<Cookie>();
            try
            {
                var header = _rxRemoveCommaFromDate.Replace(cookieHeader, RemoveComma);
                // Example: "a=1; expires=X, Y; path=/, b=2" becomes "a=1; expires=X  Y; path=/"
                // and " b=2".
                var rawCookies = header.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Empty entries are removed, so this branch runs only for an empty or all-comma
                // header, where ToCookie returns null.
                if (rawCookies.Length == 0)
                {
                    var cookie = ToCookie(header, host);
                    if (cookie != null) { cookies.Add(cookie); }
                }
                else
                {
                    foreach (var raw in rawCookies)
                    {
                        var cookie = ToCookie(raw, host);
                        if (cookie != null) { cookies.Add(cookie); }
                    }
                }
            }
            catch { }
            return cookies;
        }

        /// <summary>Extracts cookie from raw cookie string.</summary>
        public static Cookie ToCookie(this string rawCookie, string host)
        {
            try
            {
                // The pair pattern needs a closing ';', so without this step the last pair would
                // not match.
                if (rawCookie.LastOrDefault() != ';') { rawCookie += ";"; }
                var parts = _rxCookieParts.Matches(rawCookie);
                // Path starts as "/" and domain as host until attributes override them. With no
                // match, parts[0] throws and null is returned.
                var cookie = new Cookie(parts[0].Groups["name"].Value.TrimFast(), parts[0].Groups["value"].Value.TrimFast(), /*Value can not contain any semicolon*/"/", host);
                for (int i = 1; i < parts.Count; i++)
                    switch (parts[i].Groups["name"].Value.TrimFast().FastToLower())
                    {
                        case "domain":
                            var domainValue = parts[i].Groups["value"].Value.TrimFast();
                            if (domainValue.IsNullOrEmpty()) { domainValue = host; }
                            cookie.Domain = domainValue;
                            break;
                        case "expires":
                            // A date that fails to parse falls back to two days from now in local
                            // time, so the cookie is kept.
                            cookie.Expires = DateTime.TryParse(parts[i].Groups["value"].Value.TrimFast(), out var expires) ? expires : DateTime.Now.AddDays(2);
                            break;
                        case "path":
                            var pathValue = parts[i].Groups["value"].Value.TrimFast();
                            if (pathValue.IsNullOrEmpty()) { pathValue = "/"; }
                            cookie.Path = pathValue;
                            break;
                        case "secure":
                            cookie.Secure = true;
                            break;
                        case "httponly":
                            cookie.HttpOnly = true;
                            break;
                    }
                return cookie;
            }
            catch { }
            return default;
        }

        /// <summary>Replace commas with spaces so System.Net.CookieParser doesn't freak out. </summary>
        /// <param name="match">Regex match.</param>
        private static string RemoveComma(Match match) { return match.Value.Replace(',', ' '); }
    }
}
