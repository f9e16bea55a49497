using System.Windows.Controls;

namespace belreren.EPGPopup
{
    /// <summary>
    /// The programme now playing (the page's EpgNotification) beside the channel's logo.
    /// </summary>
    public partial class EpgNotificationView : UserControl
    {
        public EpgNotificationView()
        {
            InitializeComponent();
        }
    }
}
