// Stand-in for the maker's COM engine VideoTrimSDKLib: the interface that the dialogs
// cast the engine to.
namespace VideoTrimSDKLib
{
    public interface IMVVideoTrimer
    {
        void GetOemVarId(ref string sOemVarId);
        void GetAppLanguage(ref string sLanguage);
        void GetHardwareID(ref string sHardwareId);
        void EnableTrialVersionMode();
        void EnableFullVersionMode();
    }
}
