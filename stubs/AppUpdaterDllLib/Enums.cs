// Stand-in for the maker's COM updater AppUpdaterDllLib: the kinds, states and stages of an update task.
namespace AppUpdaterDllLib
{
    public enum UPDATE_TASK_TYPE
    {
        UPDATE_TASK_TYPE_RUNTIME = 0,
        UPDATE_TASK_TYPE_STYLE,
    }

    public enum UPDATE_TASK_STATUS
    {
        UPDATE_TASK_STATUS_NONE = 0,
        UPDATE_TASK_STATUS_UNKNOWN,
        UPDATE_TASK_STATUS_ABORTED,
        UPDATE_TASK_STATUS_RUNNING,
        UPDATE_TASK_STATUS_PENDING,
        UPDATE_TASK_STATUS_DONE,
        UPDATE_TASK_STATUS_FAILED,
    }

    public enum UPDATE_TASK_PROGRESS
    {
        UPDATE_TASK_PROGRESS_NONE = 0,
        UPDATE_TASK_PROGRESS_CHECKING,
        UPDATE_TASK_PROGRESS_BUILD_INFO,
        UPDATE_TASK_PROGRESS_DOWNLOADING,
        UPDATE_TASK_PROGRESS_UNZIPPING,
        UPDATE_TASK_PROGRESS_COMPLETED,
    }
}
