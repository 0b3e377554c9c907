// Stand-in for the maker's COM engine VideoTrimSDKLib: its native and CUDA players, which render
// into a window. There is no renderer here: CheckCuda answers 0, the program then plays through
// its own MediaElement, and these members do nothing and leave the values they are given as they are.
namespace VideoTrimSDKLib
{
    public partial class MVVideoTrimerClass
    {
        public void CheckCuda(ref uint nSupported)
        {
            nSupported = 0;
        }

        public void SetIniFileName(string sPath)
        {
        }

        public void InitMVPlayer(ref int nInit)
        {
        }

        public void InitPlayer(ref int nInit)
        {
        }

        public void LoadMVPlayerVideoFile(string sPath, ref double dDuration, ref int nValid)
        {
        }

        public void LoadVideoFile(string sPath, ref float fDuration, ref int nValid)
        {
        }

        public void CheckMedia(string sPath, ref int nWidth, ref int nHeight, ref double dFrameRate, ref int nVideoPresent)
        {
        }

        public void SetMVPlayerWindowHandle(uint nHandle, int nLeft, int nTop, int nWidth, int nHeight)
        {
        }

        public void SetWindowHandle(uint nHandle)
        {
        }

        public void RefreshMVPlayerVideoWindow()
        {
        }

        public void PlayMVPlayer()
        {
        }

        public void PauseMVPlayer()
        {
        }

        public void StopMVPlayer()
        {
        }

        public void SeekMVPlayerToPos(ulong uPos)
        {
        }

        public void GetMVPlayerPosition(ref double dSeconds)
        {
        }

        public void GetMVPlayerVideoDuration(ref double dSeconds)
        {
        }

        public void SetMVPlayerVolume(double dVolume)
        {
        }

        public void ReleaseMVPlayer()
        {
        }

        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public void Seek(float fSeconds)
        {
        }

        public void GetPosition(ref float fSeconds)
        {
        }

        public void ReleasePlayer()
        {
        }
    }
}
