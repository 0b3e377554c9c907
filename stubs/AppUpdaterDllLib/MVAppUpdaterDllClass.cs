// Stand-in for the maker's COM updater AppUpdaterDllLib: the updater, which keeps the update
// tasks by id. It is called on the program's UI thread.
using System;
using System.Collections.Generic;
using System.IO;

namespace AppUpdaterDllLib
{
    public class MVAppUpdaterDllClass : MVAppUpdaterDll
    {
        private readonly Dictionary<int, UpdateTask> m_tasks = new Dictionary<int, UpdateTask>();
        private int m_nLastTaskID = 0;

        public void RunUpdate(string sURL, string sExtra, uint nType, string sDownloadedEvent, string sUnpackedEvent, out int nTaskID, out int nRet)
        {
            nTaskID = 0;
            nRet = 0;
            Uri uri;
            if (!Uri.TryCreate(sURL, UriKind.Absolute, out uri))
            {
                return;
            }

            // a runtime update goes into the program's folder, a style update into the style's folder beneath it
            string sFolder = AppDomain.CurrentDomain.BaseDirectory;
            if (nType == (uint)UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_STYLE)
            {
                sFolder = Path.Combine(sFolder, sExtra);
            }
            m_nLastTaskID++;
            UpdateTask task = new UpdateTask(m_nLastTaskID, sFolder, sDownloadedEvent, sUnpackedEvent);
            m_tasks.Add(m_nLastTaskID, task);
            task.Start(uri);
            nTaskID = m_nLastTaskID;
            nRet = 1;
        }

        public void GetUpdateProgress(int nTaskID, out uint nStage, out uint nStatus, out double dFraction, out int nRet)
        {
            nStage = (uint)UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_NONE;
            nStatus = (uint)UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_NONE;
            dFraction = 0;
            nRet = 0;
            UpdateTask task;
            if (m_tasks.TryGetValue(nTaskID, out task))
            {
                task.GetProgress(out nStage, out nStatus, out dFraction);
                nRet = 1;
            }
        }

        public void AbortUpdate(int nTaskID, out int nRet)
        {
            nRet = 0;
            UpdateTask task;
            if (m_tasks.TryGetValue(nTaskID, out task))
            {
                task.Abort();
                nRet = 1;
            }
        }

        public void RemoveUpdate(int nTaskID, out int nRet)
        {
            nRet = 0;
            UpdateTask task;
            if (m_tasks.TryGetValue(nTaskID, out task))
            {
                m_tasks.Remove(nTaskID);
                task.Remove();
                nRet = 1;
            }
        }
    }
}
