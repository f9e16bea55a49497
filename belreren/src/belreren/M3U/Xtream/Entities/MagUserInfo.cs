namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// The account details shown to the user; exp_date holds a unix timestamp as digits.
    /// </summary>
    public class MagUserInfo
    {
        public MagUserInfo()
        {

        }

        public string username { get; set; }

        public string password { get; set; }

        public string status { get; set; }

        public string exp_date { get; set; }

        public string active_cons { get; set; }

        public string max_connections { get; set; }
    }
}
