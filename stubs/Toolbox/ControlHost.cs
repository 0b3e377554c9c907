// Stand-in for the maker's Toolbox library: hosts a native child window that a native
// video player draws into.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Toolbox
{
    public class ControlHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WM_PAINT = 0x000F;
        private const int BLACK_BRUSH = 4;

        public static readonly RoutedEvent PaintEvent = EventManager.RegisterRoutedEvent(
            "Paint", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ControlHost));

        private IntPtr m_hWnd = IntPtr.Zero;

        // Raised each time the native window paints.
        public event RoutedEventHandler Paint
        {
            add { AddHandler(PaintEvent, value); }
            remove { RemoveHandler(PaintEvent, value); }
        }

        // The handle of the hosted native window.
        public IntPtr Handler
        {
            get { return m_hWnd; }
        }

        // Fills the hosted window with black.
        public void PaintBlackScreen(Window owner)
        {
            if (m_hWnd == IntPtr.Zero || owner == null)
            {
                return;
            }
            RECT rc;
            GetClientRect(m_hWnd, out rc);
            IntPtr hDC = GetDC(m_hWnd);
            FillRect(hDC, ref rc, GetStockObject(BLACK_BRUSH));
            ReleaseDC(m_hWnd, hDC);
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            m_hWnd = CreateWindowEx(0, "static", string.Empty, WS_CHILD | WS_VISIBLE | WS_CLIPCHILDREN,
                0, 0, 1, 1, hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            return new HandleRef(this, m_hWnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
            m_hWnd = IntPtr.Zero;
        }

        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_PAINT)
            {
                PAINTSTRUCT ps;
                BeginPaint(hwnd, out ps);
                EndPaint(hwnd, ref ps);
                handled = true;
                RaiseEvent(new RoutedEventArgs(PaintEvent, this));
                return IntPtr.Zero;
            }
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public int fErase;
            public RECT rcPaint;
            public int fRestore;
            public int fIncUpdate;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] rgbReserved;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr BeginPaint(IntPtr hWnd, out PAINTSTRUCT lpPaint);

        [DllImport("user32.dll")]
        private static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        private static extern int FillRect(IntPtr hDC, ref RECT lprc, IntPtr hbr);

        [DllImport("gdi32.dll")]
        private static extern IntPtr GetStockObject(int fnObject);
    }
}
