// Stand-in for the maker's COM engine VideoTrimSDKLib: the joiner, which cuts segments out of
// videos and joins them into one file without re-encoding (ffmpeg, -c copy).
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private class JoinSegment
        {
            public string m_sPath;
            public double m_dStart;     // In sec
            public double m_dEnd;       // In sec
        }

        private List<JoinSegment> m_lstSegments = new List<JoinSegment>();
        private FfmpegJob m_jobJoin;

        public void Init()
        {
            CloseJoiner();
        }

        // A segment of a video, times in ticks of 100 ns.
        public void AddVideoSource(string sPath, ulong uStart, ulong uEnd)
        {
            JoinSegment segment = new JoinSegment();
            segment.m_sPath = sPath;
            segment.m_dStart = uStart / 10000000.0;
            segment.m_dEnd = uEnd / 10000000.0;
            m_lstSegments.Add(segment);
        }

        // Joins the segments into sOutput in the background; see GetTrimmingProgress.
        public void StartJoinProcess(string sOutput)
        {
            JoinSegment[] aSegments = m_lstSegments.ToArray();
            FfmpegJob job = new FfmpegJob(GetTotalSeconds(aSegments));
            m_jobJoin = job;
            Thread thread = new Thread(delegate() { RunJoin(job, aSegments, sOutput); });
            thread.IsBackground = true;
            thread.Start();
        }

        // Joins the segments into sOutput and returns when done.
        public void Join(string sOutput)
        {
            JoinSegment[] aSegments = m_lstSegments.ToArray();
            m_jobJoin = new FfmpegJob(GetTotalSeconds(aSegments));
            RunJoin(m_jobJoin, aSegments, sOutput);
        }

        // 0..100 while joining and when done, -1 when the output could not be written, -2 when a source is missing.
        public void GetTrimmingProgress(ref double dProgress)
        {
            dProgress = m_jobJoin == null ? 0 : m_jobJoin.GetProgress();
        }

        public void AbortTrimming()
        {
            if (m_jobJoin != null)
            {
                m_jobJoin.Kill();
            }
        }

        public void CloseJoiner()
        {
            m_lstSegments.Clear();
            m_jobJoin = null;
        }

        public void ReleaseJoiner()
        {
            AbortTrimming();
            CloseJoiner();
        }

        private static double GetTotalSeconds(JoinSegment[] aSegments)
        {
            double dTotal = 0;
            foreach (JoinSegment segment in aSegments)
            {
                dTotal += segment.m_dEnd - segment.m_dStart;
            }
            return dTotal;
        }

        private static void RunJoin(FfmpegJob job, JoinSegment[] aSegments, string sOutput)
        {
            foreach (JoinSegment segment in aSegments)
            {
                if (!File.Exists(segment.m_sPath))
                {
                    job.Finish(-2);
                    return;
                }
            }

            // each segment cut into a temporary file whose times start at 0, then those files joined
            // whole: in and out points of the concat demuxer overlap the segments at each seam
            List<string> lstTempFiles = new List<string>();
            StringBuilder sbList = new StringBuilder("ffconcat version 1.0\n");
            bool bOk = true;
            foreach (JoinSegment segment in aSegments)
            {
                string sSegmentFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + Path.GetExtension(sOutput));
                lstTempFiles.Add(sSegmentFile);
                bOk = bOk && job.RunToFile("-ss " + FfmpegJob.Seconds(segment.m_dStart) + " -to " + FfmpegJob.Seconds(segment.m_dEnd)
                    + " -i " + FfmpegJob.Quote(segment.m_sPath) + " -c copy -avoid_negative_ts make_zero", sSegmentFile);
                sbList.Append("file '" + sSegmentFile.Replace("'", "'\\''") + "'\n");
            }
            string sListFile = Path.GetTempFileName();
            lstTempFiles.Add(sListFile);
            File.WriteAllText(sListFile, sbList.ToString());

            bOk = bOk && job.RunToFile("-f concat -safe 0 -i " + FfmpegJob.Quote(sListFile) + " -c copy", sOutput);
            foreach (string sTempFile in lstTempFiles)
            {
                File.Delete(sTempFile);
            }
            job.Finish(bOk ? 100 : -1);
        }
    }
}
