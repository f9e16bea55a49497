/*
 * Exposes four themes typed as Theme, each forwarding to that class's Instance property; for Dark
 * this yields a new object per read.
 */
using System.Runtime.CompilerServices;

namespace belreren.Themes
{
    public sealed class Themes
    {
        public Themes()
        {
        }

        public static Theme Dark => belreren.Themes.Dark.Instance;
        public static Theme Orange => belreren.Themes.Orange.Instance;
        public static Theme Light => belreren.Themes.Light.Instance;
        public static Theme White => belreren.Themes.White.Instance;
    }
}
