/*
 * Holds four account fields as plain strings with no date parsing here; each starts null.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagAccountInfo
    {
        public MagAccountInfo()
        {
        }

        public string end_date { get; set; }

        public string expirydate { get; set; }

        public string phone { get; set; }

        public string date { get; set; }
    }
}
