/*
 * Hosts a sharing or DVD-burn add-on that is loaded at run time from a DLL and is driven only
 * through reflection. The caller sets the tab DLL path, the burn flag and the video source, then
 * calls LoadTab. LoadTab creates the first exported type that has an IsTabClass method, shows it
 * in the content presenter and hands this dialog to it. On Loaded, the window fills the clip
 * preview and pushes the OEM and variant ids, the trimmer flag, the product name and the clip
 * length into the add-on. Save first asks the add-on's CheckBeforeStartSave, then either queues
 * the owning MainWindow's videos for burning or hands over the owner's output file.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Toolbox;
using System.Windows.Media.Imaging;
using System.Reflection;
using VideoTrimSDKLib;

namespace VideoTrimWpf
{
    public partial class ShareWindow : Dialog
    {
        /// <summary>
        /// Lower-cased path of the add-on assembly. LoadTab reads its Length, so SetTabDllPath must
        /// run before LoadTab.
        /// </summary>
        private string _tabDllPath;
        /// <summary>
        /// Instance of the add-on's tab type, created by LoadTab. Every *ToTab helper and both
        /// export paths look up their target methods on it by name, and each does nothing while it
        /// is null.
        /// </summary>
        private object _objAddon;
        /// <summary>
        /// Read in btnSave_Click to choose between burning every queued video and exporting the
        /// owner's current output file.
        /// </summary>
        private bool _bIsBurnToDVD;
        /// <summary>
        /// Clip whose thumbnail, title, duration and in/out points are shown and sent to the add-on
        /// on Loaded.
        /// </summary>
        private VideoSource _videoSource;

        public ShareWindow() : base()
        {
            InitializeComponent();
        }

        public void SetIsBurnToDVD(bool bIsBurnToDVD)
        {
            _bIsBurnToDVD = bIsBurnToDVD;
        }
        public void SetTabDllPath(string sPath)
        {
            // Stored lower-cased; a null argument throws NullReferenceException here.
            _tabDllPath = sPath.ToLower();
        }

        public void SetVideoSource(VideoSource vs)
        {
            _videoSource = vs;
        }

        /// <summary>
        /// Loads an image from a path or URI. If the URI is malformed or loading fails, the
        /// exception text is shown in a message box and the partly initialised bitmap is still
        /// returned instead of throwing.
        /// </summary>
        private BitmapImage CreateBitmap(string sPath)
        {
            BitmapImage ret = new BitmapImage();
            try
            {
                ret.BeginInit();
                ret.UriSource = new Uri(sPath);
                ret.EndInit();
            }
            catch (Exception e)
            {
                HyperlinkMessageBox dlg = new HyperlinkMessageBox(e.ToString());
                dlg.ShowDialog();
            }

            return ret;
        }

        /// <summary>
        /// The add-on setters below reach the add-on only if LoadTab has already created it,
        /// because each one returns silently while _objAddon is null.
        /// </summary>
        private void MVShareWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_videoSource != null)
            {
                imgClip.Source = CreateBitmap(_videoSource.ThumbPath);
                tbxTitle.Text = _videoSource.Title;
                tbkDuration.Text = _videoSource.VideoDuration; 
            }

            // set oemid and varid to addon
            string start_oemid = "0000";
            string start_varid = "0039";
            string ver = null;
            VideoTrimSDKLib.IMVVideoTrimer trimer = (VideoTrimSDKLib.IMVVideoTrimer)MVRTL.m_trimerEngine;
            // The engine fills ver with one combined id. Its first four characters become the OEM
            // id and everything after them the variant id, so an eight-character id splits 4 + 4.
            trimer.GetOemVarId(ref ver);
            start_oemid = ver.Substring(0, 4);
            start_varid = ver.Substring(4);
            SetOemVarIdToTab(start_oemid, start_varid);
            // set flag that it's trimmer app to addon
            SetTrimmerFlagToTab(true);
            // set product name to addon
            SetProductNameToTab(VideoTrimWpf.Properties.Resources.MVAppTitle);

            // set some parameters
            double DurationSeconds = _videoSource.OutPointSeconds - _videoSource.InPointSeconds;
            // Trimmed length is out point minus in point, in seconds: in 12.5 and out 72.5 give
            // 60. One clip is shared, so this value is sent as both the longest and the total
            // length, with a count of 1 and the title as the only name.
            SetLongestTalmedorInfoToTab((float)DurationSeconds);
            System.Collections.ArrayList arr = new System.Collections.ArrayList();
            arr.Add(_videoSource.Title);
            SetTotalTalmedorInfoToTab((float)DurationSeconds, 1, arr);

            // set button font to small for Japanese
            string sLanguage = string.Empty;
            trimer.GetAppLanguage(ref sLanguage);
            // A prefix match, so any language code beginning with "ja", such as "ja-JP", gets the
            // smaller Save font.
            if (sLanguage.StartsWith("ja"))
            {
                btnSave.FontSize = 10;
            }
        }

        /// <summary>
        /// Loads the add-on assembly from _tabDllPath and instantiates the first exported type that
        /// declares a public IsTabClass method. An empty path, a load failure or no matching type
        /// is reported in a message box and logged.
        /// </summary>
        public void LoadTab()
        {
            Utils.MVLOG("LoadTab");
            // An empty path means there is nothing to load, so the user is told and the method
            // returns.
            if (0 >= _tabDllPath.Length)
            {
                HyperlinkMessageBox dlg = new HyperlinkMessageBox("No tab found");
                dlg.ShowDialog();
                Utils.MVLOG("- exit, err=no tab found");
                return;
            }
            System.Reflection.Assembly DLL;
            try
            {
                Utils.MVLOG("_tabDllPath=" + _tabDllPath);
                DLL = Assembly.LoadFrom(_tabDllPath);
            }
            catch (Exception e)
            {
                HyperlinkMessageBox dlg = new HyperlinkMessageBox(e.ToString());
                dlg.ShowDialog();
                Utils.MVLOG("- exit, exception=" + e.ToString());
                return;
            }
            Type[] ObjType = DLL.GetExportedTypes();
            // Only the first type with IsTabClass is used: the method returns after trying it,
            // whether creation succeeded or not, so later matching types are never tried.
            for (int i = 0; i < ObjType.GetLength(0); i++)
            {
                //Checking the Interface
                System.Reflection.MethodInfo method = ObjType[i].GetMethod("IsTabClass");
                if (method == null)
                    continue;
                try
                {
                    // CreateInstance with the type's full name needs a public parameterless
                    // constructor on the add-on type.
                    _objAddon = DLL.CreateInstance(ObjType[i].ToString());

                    //Calling the function of External Class
                    contentpresenterExportAddons.Content = _objAddon;
                    // Must come after _objAddon is assigned, since SetDialogPtToTab does nothing
                    // while it is null; it passes this dialog to the add-on's SetParentDialog.
                    this.SetDialogPtToTab();
                }
                catch (Exception e)
                {
                    // Exceptions thrown inside a reflected constructor arrive wrapped in
                    // TargetInvocationException, so the inner message is preferred when there is
                    // one.
                    string msg = e.InnerException != null ? e.InnerException.Message : e.Message;
                    Utils.MVLOG("- exit, exception=" + msg);
                    HyperlinkMessageBox dlg = new HyperlinkMessageBox(msg);
                    dlg.ShowDialog();
                }
                Utils.MVLOG("- done");
                return;
            }

            // Reached only when no exported type has an IsTabClass method.
            HyperlinkMessageBox dlg2 = new HyperlinkMessageBox("This sharing method is not available, please go back and choose another one");
            dlg2.ShowDialog();
            Utils.MVLOG("- exit, err=sharing method is not available");
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // CheckBeforeStart returns false when there is no add-on or it lacks
            // CheckBeforeStartSave, so Save then does nothing.
            if (false == this.CheckBeforeStart())
                return;

            if (_bIsBurnToDVD)
                this.BurnQueueVideos();
            else
                this.ExportCurrentVideo();
        }

        /// <summary>
        /// Clears the add-on's source list, adds each non-null video the owning MainWindow holds,
        /// then starts exporting. Returns false without touching the add-on if the owner is not a
        /// MainWindow or holds no videos. Unlike ExportCurrentVideo, it leaves the dialog open.
        /// </summary>
        private bool BurnQueueVideos()
        {
            MainWindow Owner = this.Owner as MainWindow;
            if (Owner == null)
                return false;

            int nVideoCount = Owner.GetVideoCount();
            if (nVideoCount <= 0)
                return false;

            // add videos for burn
            ClearBurnVideoList();
            for (int i = 0; i < nVideoCount; i++)
            {
                VideoSource vs = Owner.GetVideoAt(i);
                if (vs != null)
                    AddBurnVideoFile(vs);
            }

            // start exporting to addon
            StartExporting();
            return true;
        }

        /// <summary>
        /// Passes the owner's OutputFile to the add-on as the only file to export, then closes the
        /// dialog; returns false if the owner is not a MainWindow.
        /// </summary>
        private bool ExportCurrentVideo()
        {
            MainWindow Owner = this.Owner as MainWindow;
            if (Owner == null)
                return false;

            string sOutputFile = Owner.OutputFile;

            // start exporting to addon
            this.StartExporting(sOutputFile);
            this.Close();
            return true;
        }

        /// <summary>
        /// The result of CheckBeforeStartSave goes through Convert.ToBoolean, so a null or void
        /// return counts as false. A missing add-on or method also counts as not ready.
        /// </summary>
        private bool CheckBeforeStart()
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcCheck = tMe.GetMethod("CheckBeforeStartSave");
                if (funcCheck != null)
                {
                    object oRet = funcCheck.Invoke(_objAddon, null);
                    if (System.Convert.ToBoolean(oRet))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The setters below share one pattern: look up a public method by name on the add-on's
        /// type and invoke it with the given arguments if it exists. A missing add-on or method is
        /// silently ignored, and return values are discarded. GetMethod by name alone throws
        /// AmbiguousMatchException if the add-on overloads that name.
        /// </summary>
        private void SetOemVarIdToTab(string oemid, string varid)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("SetOemvarid");
                if (funcSetP != null)
                {
                    // Arguments are positional: OEM id first, variant id second.
                    object[] oAttributes = new object[2];
                    oAttributes[0] = oemid;
                    oAttributes[1] = varid;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        private void SetTrimmerFlagToTab(bool bIsTrimmerApp)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("IsTrimmerApp");
                if (funcSetP != null)
                {
                    object[] oAttributes = new object[1];
                    oAttributes[0] = bIsTrimmerApp;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        private void SetProductNameToTab(string sProductName)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("SetProductName");
                if (funcSetP != null)
                {
                    object[] oAttributes = new object[1];
                    oAttributes[0] = sProductName;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        private void SetDialogPtToTab()
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("SetParentDialog");
                if (funcSetP != null)
                {
                    object[] oAttributes = new object[1];
                    oAttributes[0] = this;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        /// <summary>
        /// Sends one length in seconds as a float.
        /// </summary>
        private void SetLongestTalmedorInfoToTab(float fDur)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("SetLongestTalmedorInfo");
                if (funcSetP != null)
                {
                    object[] oAttributes = new object[1];
                    oAttributes[0] = fDur;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        /// <summary>
        /// Sends the total length, the number of items and an ArrayList of their names; the Loaded
        /// handler passes one clip.
        /// </summary>
        private void SetTotalTalmedorInfoToTab(float fDur, int nmuveeCount, System.Collections.ArrayList sMvName)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("SetTotalTalmedorInfo");
                if (funcSetP != null)
                {
                    object[] oAttributes = new object[3];
                    oAttributes[0] = fDur;
                    oAttributes[1] = nmuveeCount;
                    oAttributes[2] = sMvName;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }

        /// <summary>
        /// Empties the add-on's source list so that a burn starts only from the files added
        /// afterwards.
        /// </summary>
        public void ClearBurnVideoList()
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("ClearSourceList");
                if (funcSetP != null)
                {
                    object oRet = funcSetP.Invoke(_objAddon, null);
                }
            }
        }

        /// <summary>
        /// Splits the video's OutputFilePath into a file name and passes that name, the full path
        /// and fixed defaults as the ten arguments of the add-on's AddSourceFile.
        /// </summary>
        public void AddBurnVideoFile(VideoSource vs)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("AddSourceFile");
                if (funcSetP != null)
                {
                    // get file name from full path
                    string sFile = vs.OutputFilePath;
                    // A backslash is tried first, then a forward slash: C:\out\clip.mp4 gives
                    // index 6 and the file name clip.mp4.
                    int nIdx = sFile.LastIndexOf(@"\");
                    if (nIdx == -1)
                        nIdx = sFile.LastIndexOf("/");
                    // A bare name with no separator is rejected with a message and never reaches
                    // the add-on.
                    if (nIdx == -1)
                    {
                        HyperlinkMessageBox dlg2 = new HyperlinkMessageBox("Internal error for file path");
                        dlg2.ShowDialog();
                        return;
                    }
                    string sFileName = sFile.Substring(nIdx + 1);

                    // set to addon
                    object[] oAttributes = new object[10];
                    // Order matters: name, full path, two empty strings, three zeros, then the
                    // flags true, true and false, matched by position to the add-on's
                    // AddSourceFile parameters.
                    oAttributes[0] = sFileName;
                    oAttributes[1] = sFile;
                    oAttributes[2] = "";
                    oAttributes[3] = "";
                    oAttributes[4] = 0;
                    oAttributes[5] = 0;
                    oAttributes[6] = 0;
                    oAttributes[7] = true;
                    oAttributes[8] = true;
                    oAttributes[9] = false;
                    object oRet = funcSetP.Invoke(_objAddon, oAttributes);
                }
            }
        }
        /// <summary>
        /// Overload used for burning: it starts the add-on with whatever source list was filled
        /// before.
        /// </summary>
        private void StartExporting()
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("StartExporting");
                if (funcSetP != null)
                {
                    object oRet = funcSetP.Invoke(_objAddon, null);
                }
            }
        }

        /// <summary>
        /// Export overload: it replaces the add-on's list with this one file through
        /// ClearTalmedorList and AddTalmedorFile, then starts. Each of the three steps is skipped
        /// on its own if the add-on lacks that method.
        /// </summary>
        private void StartExporting(string sOutputFile)
        {
            if (_objAddon != null)
            {
                Type tMe = _objAddon.GetType();
                System.Reflection.MethodInfo funcSetP = tMe.GetMethod("ClearTalmedorList");
                if (funcSetP != null)
                {
                    object oRet = funcSetP.Invoke(_objAddon, null);
                }

                System.Reflection.MethodInfo funcSetP2 = tMe.GetMethod("AddTalmedorFile");
                if (funcSetP2 != null)
                {
                    object[] oAttributes = new object[1];
                    oAttributes[0] = sOutputFile;
                    object oRet2 = funcSetP2.Invoke(_objAddon, oAttributes);
                }
                
                System.Reflection.MethodInfo funcSetP3 = tMe.GetMethod("StartExporting");
                if (funcSetP3 != null)
                {
                    object oRet3 = funcSetP3.Invoke(_objAddon, null);
                }
            }
        }
    }

    /// <summary>
    /// Wraps the user32 GetKeyState call, which reports the state of one virtual key; the high bit
    /// of the result is set while the key is down.
    /// </summary>
    class Win32API
    {
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        internal static extern short GetKeyState(int nVirtKey);

    }
}
