// Stand-in for the maker's COM engine VideoTrimSDKLib: the settings, kept under the product's
// key in the current user's registry, and the licence service with its three-day trial.
using System;
using System.Globalization;
using System.Threading;
using Microsoft.Win32;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass : IMVVideoTrimer
    {
        private const string c_sSettingsKey = @"Software\VideoTools\TurboVideoCutter";
        private const string c_sDefaultOemVarId = "00000038";
        private const int c_nTrialDays = 3;

        private bool m_bFullVersion;

        public void GetLastInputFolder(ref string sFolder)
        {
            sFolder = ReadSetting("LastInputFolder");
        }

        public void SetLastInputFolder(string sFolder)
        {
            WriteSetting("LastInputFolder", sFolder);
        }

        public void GetLastStoreFolder(ref string sFolder)
        {
            sFolder = ReadSetting("LastStoreFolder");
        }

        public void SetLastStoreFolder(string sFolder)
        {
            WriteSetting("LastStoreFolder", sFolder);
        }

        public void GetIsLighterUI(ref int nLighter)
        {
            int.TryParse(ReadSetting("IsLighterUI"), out nLighter);
        }

        public void SetIsLighterUI(int nLighter)
        {
            WriteSetting("IsLighterUI", nLighter);
        }

        public void GeMyVideoFolder(ref string sFolder)
        {
            sFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
        }

        public void GetAppLanguage(ref string sLanguage)
        {
            sLanguage = Thread.CurrentThread.CurrentUICulture.Name;
        }

        // The id Windows gave this machine at setup.
        public void GetHardwareID(ref string sHardwareId)
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                object value = key == null ? null : key.GetValue("MachineGuid");
                sHardwareId = value == null ? "" : value.ToString();
            }
        }

        // Eight characters: the OEM id and the variant id, four each.
        public void GetOemVarId(ref string sOemVarId)
        {
            string sSetting = ReadSetting("OemVarId");
            sOemVarId = sSetting.Length == 8 ? sSetting : c_sDefaultOemVarId;
        }

        // 0 full version (only after EnableFullVersionMode in this process), 1 trial, 2 trial expired.
        public void GetAppMode(ref uint nMode)
        {
            if (m_bFullVersion)
            {
                nMode = 0;
            }
            else
            {
                nMode = GetDaysLeft() > 0 ? 1u : 2u;
            }
        }

        public void GetTrialDaysLeft(ref uint nDays)
        {
            nDays = (uint)GetDaysLeft();
        }

        // The user goes on with the trial: it runs on from its first start.
        public void EnableTrialVersionMode()
        {
            DateTime start;
            GetTrialStart(out start);
        }

        // The user has bought the program: full version until the process ends.
        public void EnableFullVersionMode()
        {
            m_bFullVersion = true;
        }

        public void UpdateTrialVersionInfo()
        {
            WriteSetting("LastUse", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        }

        // Days left of the trial: 3 on the day of the first start, 0 from the third day after it.
        private int GetDaysLeft()
        {
            DateTime start;
            if (!GetTrialStart(out start))
            {
                return 0;
            }
            double dDaysUsed = Math.Floor((DateTime.UtcNow - start).TotalDays);
            return (int)Math.Max(0, Math.Min(c_nTrialDays, c_nTrialDays - dDaysUsed));
        }

        // The first start, recorded when it is first asked for; false when the record is not a date
        // or lies in the future (a changed record or clock).
        private bool GetTrialStart(out DateTime start)
        {
            string sStart = ReadSetting("TrialStart");
            if (sStart.Length == 0)
            {
                // used before, but its first start is gone: the trial is over
                if (ReadSetting("LastUse").Length > 0)
                {
                    start = DateTime.MinValue;
                    return false;
                }
                sStart = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
                WriteSetting("TrialStart", sStart);
            }
            return DateTime.TryParse(sStart, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out start)
                && start <= DateTime.UtcNow;
        }

        private static string ReadSetting(string sName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(c_sSettingsKey))
            {
                object value = key == null ? null : key.GetValue(sName);
                return value == null ? "" : value.ToString();
            }
        }

        private static void WriteSetting(string sName, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(c_sSettingsKey))
            {
                key.SetValue(sName, value);
            }
        }
    }
}
