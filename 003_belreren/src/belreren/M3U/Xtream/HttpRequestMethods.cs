namespace belreren.M3U.Xtream
{
    public enum HttpRequestMethods
    {
        /// <summary>
        /// Get is zero, so an unassigned field or default value means GET.
        /// </summary>
        Get = 0,
        Post = 1
    }
}
