/*
 * Sets the Internet Explorer emulation registry value for this exe. It also wraps a Windows Forms
 * web browser that reports each navigation to its SignInWin owner.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Toolbox;
using WinForms = System.Windows.Forms;

namespace VideoTrimWpf
{
    public static class WebBrowserHelper
    {
        // Internet Explorer 11 in edge mode
        private const int IE_EMULATION_VERSION = 11001;

        // Makes the web browser control of this exe render as Internet Explorer 11, not as IE 7.
        public static void FixBrowserVersion()
        {
            // The registry value is named by the exe file name only, not by its full path.
            string sExeName = Path.GetFileName(WinForms.Application.ExecutablePath);
            try
            {
                // CreateSubKey opens the key or creates it, under the current user's hive.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                {
                    key.SetValue(sExeName, IE_EMULATION_VERSION, RegistryValueKind.DWord);
                }
            }
            catch (Exception e)
            {
                // A failure is only logged, so startup goes on with the default rendering.
                Utils.MVLOG("FixBrowserVersion failed: " + e.Message);
            }
        }
    }

    // A web browser for the trial dialog: each navigation is handed to the dialog.
    public class WebBrowserControl : WinForms.UserControl
    {
        private WinForms.WebBrowser m_browser;
        /// <summary>
        /// Stays null until SetParent is called; navigations before that are not reported.
        /// </summary>
        private SignInWin m_parent;

        public WebBrowserControl()
        {
            m_browser = new WinForms.WebBrowser();
            m_browser.Dock = WinForms.DockStyle.Fill;
            // Suppressing script errors keeps the browser from showing error dialogs for page
            // scripts.
            m_browser.ScriptErrorsSuppressed = true;
            m_browser.IsWebBrowserContextMenuEnabled = false;
            m_browser.Navigating += new WinForms.WebBrowserNavigatingEventHandler(m_browser_Navigating);
            Controls.Add(m_browser);
            Size = new System.Drawing.Size(640, 480);
        }

        public void SetParent(SignInWin parent)
        {
            m_parent = parent;
        }

        public void SetUrl(string sUrl)
        {
            m_browser.Navigate(sUrl);
        }

        private void m_browser_Navigating(object sender, WinForms.WebBrowserNavigatingEventArgs e)
        {
            if (m_parent != null)
            {
                // The parent gets every navigation, including the first one started by SetUrl,
                // along with this control.
                m_parent.BrowserNavigates(e.Url.ToString(), this);
            }
        }
    }
}
