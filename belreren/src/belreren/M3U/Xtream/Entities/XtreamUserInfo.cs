namespace belreren.M3U.Xtream.Entities
{
    /// <summary>
    /// The user_info of a panel login reply: the same fields as MagUserInfo.
    /// </summary>
    public class XtreamUserInfo : MagUserInfo
    {
    }
}
