/*
 * Routed event arguments that carry a downloaded subtitle file's path alongside their routed
 * event.
 */
using System.Windows;

namespace belreren.Controls.Subtitles
{
    public class DownloadedSubEventArgs : RoutedEventArgs
    {
        public DownloadedSubEventArgs(RoutedEvent routedEvent, string filePath) : base(routedEvent)
        {
            FilePath = filePath;
        }
        public string FilePath { get; private set; }
    }
}
