using System.Collections;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ExportWebTabDll
{
    /// <summary>
    /// The web export tab that the cutter's share window loads: the user picks the site, and the
    /// clip is handed to it through the web browser (the site's upload page, and the clip shown in
    /// Explorer to be dropped on it).
    /// </summary>
    public class ExportWebTab : UserControl
    {
        private RadioButton m_rbYouTube;
        private RadioButton m_rbFacebook;
        private RadioButton m_rbShwup;
        private ArrayList m_arFiles = new ArrayList();
        private string m_sProductName = "";
        private Window m_parentDialog;

        public ExportWebTab()
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            TextBlock txtHeader = new TextBlock();
            txtHeader.Text = "Share the clip on:";
            panel.Children.Add(txtHeader);
            m_rbYouTube = AddSite(panel, "YouTube");
            m_rbFacebook = AddSite(panel, "Facebook");
            m_rbShwup = AddSite(panel, "Shwup");
            Content = panel;
        }

        public bool IsTabClass()
        {
            return true;
        }

        public void SetProductName(string sProductName)
        {
            m_sProductName = sProductName;
        }

        public void SetParentDialog(Window parentDialog)
        {
            m_parentDialog = parentDialog;
        }

        public bool CheckBeforeStartSave()
        {
            if (GetSiteUrl() != null)
            {
                return true;
            }
            CustMessageBox msgBox = new CustMessageBox("Please choose where to share the clip.", m_sProductName);
            msgBox.Owner = m_parentDialog;
            msgBox.ShowDialog();
            return false;
        }

        public void ClearTalmedorList()
        {
            m_arFiles.Clear();
        }

        public void AddTalmedorFile(string sFile)
        {
            m_arFiles.Add(sFile);
        }

        public void StartExporting()
        {
            Process.Start(GetSiteUrl());
            foreach (string sFile in m_arFiles)
            {
                Process.Start("explorer.exe", "/select,\"" + sFile + "\"");
            }
        }

        private RadioButton AddSite(StackPanel panel, string sName)
        {
            RadioButton rb = new RadioButton();
            rb.Content = sName;
            rb.GroupName = "Site";
            rb.Margin = new Thickness(0, 6, 0, 0);
            panel.Children.Add(rb);
            return rb;
        }

        // The upload page of the chosen site
        private string GetSiteUrl()
        {
            if (m_rbYouTube.IsChecked == true)
            {
                return "https://www.youtube.com/upload";
            }
            if (m_rbFacebook.IsChecked == true)
            {
                return "https://www.facebook.com/";
            }
            if (m_rbShwup.IsChecked == true)
            {
                return "http://cloud.vendor.example/";
            }
            return null;
        }
    }
}
