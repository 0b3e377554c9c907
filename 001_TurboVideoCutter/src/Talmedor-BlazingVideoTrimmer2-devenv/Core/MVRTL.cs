using System;
using System.Diagnostics;
using VideoTrimSDKLib;

namespace VideoTrimWpf
{
    // The program's runtime: the video engine that every window uses, and small helpers.
    public class MVRTL
    {
        public static MVVideoTrimerClass m_trimerEngine = new MVVideoTrimerClass();

        public static bool StringContain(string sSource, string sValue, StringComparison comparison)
        {
            return sSource.IndexOf(sValue, comparison) >= 0;
        }

        // Opens the url with the program the shell has for it (the browser for a web page).
        public static void SHExecOpen(string sUrl)
        {
            ProcessStartInfo info = new ProcessStartInfo(sUrl);
            info.UseShellExecute = true;
            Process.Start(info);
        }
    }
}
