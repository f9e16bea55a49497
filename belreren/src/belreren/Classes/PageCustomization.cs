/*
 * Holds a page's title, search-text change handler and button element.
 */
using System.Windows;
using System.Windows.Controls;

namespace belreren.Classes
{
    public class PageCustomization
    {
        public string MainTitle { get; set; }

        public TextChangedEventHandler SearchBarEvent { get; set; }

        public UIElement Buttons { get; set; }
    }
}
