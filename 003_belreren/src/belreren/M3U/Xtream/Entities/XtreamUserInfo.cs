namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// Account details of a panel login reply; exp_date holds a unix timestamp as digits.
    /// </summary>
    public class XtreamUserInfo
    {
        public XtreamUserInfo()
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
