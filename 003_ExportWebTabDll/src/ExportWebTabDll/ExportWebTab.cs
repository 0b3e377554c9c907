/*
 * Collects the files of a clip and uploads them, one HTTP POST per file, to the service named in
 * the host's configuration. The calls fit this order: SetProductName and SetParentDialog, which
 * feed every message box; SetTotalTalmedorInfo to prefill the title; ClearTalmedorList and
 * AddTalmedorFile to build the file list; CheckBeforeStartSave; and then StartExporting. The
 * account and title boxes are read again for each upload, so each URL carries the trimmed text
 * that CheckBeforeStartSave found not blank.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Toolbox;

namespace ExportWebTabDll
{
    /// <summary>
    /// The web export tab that the cutter's share window loads: it uploads the clip to the web
    /// service whose address is the setting ExportWebServiceUrl of the program that loads the tab.
    /// </summary>
    public class ExportWebTab : UserControl
    {
        private TextBox m_tbxAccount;
        private TextBox m_tbxTitle;
        /// <summary>
        /// File paths, in the order they were added, which is also the order they are uploaded in.
        /// </summary>
        private ArrayList m_arFiles = new ArrayList();
        /// <summary>
        /// Passed to every message box and to the buy box; it is empty until SetProductName is
        /// called.
        /// </summary>
        private string m_sProductName = "";
        /// <summary>
        /// Owner of the message boxes; it stays null until SetParentDialog is called.
        /// </summary>
        private Window m_parentDialog;

        public ExportWebTab()
        {
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            m_tbxAccount = AddField(panel, "Account (e-mail):");
            m_tbxTitle = AddField(panel, "Title:");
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

        /// <summary>
        /// Only arTitles is read: its first entry becomes the title, and an empty list leaves the
        /// title box as it is.
        /// </summary>
        public void SetTotalTalmedorInfo(float fTotalDuration, int nCount, ArrayList arTitles)
        {
            if (arTitles.Count > 0)
            {
                m_tbxTitle.Text = (string)arTitles[0];
            }
        }

        /// <summary>
        /// The text is trimmed, so a box holding only spaces counts as blank. The account is
        /// checked before the title, and only the first blank field is reported.
        /// </summary>
        public bool CheckBeforeStartSave()
        {
            if (m_tbxAccount.Text.Trim().Length == 0)
            {
                ShowMessage("Please enter the e-mail of your account.");
                return false;
            }
            if (m_tbxTitle.Text.Trim().Length == 0)
            {
                ShowMessage("Please enter a title for the clip.");
                return false;
            }
            return true;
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
            string sServiceUrl = ConfigurationManager.AppSettings["ExportWebServiceUrl"];
            // Uploads run one after another on the calling thread. The first failure returns from
            // the method, so later files are not sent and the success message is not shown, while
            // files already sent stay uploaded.
            foreach (string sFile in m_arFiles)
            {
                try
                {
                    Upload(sServiceUrl, sFile);
                }
                catch (Exception e)
                {
                    Utils.MVLOG("ExportWebTab: upload of " + sFile + " failed: " + e.Message);
                    // Only a WebException that carries an HTTP response has a status code. Other
                    // failures, such as a file that cannot be opened, give null and fall through
                    // to the generic message. A server answer of 402 opens the buy box instead.
                    HttpWebResponse response = e is WebException ? ((WebException)e).Response as HttpWebResponse : null;
                    if (response != null && response.StatusCode == HttpStatusCode.PaymentRequired)
                    {
                        BuyMessageBox dlgBuy = new BuyMessageBox(m_sProductName);
                        dlgBuy.Owner = m_parentDialog;
                        dlgBuy.ShowDialog();
                    }
                    else
                    {
                        ShowMessage("The clip could not be uploaded: " + e.Message);
                    }
                    if (response != null)
                    {
                        // Closing the error response releases its connection.
                        response.Close();
                    }
                    return;
                }
            }
            // One success message covers all the files, and it names the title.
            ShowMessage("\"" + m_tbxTitle.Text.Trim() + "\" was uploaded.");
        }

        // Sends the file as the body of a POST to <service>/upload; a refusal throws a WebException
        private void Upload(string sServiceUrl, string sFile)
        {
            string sUrl = sServiceUrl.TrimEnd('/') + "/upload?account=" + Uri.EscapeDataString(m_tbxAccount.Text.Trim())
                + "&title=" + Uri.EscapeDataString(m_tbxTitle.Text.Trim()) + "&name=" + Uri.EscapeDataString(Path.GetFileName(sFile));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sUrl);
            request.Method = "POST";
            request.ContentType = "application/octet-stream";
            // With buffering off, the body is streamed from the file instead of being held in
            // memory. This requires ContentLength to be set before GetRequestStream.
            request.AllowWriteStreamBuffering = false;
            using (FileStream streamFile = File.OpenRead(sFile))
            {
                request.ContentLength = streamFile.Length;
                using (Stream streamRequest = request.GetRequestStream())
                {
                    streamFile.CopyTo(streamRequest);
                }
            }
            // GetResponse throws a WebException for an error status, such as 402, and that
            // exception reaches the catch in StartExporting. Closing the response frees the
            // connection.
            request.GetResponse().Close();
        }

        private void ShowMessage(string sMessage)
        {
            CustMessageBox msgBox = new CustMessageBox(sMessage, m_sProductName);
            msgBox.Owner = m_parentDialog;
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Adds a label and, below it, an empty text box, then returns the box.
        /// </summary>
        private TextBox AddField(StackPanel panel, string sLabel)
        {
            TextBlock txtLabel = new TextBlock();
            txtLabel.Text = sLabel;
            txtLabel.Margin = new Thickness(0, 6, 0, 2);
            panel.Children.Add(txtLabel);
            TextBox tbx = new TextBox();
            panel.Children.Add(tbx);
            return tbx;
        }
    }
}
