// Stand-in for the maker's COM engine VideoTrimSDKLib: the key frame grabber and the thumbnail
// (ffmpeg writes them as JPEG images).
using System.IO;
using System.Threading;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private FfmpegJob m_jobIFrameGrabber;

        // nInit: 1 when ffmpeg can be started. sDebugPath is not used.
        public void InitIFrameGrabber(string sDebugPath, ref int nInit)
        {
            nInit = FfmpegJob.CanRun() ? 1 : 0;
        }

        // Writes the key frames of sSource between the in and out point (ticks of 100 ns) into
        // sOutputFolder, as <name of the source>_0001.jpg and on, after the images already there.
        public void BeginIFrameGrabbing(string sOutputFolder, string sSource, double dInTicks, double dOutTicks)
        {
            double dIn = dInTicks / 10000000.0;
            double dOut = dOutTicks / 10000000.0;
            string sName = Path.GetFileNameWithoutExtension(sSource);
            int nStart = 1;
            while (File.Exists(Path.Combine(sOutputFolder, sName + "_" + nStart.ToString("0000") + ".jpg")))
            {
                nStart++;
            }
            string sPattern = Path.Combine(sOutputFolder, sName.Replace("%", "%%") + "_%04d.jpg");
            string sArgs = "-skip_frame nokey -ss " + FfmpegJob.Seconds(dIn) + " -t " + FfmpegJob.Seconds(dOut - dIn)
                + " -i " + FfmpegJob.Quote(sSource) + " -fps_mode vfr -q:v 2 -start_number " + nStart
                + " " + FfmpegJob.Quote(sPattern);

            FfmpegJob job = new FfmpegJob(dOut - dIn);
            m_jobIFrameGrabber = job;
            Thread thread = new Thread(delegate()
            {
                job.Run(sArgs);
                job.Finish(100);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        // 0..100; 100 also when it failed.
        public void GetIFrameGrabbingProgress(ref double dProgress)
        {
            dProgress = m_jobIFrameGrabber == null ? 0 : m_jobIFrameGrabber.GetProgress();
        }

        public void CloseIFrameGrabber()
        {
            m_jobIFrameGrabber = null;
        }

        public void ReleaseIFrameGrabber()
        {
            if (m_jobIFrameGrabber != null)
            {
                m_jobIFrameGrabber.Kill();
            }
            CloseIFrameGrabber();
        }

        // The frame at dSeconds as a JPEG image at sThumbPath. The last two values are not used.
        public void GenerateVideoThumbnail(string sSource, string sThumbPath, double dSeconds, int nPosTop, int nPosLeft)
        {
            new FfmpegJob(0).Run("-ss " + FfmpegJob.Seconds(dSeconds) + " -i " + FfmpegJob.Quote(sSource)
                + " -frames:v 1 -q:v 2 -update 1 -f image2 " + FfmpegJob.Quote(sThumbPath));
        }
    }
}
