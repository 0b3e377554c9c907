// Stand-in for the maker's COM engine VideoTrimSDKLib: the launcher of muvee Reveal, a host
// program that is not here. It writes a project listing the clips and opens it with the shell.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Microsoft.Win32;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private List<string> m_lstRevealClips = new List<string>();
        private int m_nRevealError;

        // 1 when a program is registered for Reveal's project files (.rvl).
        public void IsmuveeRevealInstalled(ref int nInstalled)
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(".rvl"))
            {
                nInstalled = key != null && key.GetValue("") != null ? 1 : 0;
            }
        }

        public void InitMvReveal(ref int nInit)
        {
            m_lstRevealClips.Clear();
            m_nRevealError = 0;
            nInit = 1;
        }

        public void AddVideoFile(string sPath)
        {
            m_lstRevealClips.Add(sPath);
        }

        // <project><clip path="..."/>...</project>; nOk 0 when it could not be written (see GetErrorcode).
        public void WriteProjectFile(string sPath, ref int nOk)
        {
            try
            {
                using (XmlTextWriter writer = new XmlTextWriter(sPath, null))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement("project");
                    foreach (string sClip in m_lstRevealClips)
                    {
                        writer.WriteStartElement("clip");
                        writer.WriteAttributeString("path", sClip);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
                nOk = 1;
            }
            catch (Exception e)
            {
                m_nRevealError = e.HResult;
                nOk = 0;
            }
        }

        public void GetErrorcode(ref int nErrorCode)
        {
            nErrorCode = m_nRevealError;
        }

        public void LaunchProjectFile(string sPath)
        {
            ProcessStartInfo info = new ProcessStartInfo(sPath);
            info.UseShellExecute = true;
            Process.Start(info);
        }

        public void ReleaseMvReveal()
        {
            m_lstRevealClips.Clear();
        }
    }
}
