/*
 * Holds user_info and server_info, the same pair XtreamPanel carries, without categories or
 * channels.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamPlayerApi
    {
        public XtreamPlayerApi()
        {

        }

        public XtreamUserInfo user_info { get; set; }

        public XtreamServerInfo server_info { get; set; }
    }
}
