using belreren.Helpers;
using Xunit;

namespace belreren.Tests
{
    /// <summary>
    /// The player screen's time read-out (FormatTimeHelper); the screen itself is WPF.
    /// </summary>
    public class PlayerScreenTests
    {
        [Theory]
        [InlineData(0d, "00:00")]
        [InlineData(59.9, "00:59")]
        [InlineData(3725d, "1:02:05")]
        [InlineData(-1d, "00:00")]
        [InlineData(double.NaN, "00:00")]
        public void ConvertSecToTime_ShowsHoursOnlyFromAnHour_AndAnUnknownTimeAsZero(double seconds, string expected)
        {
            Assert.Equal(expected, FormatTimeHelper.ConvertSecToTime(seconds));
        }
    }
}
