using System.Windows;
using System.Windows.Controls;

namespace belreren.Pages.Other
{
    /// <summary>
    /// The page shown over the player while a list loads; its cancel button raises CancelClick.
    /// </summary>
    public partial class PleaseWait : Page
    {
        public PleaseWait()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler CancelClick;

        public bool IsArcsActive
        {
            get { return Indicator.IsActive; }
            set { Indicator.IsActive = value; }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, e);
        }
    }
}
