/*
 * Holds three strings, random, token and cut_off_msg, each null until set.
 */
namespace belreren.M3U.Xtream.Entities
{
    public class MagToken
    {
        public MagToken()
        {
        }

        public string random { get; set; }

        public string token { get; set; }

        public string cut_off_msg { get; set; }
    }
}
