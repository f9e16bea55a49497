using System;
using System.Text.RegularExpressions;

namespace belreren.Data
{
    public static class AccountValidation
    {
        private static readonly Regex MacRegex = new Regex("^[0-9A-Fa-f]{2}(:[0-9A-Fa-f]{2}){5}$", RegexOptions.Compiled);

        /// <summary>
        /// An absolute http or https address with a host.
        /// </summary>
        public static bool IsValidPortal(this string url)
        {
            return Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                   && uri.Host.Length > 0;
        }

        /// <summary>
        /// Six hexadecimal pairs separated by colons, such as 00:1A:79:12:34:56.
        /// </summary>
        public static bool IsValidMac(this string mac)
        {
            return mac != null && MacRegex.IsMatch(mac.Trim());
        }
    }
}
