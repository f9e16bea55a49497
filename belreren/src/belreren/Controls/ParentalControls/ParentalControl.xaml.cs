/*
 * Provides a PIN entry panel with a masked and an unmasked box, only one of them visible at a
 * time, and reports the user's choices through three bubbling routed events. The reveal button
 * swaps the two boxes and copies the text across so they stay in step. When Set is clicked, the
 * PIN from the visible box goes into NewPin and is compared with OldPin to choose between the set
 * and reset events. Nothing in this class writes OldPin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using libmpv.Extensions;

namespace belreren.Controls.ParentalControls
{
    /// <summary>
    /// Логика взаимодействия для ParentalControl.xaml
    /// </summary>
    public partial class ParentalControl
    {
        /// <summary>
        /// Bubble routing lets any ancestor element handle these clicks through AddHandler without
        /// holding a reference to this control.
        /// </summary>
        public static readonly RoutedEvent CancelPinClickEvent =
            EventManager.RegisterRoutedEvent(
                nameof(CancelPinClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ParentalControl));

        public static readonly RoutedEvent SetPinClickEvent =
            EventManager.RegisterRoutedEvent(
                nameof(SetPinClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ParentalControl));

        public static readonly RoutedEvent ResetPinClickEvent =
            EventManager.RegisterRoutedEvent(
                nameof(ResetPinClick),
                RoutingStrategy.Bubble,
                typeof(RoutedEventHandler),
                typeof(ParentalControl));


        public event RoutedEventHandler CancelPinClick
        {
            add => AddHandler(CancelPinClickEvent, value);
            remove => RemoveHandler(CancelPinClickEvent, value);
        }

        public event RoutedEventHandler SetPinClick
        {
            add => AddHandler(SetPinClickEvent, value);
            remove => RemoveHandler(SetPinClickEvent, value);
        }

        public event RoutedEventHandler ResetPinClick
        {
            add => AddHandler(ResetPinClickEvent, value);
            remove => RemoveHandler(ResetPinClickEvent, value);
        }

        public string OldPin { get; set; }

        /// <summary>
        /// Set_OnClick writes this before either event is raised, so handlers can read the entered
        /// PIN from it.
        /// </summary>
        public string NewPin { get; set; }

        public ParentalControl()
        {
            InitializeComponent();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            // The event is raised before the boxes are cleared, so handlers still see what was
            // typed.
            RaiseEvent(new RoutedEventArgs(CancelPinClickEvent, this));
            PinBoxMask.Text = StringExtensions.Empty;
            PinBoxMask.Password = StringExtensions.Empty;
            PinBoxUnmask.Text = StringExtensions.Empty;
        }

        private void RevealButtonPin_OnMouseEnter(object sender, MouseEventArgs e)
        {
            RevealButtonPin.Background = (SolidColorBrush)FindResource("Dialog.Button.BackgroundMouseOver");
        }

        private void RevealButtonPin_OnMouseLeave(object sender, MouseEventArgs e)
        {
            RevealButtonPin.Background = (Brush)FindResource("Dialog.Button.Background");
        }

        private void RevealButtonPin_OnClick(object sender, RoutedEventArgs e)
        {
            // Showing the masked box copies the plain text into its Text and Password, focuses it
            // and puts the caret at the end. The else branch does the same for the unmasked box.
            if (PinBoxMask.Visibility != Visibility.Visible)
            {
                PinBoxMask.Text = PinBoxUnmask.Text;
                PinBoxMask.Password = PinBoxUnmask.Text;
                PinBoxMask.Visibility = Visibility.Visible;
                PinBoxUnmask.Visibility = Visibility.Hidden;
                RevealPathIcon.Data = (Geometry)FindResource("md_icon_eye");
                RevealButtonPin.Height = 17;
                PinBoxMask.Focusable = true;
                PinBoxMask.Focus();
                PinBoxMask.SelectionStart = PinBoxMask.Text.Length;
            }
            else
            {
                PinBoxUnmask.Text = PinBoxMask.Text;
                PinBoxUnmask.Visibility = Visibility.Visible;
                PinBoxMask.Visibility = Visibility.Hidden;
                RevealPathIcon.Data = (Geometry)FindResource("md_icon_eye_off");
                RevealButtonPin.Height = 13;
                PinBoxUnmask.Focusable = true;
                PinBoxUnmask.Focus();
                PinBoxUnmask.SelectionStart = PinBoxUnmask.Text.Length;
            }
        }

        private void Set_OnClick(object sender, RoutedEventArgs e)
        {
            // When the masked box is showing, its text is first copied into the unmasked box,
            // which then serves as the one source for NewPin.
            if (PinBoxMask.Visibility == Visibility.Visible)
            {
                PinBoxUnmask.Text = PinBoxMask.Text;
            }
            NewPin = PinBoxUnmask.Text;
            if (!NewPin.IsEmpty())
            {
                // With no old PIN, SetPinClick is raised. With an old PIN, only an exact match
                // raises ResetPinClick: OldPin "1234" with entry "1234" raises it, while "1235"
                // raises nothing yet still clears the boxes.
                if (!OldPin.IsEmpty())
                {
                    if (NewPin == OldPin)
                    {
                        RaiseEvent(new RoutedEventArgs(ResetPinClickEvent, this));
                    }
                }
                else
                {
                    RaiseEvent(new RoutedEventArgs(SetPinClickEvent, this));
                }
                // The boxes are cleared only for a non-empty entry. An empty entry leaves them as
                // they are.
                PinBoxMask.Text = StringExtensions.Empty;
                PinBoxMask.Password = StringExtensions.Empty;
                PinBoxUnmask.Text = StringExtensions.Empty;
            }
        }
    }
}
