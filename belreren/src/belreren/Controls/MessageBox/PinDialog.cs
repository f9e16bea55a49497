/*
 * Builds a modal PIN window in code, owned by the window that holds owner, and compares the typed
 * text with pin when OK is pressed. ShowDialog blocks the caller until the window closes, so the
 * returned task is already complete.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using belreren.Language;

namespace belreren.Controls.MessageBox
{
    /// <summary>
    /// Asks for the parental PIN: Yes when the entry matches, No when it does not, Cancel when the
    /// dialog is closed without an entry.
    /// </summary>
    public static class PinDialog
    {
        public static Task<MsgBoxResult> Show(string pin, DependencyObject owner)
        {
            // This stays Cancel unless OK is clicked, so closing the window through its title bar
            // reports Cancel.
            var result = MsgBoxResult.Cancel;
            var pinBox = new PasswordBox { MinWidth = 200, Margin = new Thickness(0, 0, 0, 10) };
            var ok = new Button { Content = LanguageManager.GetLanguageValue("Global_OK"), MinWidth = 80, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            var dialog = new Window
            {
                Title = "PIN",
                Owner = owner == null ? null : Window.GetWindow(owner),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                Content = new StackPanel { Margin = new Thickness(12), Children = { pinBox, ok } }
            };
            ok.Click += (sender, e) =>
            {
                // The entry must match exactly: an empty entry against the pin "1234" gives No.
                result = pinBox.Password == pin ? MsgBoxResult.Yes : MsgBoxResult.No;
                dialog.Close();
            };
            dialog.Loaded += (sender, e) => pinBox.Focus();
            dialog.ShowDialog();
            return Task.FromResult(result);
        }
    }
}
