/*
 * Shows a trial or purchase page in an embedded browser and turns the page the user reaches into a
 * result for the caller. The caller sets the remaining trial days before showing the dialog. On
 * Loaded, Reset builds the browser host and picks a page from a resource DLL according to that
 * count. BrowserNavigates reacts to each address it is given: it switches the engine to trial or
 * full mode, returns to the start page or quits, and records the outcome that GetExitState
 * reports.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using Toolbox;
using WinForms = System.Windows.Forms;

namespace VideoTrimWpf
{
    public partial class SignInWin : Dialog
    {
        const string EXIT_CLICK = "app:exit";
        /// <summary>
        /// 1 after the trial is continued or a purchase succeeds; 0 otherwise, including when the
        /// dialog is closed with its close button.
        /// </summary>
        private int m_ExitState;
        private string m_sProductName = VideoTrimWpf.Properties.Resources.MVAppTitle;
        private string m_userToken = "";
        private string m_sFileUrl;
        private string _loginUrl;
        private string m_ServerURLDebugFile = @"C:\talmedorDebug\UseServerUrlDebug.txt";
        private int m_nTrialDaysLeft;
        private string _sFolderName = "";

        public SignInWin()
        {
            InitializeComponent();
            CalculateFolderName();
        }

        void Reset()
        {
            Point reg = Utils.GetDPI(this);
            double wdpi = reg.X / 96;
            double hdpi = reg.Y / 96;

            WebBrowserControl browserControl = new WebBrowserControl();
            browserControl.SetParent(this);
            WindowsFormsHost host2 = new WindowsFormsHost();
            host2.Child = browserControl;
            this.gridWeb.Children.Add(host2);
            host2.Visibility = Visibility.Visible;

            string strVerId = "";
            VideoTrimSDKLib.IMVVideoTrimer trimer = (VideoTrimSDKLib.IMVVideoTrimer)MVRTL.m_trimerEngine;
            trimer.GetHardwareID(ref strVerId);
            string uri;
            // Page by days left: 3 or more gives 3days.html, 2 gives 2days.html, 1 gives
            // 1days.html, and 0 or a negative count gives expired.html.
            if (m_nTrialDaysLeft > 2)
                uri = GetHtmlResourcePath() + "3days.html";
            else if (m_nTrialDaysLeft > 1)
                uri = GetHtmlResourcePath() + "2days.html";
            else if (m_nTrialDaysLeft > 0)
                uri = GetHtmlResourcePath() + "1days.html";
            else
                uri = GetHtmlResourcePath() + "expired.html";
            // Kept so that a back page can return the browser to this same start page.
            _loginUrl = uri;
            browserControl.SetUrl(uri);
            browserControl.Show();
            m_ExitState = 0;
            m_sFileUrl = "";
        }

        public void SetTrialDaysLeft(int nDays)
        {
            m_nTrialDaysLeft = nDays;
        }

        private string GetHtmlResourcePath()
        {
            return "res://" + GetHtmlResourceFolder() + @"\htmldll.dll/";
        }

        private string GetHtmlResourceFolder()
        {
            if (_sFolderName != string.Empty)
                return System.Windows.Forms.Application.StartupPath + @"\" + _sFolderName;
            else
                return System.Windows.Forms.Application.StartupPath;
        }

        /// <summary>
        /// Uses the ja-JP subfolder only when the engine's OEM/variant id starts with a fixed
        /// prefix; otherwise the DLL next to the executable is used.
        /// </summary>
        private void CalculateFolderName()
        {
            string ver = "00000038";
            VideoTrimSDKLib.IMVVideoTrimer trimer = (VideoTrimSDKLib.IMVVideoTrimer)MVRTL.m_trimerEngine;
            trimer.GetOemVarId(ref ver);
            if (ver.StartsWith("0344"))
            {
                _sFolderName = "ja-JP";
            }
            else
            {
                _sFolderName = string.Empty;
            }
        }


        /// <summary>
        /// A continue page anywhere in the address (case-insensitive) enables trial mode. An
        /// address that begins with either store success prefix enables full mode. Both of these
        /// set exit state 1 and close. A back page reloads the start page, and an exit page closes
        /// with state 0. Any other address is ignored.
        /// </summary>
        public void BrowserNavigates(string uri, WebBrowserControl browser)
        {
            string paypalUrl = "https://store.videoshop.example/products/store/success-authnet-tv?";
            string alatestecUrl = "https://store.videoshop.example/products/store/success-paypal-tv?";
            if (MVRTL.StringContain(uri, "/continue.html", StringComparison.OrdinalIgnoreCase))
            {
                // continue with trial version
                VideoTrimSDKLib.IMVVideoTrimer trimer = (VideoTrimSDKLib.IMVVideoTrimer)MVRTL.m_trimerEngine;
                trimer.EnableTrialVersionMode();
                m_ExitState = 1;
                Close();
            }
            else if (0 == uri.IndexOf(paypalUrl) || 0 == uri.IndexOf(alatestecUrl))
            {
                // purchased
                VideoTrimSDKLib.IMVVideoTrimer trimer = (VideoTrimSDKLib.IMVVideoTrimer)MVRTL.m_trimerEngine;
                trimer.EnableFullVersionMode();
                m_ExitState = 1;
                Close();
            }
            else if (MVRTL.StringContain(uri, "/back.html", StringComparison.OrdinalIgnoreCase))
                browser.SetUrl(_loginUrl);
            else if (MVRTL.StringContain(uri, "/exit.html", StringComparison.OrdinalIgnoreCase))
            {
                // quit
                m_ExitState = 0;
                Close();
            }
        }

        public int GetExitState()
        {
            return m_ExitState;
        }

        public string GetFileUrl()
        {
            return m_sFileUrl;
        }

        private void SignInWin_Loaded(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {

            Close();
        }
    }
}
