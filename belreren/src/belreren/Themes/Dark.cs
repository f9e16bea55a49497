/*
 * A Theme subclass that sets only its Name on construction.
 */
using System.Runtime.CompilerServices;

namespace belreren.Themes
{
    public class Dark:Theme
    {
        public Dark()
        {
            Name = LocalizedText.alh(1357498596);
        }

        /// <summary>
        /// Each read constructs a new Dark rather than returning a shared one.
        /// </summary>
        public static Dark Instance => new Dark();
    }
}
