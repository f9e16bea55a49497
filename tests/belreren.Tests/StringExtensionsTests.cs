using System;
using System.IO;
using libmpv.Extensions;
using Xunit;

namespace belreren.Tests
{
    public class StringExtensionsTests
    {
        [Theory]
        [InlineData(null, true)]
        [InlineData("", true)]
        [InlineData(" ", false)]
        [InlineData("a", false)]
        public void IsEmptyMeansNullOrEmpty(string value, bool empty)
        {
            Assert.Equal(empty, value.IsEmpty());
            Assert.Equal(!empty, value.IsNotEmpty());
        }

        [Theory]
        [InlineData(null, "", null)]
        [InlineData("  a b \t", "", "a b")]
        [InlineData("\" 12 \"", "\" ", "12")]
        [InlineData("::yadif:", ":", "yadif")]
        public void TrimFastTrimsWhiteSpaceOrTheGivenChars(string value, string chars, string expected)
        {
            Assert.Equal(expected, value.TrimFast(chars.ToCharArray()));
        }

        [Theory]
        [InlineData("http://host/x", true)]
        [InlineData("HTTPS://host", true)]
        [InlineData("ftp://host", false)]
        [InlineData("httpx", false)]
        [InlineData(null, false)]
        public void IsHttp(string value, bool expected)
        {
            Assert.Equal(expected, value.IsHttp());
        }

        [Theory]
        [InlineData("0123", true)]
        [InlineData("12a", false)]
        [InlineData("-1", false)]
        [InlineData("\u0661\u0662", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void IsDigitTakesAsciiDigitsOnly(string value, bool expected)
        {
            Assert.Equal(expected, value.IsDigit());
        }

        [Fact]
        public void SearchesIgnoreCaseAndNull()
        {
            Assert.Equal(6, "Adult XXX".IndexOfAnyArrayInsensitive(new[] { "kids", "xxx", "adult" }));
            Assert.Equal(-1, "News".IndexOfAnyArray(new[] { "news", "sport" }));
            Assert.Equal(-1, ((string)null).IndexOfAnyArrayInsensitive(new[] { "x" }));
            Assert.Equal(2, StringExtensions.FastIndexOfIgnoreCase("a News", "NEWS"));
            Assert.Equal(-1, StringExtensions.FastIndexOfIgnoreCase(null, "x"));
        }

        [Fact]
        public void GetSafeFileNameReplacesWindowsInvalidChars()
        {
            Assert.Equal("My_Acc_ _1_2_", "My:Acc/ *1?2\t".GetSafeFileName('_'));
        }

        [Fact]
        public void TryGetFromBase64StringDecodesUtf8()
        {
            Assert.True(Convert.ToBase64String("Café news"u8.ToArray()).TryGetFromBase64String(out var text));
            Assert.Equal("Café news", text);
            Assert.False("not base64!".TryGetFromBase64String(out _));
            Assert.False("".TryGetFromBase64String(out _));
        }

        [Fact]
        public void CreateSubDirFileMakesTheFolderUnderTheProgram()
        {
            var sub = "test-" + Guid.NewGuid().ToString("N") + "/";
            var path = sub.CreateSubDirFile("list.m3u", true);
            try
            {
                Assert.Equal(Path.Combine(AppContext.BaseDirectory, sub, "list.m3u"), path);
                Assert.True(Directory.Exists(Path.GetDirectoryName(path)));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path));
            }
        }

        [Fact]
        public void AccountExpiryDigitsBecomeADate()
        {
            var exp = "1700000000";
            Assert.True(exp.IsDigit());
            var text = FastNumber.ParseLong(exp).ParseUnixTimestampToString();
            Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000).LocalDateTime.ToString("MMMM dd, yyyy, HH:mm"), text);
            // The converted text is no longer all digits, so it is not converted twice.
            Assert.False(text.IsDigit());
            Assert.Equal("N/A", long.MaxValue.ParseUnixTimestampToString());
        }
    }
}
