// Stand-in for the maker's COM engine VideoTrimSDKLib: the export addon manager. The addons are
// listed in ExportAddons.txt beside the program, one a line: the id in hex and the DLL's file name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private const string c_sExportAddonList = "ExportAddons.txt";

        private List<uint> m_lstAddonIds = new List<uint>();
        private List<string> m_lstAddonPaths = new List<string>();

        // sLanguage is not used: the list is the same in every language.
        public void InitExportAddonManager(string sLanguage)
        {
            m_lstAddonIds.Clear();
            m_lstAddonPaths.Clear();
        }

        public void EnumAllExportAddon()
        {
            string sFolder = AppDomain.CurrentDomain.BaseDirectory;
            string sList = Path.Combine(sFolder, c_sExportAddonList);
            if (!File.Exists(sList))
            {
                return;
            }
            foreach (string sLine in File.ReadAllLines(sList))
            {
                string[] asParts = sLine.Trim().Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (asParts.Length < 2 || asParts[0].StartsWith("#"))
                {
                    continue;
                }
                string sId = asParts[0].StartsWith("0x") ? asParts[0].Substring(2) : asParts[0];
                m_lstAddonIds.Add(uint.Parse(sId, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                m_lstAddonPaths.Add(Path.Combine(sFolder, asParts[1].Trim()));
            }
        }

        public void GetExportAddonTabsCount(ref uint nCount)
        {
            nCount = (uint)m_lstAddonIds.Count;
        }

        public void GetAddonIdAt(uint nIndex, ref uint nId)
        {
            nId = m_lstAddonIds[(int)nIndex];
        }

        // The full path of the addon's DLL.
        public void GetExportAddonUIPathAt(uint nIndex, ref string sPath)
        {
            sPath = m_lstAddonPaths[(int)nIndex];
        }
    }
}
