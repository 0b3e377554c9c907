// Stand-in for the maker's COM engine VideoTrimSDKLib: flipping, resizing and cropping a video
// (ffmpeg re-encodes the picture and copies the sound).
using System.Globalization;
using System.Threading;

namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        private FfmpegJob m_jobFlipResCrop;

        // nInit: 1 when ffmpeg can be started. sDebugPath is not used.
        public void InitFlipResCrop(string sDebugPath, ref int nInit)
        {
            nInit = FfmpegJob.CanRun() ? 1 : 0;
        }

        // nAxis: 0 horizontal, 1 vertical, 2 both.
        public void BeginFlipping(string sSource, string sOutput, int nAxis)
        {
            string sFilter = nAxis == 0 ? "hflip" : (nAxis == 1 ? "vflip" : "hflip,vflip");
            StartFilter(sSource, sOutput, sFilter);
        }

        public void BeginResizing(string sSource, string sOutput, double dWidth, double dHeight)
        {
            StartFilter(sSource, sOutput, "scale=" + Pixels(dWidth) + ":" + Pixels(dHeight));
        }

        public void BeginCropping(string sSource, string sOutput, int nX, int nY, double dWidth, double dHeight)
        {
            StartFilter(sSource, sOutput, "crop=" + Pixels(dWidth) + ":" + Pixels(dHeight) + ":" + nX + ":" + nY);
        }

        // 0..100; 100 also when it failed, and then the output does not exist.
        public void GetFlippingProgress(ref double dProgress)
        {
            dProgress = m_jobFlipResCrop == null ? 0 : m_jobFlipResCrop.GetProgress();
        }

        public void CloseFlipResCrop()
        {
            m_jobFlipResCrop = null;
        }

        public void ReleaseFlipResCrop()
        {
            if (m_jobFlipResCrop != null)
            {
                m_jobFlipResCrop.Kill();
            }
            CloseFlipResCrop();
        }

        private static string Pixels(double dValue)
        {
            return ((int)dValue).ToString(CultureInfo.InvariantCulture);
        }

        private void StartFilter(string sSource, string sOutput, string sFilter)
        {
            FfmpegJob job = new FfmpegJob(0);
            m_jobFlipResCrop = job;
            string sArgs = "-i " + FfmpegJob.Quote(sSource) + " -vf " + sFilter + " -c:a copy";
            Thread thread = new Thread(delegate()
            {
                job.RunToFile(sArgs, sOutput);
                job.Finish(100);
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
