// Stand-in for the maker's COM engine VideoTrimSDKLib: the update call-in. The vendor's
// call-in server is the URL in the setting CallinUrl; its response is a list of updates:
//   <updates><update type="0" url="..." version="..." necessary="1"/></updates>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private class CallinUpdate
        {
            public uint m_nType;
            public string m_sUrl;
            public string m_sVersion;
            public int m_nNecessary;
        }

        // the response types of MainWindow.CALLIN_RESPONSE_TYPE
        private const uint c_nRespNotReady = 0;
        private const uint c_nRespNone = 1;
        private const uint c_nRespUpdateDownload = 3;
        private const uint c_nRespNotAvail = 4;

        // the state of the call-in
        private const int c_nCallinFailed = 0;
        private const int c_nCallinDownloading = 1;
        private const int c_nCallinDone = 2;

        private readonly object m_oCallinLock = new object();
        private readonly string m_sCallinResponseFile = Path.Combine(Path.GetTempPath(), "TurboVideoCutterCallin.xml");
        private string m_sCallinUrl = "";
        private int m_nCallinState = c_nCallinFailed;
        private List<CallinUpdate> m_lstCallinUpdates = new List<CallinUpdate>();

        public void InitServerConnect()
        {
            m_sCallinUrl = ReadSetting("CallinUrl");
        }

        // Downloads the server's response into the response file in the background.
        public void InvokeCheckUpdatesCallin()
        {
            string sUrl = m_sCallinUrl;
            lock (m_oCallinLock)
            {
                m_lstCallinUpdates = new List<CallinUpdate>();
                m_nCallinState = sUrl.Length > 0 ? c_nCallinDownloading : c_nCallinFailed;
            }
            if (sUrl.Length == 0)
            {
                return;
            }
            Thread thread = new Thread(delegate() { DownloadCallinResponse(sUrl); });
            thread.IsBackground = true;
            thread.Start();
        }

        // nValid is 0 when there is no call-in URL or the download failed.
        public void GetCallinServerResponse(ref uint nType, ref string sResponseFile, ref int nValid)
        {
            lock (m_oCallinLock)
            {
                sResponseFile = m_sCallinResponseFile;
                if (m_nCallinState == c_nCallinDownloading)
                {
                    nType = c_nRespNotReady;
                    nValid = 1;
                }
                else if (m_nCallinState == c_nCallinDone)
                {
                    nType = m_lstCallinUpdates.Count > 0 ? c_nRespUpdateDownload : c_nRespNone;
                    nValid = 1;
                }
                else
                {
                    nType = c_nRespNotAvail;
                    nValid = 0;
                }
            }
        }

        public void GetCallinUpdatesCount(ref uint nCount)
        {
            lock (m_oCallinLock)
            {
                nCount = (uint)m_lstCallinUpdates.Count;
            }
        }

        public void GetCallinUpdateInfo(uint nIndex, ref uint nType, ref string sUrl, ref string sVersion, ref int nNecessary)
        {
            lock (m_oCallinLock)
            {
                CallinUpdate update = m_lstCallinUpdates[(int)nIndex];
                nType = update.m_nType;
                sUrl = update.m_sUrl;
                sVersion = update.m_sVersion;
                nNecessary = update.m_nNecessary;
            }
        }

        // Where the program writes the list of updates for AppUpdater.
        public void GetUpdateListXml(ref string sPath)
        {
            sPath = Path.Combine(Path.GetTempPath(), "TurboVideoCutterUpdates.xml");
        }

        private void DownloadCallinResponse(string sUrl)
        {
            List<CallinUpdate> lstUpdates = new List<CallinUpdate>();
            bool bOk;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(sUrl, m_sCallinResponseFile);
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(m_sCallinResponseFile);
                foreach (XmlElement element in doc.SelectNodes("/updates/update"))
                {
                    CallinUpdate update = new CallinUpdate();
                    update.m_nType = uint.Parse(element.GetAttribute("type"), CultureInfo.InvariantCulture);
                    update.m_sUrl = element.GetAttribute("url");
                    update.m_sVersion = element.GetAttribute("version");
                    update.m_nNecessary = int.Parse(element.GetAttribute("necessary"), CultureInfo.InvariantCulture);
                    lstUpdates.Add(update);
                }
                bOk = true;
            }
            catch (Exception)
            {
                bOk = false;
            }
            lock (m_oCallinLock)
            {
                if (bOk)
                {
                    m_lstCallinUpdates = lstUpdates;
                }
                m_nCallinState = bOk ? c_nCallinDone : c_nCallinFailed;
            }
        }
    }
}
