using System.Windows;
using System.Windows.Controls;

namespace belreren.EPGPopup
{
    /// <summary>
    /// The programme guide of the playing channel: the page's EpgListItems under the channel's
    /// name and logo.
    /// </summary>
    public partial class EpgInfoView : UserControl
    {
        public EpgInfoView()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler CancelClick;

        public string EpgChannelName
        {
            get { return ChannelNameText.Text; }
            set { ChannelNameText.Text = value; }
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelClick?.Invoke(this, e);
        }
    }
}
