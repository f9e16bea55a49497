/*
 * Shows a modal error box that is owned by the main window and carries its title when
 * AppSettings.Main is set, and otherwise an unowned box titled with the app name.
 */
using System.Windows;

namespace belreren.Controls.MessageBox
{
    public static class MessageBoxShow
    {
        public static void ShowError(string message)
        {
            if (AppSettings.Main != null)
            {
                System.Windows.MessageBox.Show(AppSettings.Main, message, AppSettings.Main.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                System.Windows.MessageBox.Show(message, "belreren", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
