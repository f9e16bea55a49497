/*
 * A Theme subclass whose Instance property builds a new Light on every read.
 */
namespace belreren.Themes
{
    public class Light : Theme
    {
        public static Light Instance => new Light();
    }
}
