// Stand-in for the maker's COM updater AppUpdaterDllLib: one update task. It downloads a zip
// archive (WebClient, whose events come on the thread that starts it: the UI thread), then
// unpacks it on a pool thread into its folder, overwriting the files there.
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Threading;
using Toolbox;

namespace AppUpdaterDllLib
{
    internal class UpdateTask
    {
        private const int ERR_NONE = 0;
        private const int ERR_FAILED = 1;

        private readonly object m_lock = new object();
        private readonly int m_nID;
        private readonly string m_sFolder;
        private readonly string m_sDownloadedEvent;
        private readonly string m_sUnpackedEvent;
        private readonly string m_sZipFile;
        private readonly WebClient m_client = new WebClient();
        private volatile bool m_bAborted = false;
        private UPDATE_TASK_PROGRESS m_stage = UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_DOWNLOADING;
        private UPDATE_TASK_STATUS m_status = UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_RUNNING;
        private double m_dFraction = 0;

        public UpdateTask(int nID, string sFolder, string sDownloadedEvent, string sUnpackedEvent)
        {
            m_nID = nID;
            m_sFolder = sFolder;
            m_sDownloadedEvent = sDownloadedEvent;
            m_sUnpackedEvent = sUnpackedEvent;
            m_sZipFile = Path.GetTempFileName();
        }

        public void Start(Uri uri)
        {
            m_client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(OnDownloadProgressChanged);
            m_client.DownloadFileCompleted += new AsyncCompletedEventHandler(OnDownloadFileCompleted);
            m_client.DownloadFileAsync(uri, m_sZipFile);
        }

        public void GetProgress(out uint nStage, out uint nStatus, out double dFraction)
        {
            lock (m_lock)
            {
                nStage = (uint)m_stage;
                nStatus = (uint)m_status;
                dFraction = m_dFraction;
            }
        }

        // Cancels the download, or stops the unpacking before its next file; an ended task stays as it is.
        public void Abort()
        {
            lock (m_lock)
            {
                if (m_status != UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_RUNNING)
                {
                    return;
                }
                m_status = UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_ABORTED;
            }
            m_bAborted = true;
            m_client.CancelAsync();
        }

        public void Remove()
        {
            m_client.Dispose();
            DeleteZip();
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            lock (m_lock)
            {
                m_dFraction = e.ProgressPercentage / 100.0;
            }
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                if (e.Error != null)
                {
                    Utils.MVLOG("Update task " + m_nID + ": download failed: " + e.Error.Message);
                }
                DeleteZip();
                EndTask(UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_FAILED);
                NativeCallback.EventMgr.GetInstance().Raise(m_sDownloadedEvent, m_nID, ERR_FAILED);
                return;
            }
            lock (m_lock)
            {
                m_stage = UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_UNZIPPING;
                m_dFraction = 0;
            }
            NativeCallback.EventMgr.GetInstance().Raise(m_sDownloadedEvent, m_nID, ERR_NONE);
            ThreadPool.QueueUserWorkItem(new WaitCallback(Unpack));
        }

        // On a pool thread: extracts every entry of the archive into the task's folder.
        private void Unpack(object state)
        {
            bool bUnpacked = false;
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(m_sZipFile))
                {
                    int nCount = archive.Entries.Count;
                    for (int i = 0; i < nCount && !m_bAborted; i++)
                    {
                        ZipArchiveEntry entry = archive.Entries[i];
                        string sPath = Path.Combine(m_sFolder, entry.FullName);
                        Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                        // an entry without a name is a folder
                        if (entry.Name.Length > 0)
                        {
                            entry.ExtractToFile(sPath, true);
                        }
                        lock (m_lock)
                        {
                            m_dFraction = (double)(i + 1) / nCount;
                        }
                    }
                }
                bUnpacked = !m_bAborted;
            }
            catch (Exception e)
            {
                Utils.MVLOG("Update task " + m_nID + ": unpacking failed: " + e.Message);
            }
            if (bUnpacked)
            {
                lock (m_lock)
                {
                    m_stage = UPDATE_TASK_PROGRESS.UPDATE_TASK_PROGRESS_COMPLETED;
                    m_status = UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_DONE;
                    m_dFraction = 1;
                }
            }
            else
            {
                DeleteZip();
                EndTask(UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_FAILED);
            }
            NativeCallback.EventMgr.GetInstance().Raise(m_sUnpackedEvent, m_nID, bUnpacked ? ERR_NONE : ERR_FAILED);
        }

        // Ends the task with nStatus, unless it was aborted.
        private void EndTask(UPDATE_TASK_STATUS nStatus)
        {
            lock (m_lock)
            {
                if (m_status != UPDATE_TASK_STATUS.UPDATE_TASK_STATUS_ABORTED)
                {
                    m_status = nStatus;
                }
            }
        }

        private void DeleteZip()
        {
            try
            {
                File.Delete(m_sZipFile);
            }
            catch (IOException e)
            {
                Utils.MVLOG("Update task " + m_nID + ": cannot delete " + m_sZipFile + ": " + e.Message);
            }
        }
    }
}
