/*
 * A Theme subclass whose Instance property builds a new Orange on every read.
 */
namespace belreren.Themes
{
    public class Orange : Theme
    {
        public static Orange Instance => new Orange();
    }
}
