/*
 * Checks the helpers that turn an account's expiry digits into display text, and the JSON
 * StringBuffer's range read.
 */
using System;
using libmpv.Extensions;
using libmpv.Json;
using Xunit;

namespace belreren.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void AccountExpiryDigitsBecomeADate()
        {
            var expiry = "1700000000";
            Assert.True(expiry.IsDigit());
            var text = FastNumber.ParseLong(expiry).ParseUnixTimestampToString();
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime.ToString("MMMM dd, yyyy, HH:mm"), text);
            // The converted text is no longer all digits, so it is not converted twice.
            Assert.False(text.IsDigit());
            // long.MaxValue is beyond the range DateTimeOffset accepts, and the helper answers
            // "N/A" instead of throwing.
            Assert.Equal("N/A", long.MaxValue.ParseUnixTimestampToString());
        }

        [Fact]
        public void StringBufferReadsTheRangeBetweenStartAndEnd()
        {
            using var buffer = new StringBuffer("{\"a\":\"xyz\",\"b\":1}");
            // Index 6 is the x after "a":" and index 9 is the closing quote, so the end index is
            // exclusive and three characters come back.
            Assert.Equal("xyz", buffer.Read(6, 9));
        }
    }
}
