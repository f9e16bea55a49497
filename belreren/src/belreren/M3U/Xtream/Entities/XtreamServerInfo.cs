/*
 * Holds url, port, rtmp_port, timezone and time_now all as strings, so ports and times need
 * parsing before any numeric or date use.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class XtreamServerInfo
    {
        public XtreamServerInfo()
        {

        }

        public string url { get; set; }

        public string port { get; set; }

        public string rtmp_port { get; set; }

        public string timezone { get; set; }

        public string time_now { get; set; }
    }
}
