// Stand-in for the maker's Toolbox library: the base window of the program's dialogs.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Toolbox
{
    public class Dialog : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private bool m_bHideClose = false;

        public Dialog()
        {
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SourceInitialized += new EventHandler(Dialog_SourceInitialized);
        }

        // Hides or shows the close button of the title bar.
        public void HideClose(bool bHide)
        {
            m_bHideClose = bHide;
            ApplyCloseButton();
        }

        // A panel that shows the message; the message boxes add their buttons to it.
        protected static StackPanel CreateMessagePanel(string sMessage)
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(12);
            panel.MaxWidth = 420;

            TextBlock txtMessage = new TextBlock();
            txtMessage.Text = sMessage;
            txtMessage.TextWrapping = TextWrapping.Wrap;
            panel.Children.Add(txtMessage);
            return panel;
        }

        private void Dialog_SourceInitialized(object sender, EventArgs e)
        {
            ApplyCloseButton();
        }

        private void ApplyCloseButton()
        {
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            if (hWnd == IntPtr.Zero)
            {
                return;
            }
            int nStyle = GetWindowLong(hWnd, GWL_STYLE);
            if (m_bHideClose)
            {
                nStyle &= ~WS_SYSMENU;
            }
            else
            {
                nStyle |= WS_SYSMENU;
            }
            SetWindowLong(hWnd, GWL_STYLE, nStyle);
        }

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int nNewLong);
    }
}
