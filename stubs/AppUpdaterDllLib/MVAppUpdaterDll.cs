// Stand-in for the maker's COM updater AppUpdaterDllLib: the updater's interface.
// Every call returns nRet 0 on failure (e.g. an unknown task id), else 1.
namespace AppUpdaterDllLib
{
    public interface MVAppUpdaterDll
    {
        // Starts downloading and unpacking the zip archive at sURL in the background; nType is an
        // UPDATE_TASK_TYPE, sExtra the style's name for a style update. The two named events are
        // raised with (task id, error code) when the download and the unpacking end.
        void RunUpdate(string sURL, string sExtra, uint nType, string sDownloadedEvent, string sUnpackedEvent, out int nTaskID, out int nRet);

        // nStage is an UPDATE_TASK_PROGRESS, nStatus an UPDATE_TASK_STATUS, dFraction 0..1 of the stage.
        void GetUpdateProgress(int nTaskID, out uint nStage, out uint nStatus, out double dFraction, out int nRet);

        void AbortUpdate(int nTaskID, out int nRet);

        // Forgets the task and deletes its downloaded file.
        void RemoveUpdate(int nTaskID, out int nRet);
    }
}
