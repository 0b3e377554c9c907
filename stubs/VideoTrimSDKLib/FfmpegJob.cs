// Stand-in for the maker's COM engine VideoTrimSDKLib: one run of ffmpeg (found on PATH),
// which does the engine's video work, with its progress.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace VideoTrimSDKLib
{
    internal class FfmpegJob
    {
        private readonly object m_oLock = new object();
        private Process m_proc;
        private bool m_bKilled;
        private bool m_bFinished;
        private double m_dResult;
        private double m_dTotalSeconds;
        private double m_dDoneSeconds;

        // dTotalSeconds: the length of what ffmpeg writes; 0 takes the input's duration from its log.
        public FfmpegJob(double dTotalSeconds)
        {
            m_dTotalSeconds = dTotalSeconds;
        }

        // True when ffmpeg can be started.
        public static bool CanRun()
        {
            return new FfmpegJob(0).Run("-version");
        }

        // A time in seconds as ffmpeg reads it.
        public static string Seconds(double dSeconds)
        {
            return dSeconds.ToString("0.0######", CultureInfo.InvariantCulture);
        }

        // A path as one argument.
        public static string Quote(string sPath)
        {
            return "\"" + sPath + "\"";
        }

        // Runs ffmpeg with the arguments and waits for it; true when it succeeded.
        public bool Run(string sArgs)
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "ffmpeg";
            proc.StartInfo.Arguments = "-hide_banner -nostdin -y -nostats -progress pipe:1 " + sArgs;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.OutputDataReceived += OnProgressLine;
            proc.ErrorDataReceived += OnLogLine;

            bool bOk = false;
            try
            {
                lock (m_oLock)
                {
                    if (!m_bKilled)
                    {
                        m_proc = proc;
                        proc.Start();
                    }
                }
                if (m_proc != null)
                {
                    proc.BeginOutputReadLine();
                    proc.BeginErrorReadLine();
                    proc.WaitForExit();
                    bOk = proc.ExitCode == 0;
                }
            }
            catch (Exception)
            {
            }
            lock (m_oLock)
            {
                m_proc = null;
                bOk = bOk && !m_bKilled;
            }
            proc.Dispose();
            return bOk;
        }

        // Runs ffmpeg writing sOutput, first under the temporary name sOutput + "1.tmp" in the
        // format of sOutput's extension, renamed when it succeeded; true when it did.
        public bool RunToFile(string sArgs, string sOutput)
        {
            string sTmp = sOutput + "1.tmp";
            string sFormat = Path.GetExtension(sOutput).ToLower() == ".mov" ? "mov" : "mp4";
            bool bOk = Run(sArgs + " -f " + sFormat + " " + Quote(sTmp));
            try
            {
                if (bOk)
                {
                    if (File.Exists(sOutput))
                    {
                        File.Delete(sOutput);
                    }
                    File.Move(sTmp, sOutput);
                }
                else if (File.Exists(sTmp))
                {
                    File.Delete(sTmp);
                }
            }
            catch (Exception)
            {
                bOk = false;
            }
            return bOk;
        }

        // Stops ffmpeg; the run then fails.
        public void Kill()
        {
            lock (m_oLock)
            {
                m_bKilled = true;
                if (m_proc != null)
                {
                    try
                    {
                        m_proc.Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        // The end result that GetProgress answers from now on (100, or an error below 0).
        public void Finish(double dResult)
        {
            lock (m_oLock)
            {
                m_dResult = dResult;
                m_bFinished = true;
            }
        }

        // 0..99 while ffmpeg works, then the result given to Finish.
        public double GetProgress()
        {
            lock (m_oLock)
            {
                if (m_bFinished)
                {
                    return m_dResult;
                }
                if (m_dTotalSeconds <= 0)
                {
                    return 0;
                }
                return Math.Min(99, Math.Max(0, 100 * m_dDoneSeconds / m_dTotalSeconds));
            }
        }

        // "out_time=00:00:05.605306" of -progress: how far the output has come.
        private void OnProgressLine(object sender, DataReceivedEventArgs e)
        {
            TimeSpan ts;
            if (e.Data != null && e.Data.StartsWith("out_time=")
                && TimeSpan.TryParse(e.Data.Substring(9), CultureInfo.InvariantCulture, out ts))
            {
                lock (m_oLock)
                {
                    m_dDoneSeconds = ts.TotalSeconds;
                }
            }
        }

        // "  Duration: 00:00:10.00, start: ..." of the log: the input's length, when not given.
        private void OnLogLine(object sender, DataReceivedEventArgs e)
        {
            TimeSpan ts;
            int nPos = e.Data == null ? -1 : e.Data.IndexOf("Duration: ");
            if (nPos >= 0 && e.Data.Length >= nPos + 21
                && TimeSpan.TryParse(e.Data.Substring(nPos + 10, 11), CultureInfo.InvariantCulture, out ts))
            {
                lock (m_oLock)
                {
                    if (m_dTotalSeconds <= 0)
                    {
                        m_dTotalSeconds = ts.TotalSeconds;
                    }
                }
            }
        }
    }
}
