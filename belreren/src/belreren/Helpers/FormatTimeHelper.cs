using System;

namespace belreren.Helpers
{
    public static class FormatTimeHelper
    {
        /// <summary>
        /// Seconds as "h:mm:ss", or "mm:ss" under an hour; a negative or unknown time (a live
        /// stream's duration) as "00:00".
        /// </summary>
        public static string ConvertSecToTime(double seconds)
        {
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0)
            {
                seconds = 0;
            }
            var time = TimeSpan.FromSeconds(Math.Floor(seconds));
            return time.TotalHours >= 1
                ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds)
                : string.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
        }
    }
}
