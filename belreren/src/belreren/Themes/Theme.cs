/*
 * Base class of Light, Orange and White; it holds only a settable Name.
 */
namespace belreren.Themes
{
    public class Theme
    {
        public string Name { get; set; }
    }
}
