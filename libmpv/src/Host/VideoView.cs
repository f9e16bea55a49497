using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using libmpv.Player;

namespace libmpv.Host
{
    /// <summary>
    /// The element mpv draws the video into: a native child window whose handle is handed to the
    /// Player as mpv's wid (Windows only).
    /// mpv disables its own window inside a wid, so the mouse falls through to this window, which
    /// answers hit tests as transparent: the mouse then reaches WPF, and HitTestCore makes WPF route
    /// it to this element (MouseDown, MouseMove, MouseLeave, MouseWheel).
    /// </summary>
    public class VideoView : HwndHost
    {
        private const int WsChild = 0x40000000;
        private const int WsVisible = 0x10000000;
        private const int WsClipChildren = 0x02000000;
        private const int WmNcHitTest = 0x0084;
        private const int WmMouseWheel = 0x020A;
        private const int HtTransparent = -1;

        public static readonly DependencyProperty PlayerProperty = DependencyProperty.Register(
            nameof(Player), typeof(IMpvPlayer), typeof(VideoView), new PropertyMetadata(null, (d, e) => ((VideoView)d).HandWindowToPlayer()));

        private IntPtr _window;

        /// <summary>
        /// Raised for a wheel turn that Windows sends to the video window itself (when it holds the
        /// keyboard focus); such a turn does not reach WPF's own wheel events.
        /// </summary>
        public event MouseWheelEventHandler MediaMouseWheel;

        public IMpvPlayer Player
        {
            get { return (IMpvPlayer)GetValue(PlayerProperty); }
            set { SetValue(PlayerProperty, value); }
        }

        public void HideCursor()
        {
            Cursor = Cursors.None;
        }

        public void ShowCursor()
        {
            Cursor = Cursors.Arrow;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            _window = CreateWindowEx(0, "static", string.Empty, WsChild | WsVisible | WsClipChildren, 0, 0, 0, 0, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            HandWindowToPlayer();
            return new HandleRef(this, _window);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
            _window = IntPtr.Zero;
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmNcHitTest)
            {
                handled = true;
                return new IntPtr(HtTransparent);
            }
            if (msg == WmMouseWheel)
            {
                // Handled here, so DefWindowProc does not pass the turn on to WPF as well.
                handled = true;
                MediaMouseWheel?.Invoke(this, new MouseWheelEventArgs(Mouse.PrimaryDevice, Environment.TickCount, (short)((long)wParam >> 16)));
                return IntPtr.Zero;
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            return new PointHitTestResult(this, hitTestParameters.HitPoint);
        }

        /// <summary>
        /// mpv reads wid when it opens its video output, so the player gets it as soon as both exist.
        /// </summary>
        private void HandWindowToPlayer()
        {
            if (Player != null && _window != IntPtr.Zero)
            {
                Player.Api.SetPropertyString("wid", _window.ToInt64().ToString(CultureInfo.InvariantCulture));
            }
        }

        [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);
    }
}
