/*
 * A Theme subclass whose Instance property builds a new White on every read.
 */
namespace belreren.Themes
{
    public class White : Theme
    {
        public static White Instance => new White();
    }
}
