/*
 * Wraps a single MagUserInfo under user_info, which is null until set.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagPlayerApi
    {
        public MagPlayerApi()
        {
        }

        public MagUserInfo user_info { get; set; }
    }
}
