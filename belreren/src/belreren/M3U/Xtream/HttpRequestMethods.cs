/*
 * Names the two HTTP request methods, GET and POST, with fixed numeric values 0 and 1.
 */
namespace belreren.M3U.Xtream
{
    public enum HttpRequestMethods
    {
        GET = 0,
        POST = 1
    }
}
