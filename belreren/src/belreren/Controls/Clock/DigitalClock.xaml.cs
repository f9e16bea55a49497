/*
 * Displays a time kept in three fields as two-digit parts, and ClockFontSize goes straight to the
 * text. Each of the three setters stores its value and redraws at once, so setting all three
 * redraws three times.
 */
using System.Windows.Controls;

namespace belreren.Controls.Clock
{
    /// <summary>
    /// Shows the time set through Hours, Minutes and Seconds as HH:MM:SS.
    /// </summary>
    public partial class DigitalClock : UserControl
    {
        private int _hours;
        private int _minutes;
        private int _seconds;

        public DigitalClock()
        {
            InitializeComponent();
        }

        public double ClockFontSize
        {
            get { return ClockText.FontSize; }
            set { ClockText.FontSize = value; }
        }

        public int Hours
        {
            get { return _hours; }
            set { _hours = value; Show(); }
        }

        public int Minutes
        {
            get { return _minutes; }
            set { _minutes = value; Show(); }
        }

        public int Seconds
        {
            get { return _seconds; }
            set { _seconds = value; Show(); }
        }

        private void Show()
        {
            // The parts are padded but not range-checked: 7, 5 and 3 give 07:05:03, while 125
            // minutes shows as 125.
            ClockText.Text = string.Format("{0:00}:{1:00}:{2:00}", _hours, _minutes, _seconds);
        }
    }
}
