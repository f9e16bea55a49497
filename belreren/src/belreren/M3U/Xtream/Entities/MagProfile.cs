/*
 * Holds two message strings and a nullable int id and status, so absent values stay null rather
 * than 0.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagProfile
    {
        public MagProfile()
        {

        }
        public string block_msg { get; set; }
        public string msg { get; set; }
        public int? id { get; set; }
        public int? status { get; set; }
    }
}
