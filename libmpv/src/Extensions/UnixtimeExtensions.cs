/*
 * Converts between DateTime values and Unix timestamps in whole seconds, and parses dates from
 * strings. Tick arithmetic against a fixed epoch tick count produces timestamps, while AddSeconds
 * on UnixEpoch turns them back into local dates. When a timestamp is out of range, the parsing
 * methods return a fallback (the current UTC time or "N/A") rather than throwing.
 */
using System;
using System.Globalization;

namespace libmpv.Extensions
{
	public static class UnixtimeExtensions
	{
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private const string DefaultDateTimeFormat = "MM/dd/yyyy HH:mm:ss";
		public static DateTime UtcNow => DateTime.UtcNow;
		private const long EpochInTicks = 621355968000000000L;

		public static long ToUnixTimestamp(this DateTime value)
		{
			// Ticks are 100 ns units, so multiplying by 1E-07 gives seconds. The cast truncates
			// toward zero: 15,000,000 ticks past the epoch gives 1.5, which becomes 1.
			return (long) ((value.ToUniversalTime().Ticks - EpochInTicks) * 1E-07);
		}

		/// <summary>
		/// Return the current time in seconds since epoch.
		/// </summary>
		/// <returns>Seconds since Unix epoch</returns>
		public static long UnixTimestamp()
		{
			return (long) ((UtcNow.Ticks - EpochInTicks) * 1E-07);
		}

		/// <summary>Add n seconds to the current date and return a UNIX timestamp.</summary>
		/// <returns>Seconds since Unix epoch</returns>
		public static long UnixTimestamp(this long seconds)
		{
			// Negative seconds give a timestamp in the past.
			return UtcNow.AddSeconds(seconds).ToUnixTimestamp();
		}

		public static DateTime ParseUnixTimestamp(this long timestamp)
		{
			DateTime result;
			try {
                result = UnixEpoch;
                // Throws when the sum falls outside the DateTime range, which sends control to the
                // catch.
                result = result.AddSeconds(timestamp);
                result = result.ToLocalTime();
            } catch {
                // On failure the result has Utc kind, while success returns Local kind.
                return UtcNow;
            }
            
            return result;
		}
		
		public static string ParseUnixTimestampToString(this long timestamp)
        {
            try
            {
                var date = UnixEpoch;
                date = date.AddSeconds(timestamp);
                date = date.ToLocalTime();
                // The month name comes from the current culture, since no culture is passed.
                return date.ToString("MMMM dd, yyyy, HH:mm");
            }
            catch { }

                return "N/A";
            
        }

        public static DateTime? ParseDateTime(this string value, string format = DefaultDateTimeFormat)
        {
            // The value is passed through TrimFast with a double-quote character, then must match
            // the format exactly under the invariant culture; any mismatch yields null.
            if (!DateTime.TryParseExact(value.TrimFast('"'), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
                return null;
            return result;
        }

    }
}
