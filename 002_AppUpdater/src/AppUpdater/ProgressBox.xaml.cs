/*
 * Runs a list of update tasks one at a time through a native updater object, driven by a 300 ms
 * DispatcherTimer. Each tick stops the timer and does one step of a two-state machine: start the
 * next task, or poll the running one for stage, status and fraction done. It then updates the
 * label and bar and restarts the timer unless the run ended. UpdateProgressEnded stops polling,
 * reports failures and closes the window. _nUpdatesTotal stays non-zero during a run and blocks
 * closing until then. A failed runtime task ends the run, while a failed style task is counted and
 * the next task starts.
 */
using System;
using System.Windows;
using Toolbox;
using System.Net.NetworkInformation;
using AppUpdaterDllLib;
using System.Windows.Threading;
using System.Collections;
using AppUpdater.Properties;

namespace AppUpdater
{
    public partial class ProgressBox : Dialog
    {
        /// <summary>
        /// GET_NEXT_TASK starts the task at the next index; GET_TASK_PROGRESS polls the last
        /// started task until it reports done, failed or aborted.
        /// </summary>
        enum UPDATETASK_TIMER_STATE
        {
            GET_NEXT_TASK = 0,
            GET_TASK_PROGRESS,
        }
        /// <summary>
        /// Set by the Cancel button; the tick acts on it only while a task ID is current.
        /// </summary>
        bool                    _isCancelled        = false;
        /// <summary>
        /// Guards the event subscriptions so that a second StartUpdate does not observe the same
        /// events twice.
        /// </summary>
        bool                    _bObserveUpdateCallbacks = false;
        /// <summary>
        /// Index of the current task; -1 before the first, so the first increment gives 0.
        /// </summary>
        int _nUpdateCounter = 0;
        /// <summary>
        /// Task count for the run. Non-zero means a run is active and Closing is cancelled; 0
        /// signals that the run has ended.
        /// </summary>
        int _nUpdatesTotal = 0;
        int _nUpdateFailed = 0;
        /// <summary>
        /// Created in RunTimerForUpdateProgress. Being static, it is one shared instance that each
        /// new run replaces.
        /// </summary>
        public static MVAppUpdaterDll _mvAppUpdater;
        UPDATETASK_TIMER_STATE  _timerUpdatesState  = UPDATETASK_TIMER_STATE.GET_NEXT_TASK;
        DispatcherTimer _timerUpdatesProg = null;
        ArrayList _pendingUpdates = new ArrayList();
        /// <summary>
        /// ID that RunUpdate returned for the current task, or -1 when there is none; it is used to
        /// poll, abort, remove and mark the task.
        /// </summary>
        int         _curUpdateTaskID = -1;
        /// <summary>
        /// UPDATE_TASK_TYPE of the current task as an int, or -1 when there is none. It picks the
        /// label wording and decides whether a failure ends the run.
        /// </summary>
        int         _curUpdateTaskType = -1;
        public bool IsCancelled
        {
            get { return _isCancelled; }
            set { _isCancelled = value; }
        }

        public ProgressBox()
        {
            InitializeComponent();
        }
        public ProgressBox(ArrayList updates)
        {
            InitializeComponent();
            lblBlocking.Content = AppUpdater.Properties.Resources.MVInstallingUpdatesTitle;
            prgbarBlocking.Value = 0.0f;
            // Keeps the caller's list object, not a copy, so completion flags set here show up in
            // that same list.
            _pendingUpdates = updates;
        }

        private void ProgressBox_Loaded(object sender, RoutedEventArgs e)
        {
            StartUpdate();
        }
        void SetProgressLabel(string sProgress)
        {
            lblBlocking.Content = sProgress;
        }
        void SetProgressBarValue(double dProgress)
        {
            prgbarBlocking.Value = dProgress;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _isCancelled = true;
        }

        //Close windows
        void ProgressBox_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every path here that closes the window on purpose zeroes _nUpdatesTotal first, so
            // only a user close during a run is blocked.
            if (_nUpdatesTotal != 0)
            {
                e.Cancel = true;
            }
        }

        void StartUpdate()
        {
            //only observing try to observe main window callback for the first time
            if (_bObserveUpdateCallbacks == false)
            {
                NativeCallback.EventMgr eventMgr = NativeCallback.EventMgr.GetInstance();
                eventMgr.Observe<int, int>("UpdateDownloaded", OnUpdateDownloadedCB, Dispatcher);
                eventMgr.Observe<int, int>("UpdateUnpacked", OnUpdateUnpackedCB, Dispatcher);
                _bObserveUpdateCallbacks = true;
            }
            _curUpdateTaskID = -1;
            _curUpdateTaskType = -1;
            // -1 so that the first increment in UpdateNextTask selects index 0.
            _nUpdateCounter = -1;
            _nUpdateFailed = 0;
            // With an empty list, total is 0 and the else branch closes at once without starting
            // the timer.
            _nUpdatesTotal = _pendingUpdates.Count;
            _timerUpdatesState = UPDATETASK_TIMER_STATE.GET_NEXT_TASK;

            // Run timer for download progress checking
            if (0 < _nUpdatesTotal)
            {
                RunTimerForUpdateProgress();
            }
            else
            {
                Close();
            }
        }
        private void RunTimerForUpdateProgress()
        {
            // Run timer for checking
            if (null == _timerUpdatesProg)
            {
                _timerUpdatesProg = new DispatcherTimer();
                // Removing before adding leaves the handler attached exactly once.
                _timerUpdatesProg.Tick -= new EventHandler(timerForUpdateProgress_Tick);
                _timerUpdatesProg.Tick += new EventHandler(timerForUpdateProgress_Tick);
                // Because each tick stops the timer and restarts it at its end, the 300 ms run
                // from the end of one tick to the next.
                _timerUpdatesProg.Interval = new TimeSpan(0, 0, 0, 0, 300);
            }
            else
            {
                _timerUpdatesProg.Stop();
            }
            _mvAppUpdater = new MVAppUpdaterDllClass();
            if (null == _mvAppUpdater)
            {
                Utils.MVLOG("Cannot instantiate MVAppUpdaterDll");
                // Zeroed before Close so that the Closing handler does not cancel it.
                _nUpdatesTotal = 0;
                Close();
            }
            else
            {
                _timerUpdatesProg.Start();
            }
        }

        private void timerForUpdateProgress_Tick(object sender, EventArgs e)
        {
            // Stopping first keeps ticks from overlapping while native calls run; every path below
            // either restarts the timer or ends the run.
            _timerUpdatesProg.Stop();
            int retVal = 0;
            // The counter runs from -1 to total-1; once it passes the last task, or after the run
            // ended, the else branch ends it.
            if (0 < _nUpdatesTotal && _nUpdateCounter < _nUpdatesTotal)
            {
                // user cancelled, abort update task
                if (IsCancelled && _curUpdateTaskID != -1)
                {
                    // Cancel needs a task ID. If Cancel is pressed before the first task starts,
                    // that task still starts and is aborted on the following tick.
                    _mvAppUpdater.AbortUpdate(_curUpdateTaskID, out retVal);
                    UpdateProgressEnded();
                    return;
                }

                uint nTaskStatus = (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_NONE;
                // With these defaults a just-started task keeps status NONE and falls into the
                // display case below. It shows 0% under the generic stage text, because COMPLETED
                // is not one of the named stages.
                uint nTaskProgress = (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_COMPLETED;
                double dTaskCompleted = 0;
                switch (_timerUpdatesState)
                {
                    case UPDATETASK_TIMER_STATE.GET_NEXT_TASK:
                        if (UpdateNextTask())
                        {
                            if (0 == _nUpdatesTotal)
                            {
                                // no task was left: UpdateNextTask ended the updates
                                return;
                            }
                            // check for task progress
                            _timerUpdatesState = UPDATETASK_TIMER_STATE.GET_TASK_PROGRESS;
                        }
                        else
                        {
                            // A task that could not start is handled like one that failed while
                            // running.
                            nTaskStatus = (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_FAILED;
                        }
                        break;
                    case UPDATETASK_TIMER_STATE.GET_TASK_PROGRESS:
                        _mvAppUpdater.GetUpdateProgress(_curUpdateTaskID, out nTaskProgress, out nTaskStatus, out dTaskCompleted, out retVal);
                        // Check if task is failed
                        if (0 == retVal)
                        {
                            // A zero retVal means the call itself failed, and that is treated as a
                            // failed task.
                            nTaskStatus = (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_FAILED;
                        }
                        break;
                }
                // display update progress
                switch (nTaskStatus)
                {
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_UNKNOWN:
                        // An unknown status is logged and moves on to the next task, without
                        // counting a failure or removing the task.
                        Utils.MVLOG("Unknown UPDATE_TASK_STATUS!");
                        break;
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_ABORTED:
                        // An aborted task, whether from the cancel path or reported by the
                        // updater, ends the whole run.
                        UpdateProgressEnded();
                        return;
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_NONE:
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_RUNNING:
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_PENDING:
                        {
                            String sFormattedProgress = GetUpdateStageLabel(nTaskProgress, _nUpdateCounter + 1, _nUpdatesTotal);
                            // dTaskCompleted is used as a fraction: 0.427 gives 42% after
                            // truncation, and the same value goes to the bar.
                            sFormattedProgress += (Int32)(dTaskCompleted * 100) + "%";
                            SetProgressLabel(sFormattedProgress);
                            SetProgressBarValue(dTaskCompleted);
                        }
                        // keep polling the current task
                        _timerUpdatesProg.Start();
                        return;
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_DONE:
                    case (uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_FAILED:
                        {
                            // The final label uses the generic stage text with an empty type name,
                            // then appends the okay or failed text.
                            String sFormattedProgress = AppUpdater.Properties.Resources.MVUpdatesStageGenericFormat(_nUpdateCounter + 1, _nUpdatesTotal, String.Empty);
                            if ((uint)AppUpdaterDllLib.UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_DONE == nTaskStatus)
                            {
                                sFormattedProgress += AppUpdater.Properties.Resources.MVUpdatesStageOkay;
                                TaskCompleteSuccess();
                            }
                            else
                            {
                                _nUpdateFailed++;
                                // if this update is runtime update, bump out the process
                                if (_curUpdateTaskType == (int)AppUpdaterDllLib.UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_RUNTIME)
                                {
                                    // A runtime failure skips RemoveUpdate and the label and goes
                                    // straight to the end-of-run report.
                                    UpdateProgressEnded();
                                    return;
                                }
                                sFormattedProgress += AppUpdater.Properties.Resources.MVUpdatesStageFailed;
                            }
                            // remove task on done/failure
                            _mvAppUpdater.RemoveUpdate(_curUpdateTaskID, out retVal);
                            SetProgressLabel(sFormattedProgress);
                            SetProgressBarValue(1.0f);
                        }
                        break;
                }
                // Back to GET_NEXT_TASK so that the next tick starts the following task.
                _timerUpdatesState = UPDATETASK_TIMER_STATE.GET_NEXT_TASK;
                _timerUpdatesProg.Start();
            }
            else
            {
                UpdateProgressEnded();
            }
        }
        /// <summary>
        /// Builds the stage text from the current task's type name and the updater's stage. NONE,
        /// CHECKING and BUILD_INFO use the prepare text, DOWNLOADING the download text, UNZIPPING
        /// the install text, and anything else the generic text. nCounter is 1-based: the first of
        /// three tasks passes 1 and 3.
        /// </summary>
        private String GetUpdateStageLabel(uint nStage, int nCounter, int nTotal)
        {
            // label
            String sTaskType = String.Empty;
            // A type that is neither style nor runtime leaves the type name empty.
            if (_curUpdateTaskType == (int)AppUpdaterDllLib.UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_STYLE)
            {
                sTaskType = AppUpdater.Properties.Resources.MVUpdatesTypeStyle;
            }
            else if (_curUpdateTaskType == (int)AppUpdaterDllLib.UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_RUNTIME)
            {
                sTaskType = AppUpdater.Properties.Resources.MVUpdatesTypeRuntime;
            }
            switch (nStage)
            {
                case (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_NONE:
                case (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_CHECKING:
                case (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_BUILD_INFO:
                    return AppUpdater.Properties.Resources.MVUpdatesStagePrepareFormat(nCounter, nTotal, sTaskType);
                case (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_DOWNLOADING:
                    return AppUpdater.Properties.Resources.MVUpdatesStageDownloadFormat(nCounter, nTotal, sTaskType);
                case (uint)AppUpdaterDllLib.UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_UNZIPPING:
                    return AppUpdater.Properties.Resources.MVUpdatesStageInstallFormat(nCounter, nTotal, sTaskType);
                default:
                    return AppUpdater.Properties.Resources.MVUpdatesStageGenericFormat(nCounter, nTotal, sTaskType);

            }
        }

        /// <summary>
        /// The ArrayList holds boxed copies, so each matching struct is changed and stored back;
        /// changing only the local copy would leave the list untouched. Every entry whose nID
        /// matches is marked.
        /// </summary>
        private void TaskCompleteSuccess()
        {
            int count = _pendingUpdates.Count;
            for (int i = 0; i < count; ++i)
            {
                App.UPDATE_TASK task = (App.UPDATE_TASK)_pendingUpdates[i];
                if (_curUpdateTaskID == task.nID)
                {
                    task.bCompleted = true;
                    _pendingUpdates[i] = task;
                }
            }
        }

        #region function to update download.
        private int LocatePendingUpdateIndex()
        {
            // The counter is used directly as the list index; an out-of-range counter gives -1.
            if (_nUpdateCounter < 0 || _nUpdateCounter >= _pendingUpdates.Count)
            {
                return -1;
            }
            return _nUpdateCounter;
        }
        /// <summary>
        /// Advances the counter, starts that task through the native updater, and saves its ID and
        /// type as current. Returns false only for a bad index or a RunUpdate failure. Past the
        /// last task it ends the run and returns true; the tick detects this by _nUpdatesTotal
        /// being 0.
        /// </summary>
        private bool UpdateNextTask()
        {
            // get next URL to update
            _nUpdateCounter++;
            if (_nUpdateCounter >= 0 && _nUpdateCounter < _nUpdatesTotal)
            {
                int nIndex = LocatePendingUpdateIndex();
                if (-1 == nIndex)
                {
                    Utils.MVLOG("Invalid update index reference");
                    return false;
                }

                //	Run update
                App.UPDATE_TASK task = (App.UPDATE_TASK)_pendingUpdates[nIndex];
                int retVal = 0;
                // RunUpdate writes the new ID into the local copy, which goes back to the list
                // only on success.
                _mvAppUpdater.RunUpdate(task.sURL, task.sExtra, task.nType, "UpdateDownloaded", "UpdateUnpacked", out task.nID, out retVal);
                // The ID becomes current before retVal is checked, so a task that failed to start
                // is the one the tick's failure branch removes.
                _curUpdateTaskID = task.nID;
                _curUpdateTaskType = (int)task.nType;
                if (0 == retVal)
                {
                    Utils.MVLOG("Fail to run update");
                    return false;
                }
                Utils.MVLOG("updating from url:" + task.sURL);
                _pendingUpdates[nIndex] = task;
            }
            else
            {
                UpdateProgressEnded();
            }
            return true;
        }
        /// <summary>
        /// Ends the run from any path. It stops polling and clears the counters and current task;
        /// zeroing _nUpdatesTotal lets Closing pass. It reports any failures, then closes, which
        /// lets ShowDialog in App.ProceedUpdate return.
        /// </summary>
        private void UpdateProgressEnded()
        {
            if (null != _timerUpdatesProg)
            {
                _timerUpdatesProg.Stop();
            }
            _nUpdateCounter = 0;
            _nUpdatesTotal = 0;
            _curUpdateTaskID = -1;
            _curUpdateTaskType = -1;

            if (_nUpdateFailed > 0)
            {
                // check for network connection
                if (NetworkInterface.GetIsNetworkAvailable() == false)
                {
                    // With no network available, the user sees the no-connection message instead
                    // of the failure count.
                    System.Windows.Forms.MessageBox.Show(AppUpdater.Properties.Resources.NoInternetConn, AppUpdater.Properties.Resources.MVInstallingUpdatesTitle);
                }
                else
                {
                    // The message carries the number of failed tasks.
                    String sFormattedProgress = AppUpdater.Properties.Resources.MVUpdatesInformFailureFormat(_nUpdateFailed);
                    System.Windows.Forms.MessageBox.Show(sFormattedProgress, AppUpdater.Properties.Resources.MVInstallingUpdatesTitle);
                }
            }
            Close();
        }
        #endregion//function to update download.
        #region callback
        void OnUpdateDownloadedCB(int nID, int nErr)
        {
            // Both callbacks only log the task ID and error code; progress is tracked by polling
            // in the tick.
            Utils.MVLOG("OnUpdateDownloadedCB for task=" + nID.ToString() + ", nErr=" + nErr.ToString());
        }
        void OnUpdateUnpackedCB(int nID, int nErr)
        {
            Utils.MVLOG("OnUpdateUnpackedCB for task=" + nID.ToString() + ", nErr=" + nErr.ToString());
        }
        #endregion
    }
}
