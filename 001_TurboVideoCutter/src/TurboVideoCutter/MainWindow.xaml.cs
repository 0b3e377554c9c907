using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.Windows.Media.Effects;
using System.Net.NetworkInformation;
using Toolbox;
using SI = System.Windows.Shell;
using VideoTrimSDKLib;


namespace VideoTrimWpf
{
    /// <summary>
    /// This window should be accessible from anywhere. Other windows can refer to this one, though
    /// it is normally hidden. If a method or event will be called from anywhere, it must
    /// be located here
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sets every field that later code reads before InitializeComponent, then starts the
        /// engine parts one by one. Most engine calls sit in empty catch blocks, so a failing part
        /// only leaves its out value at zero and clears the matching flag; the window still opens
        /// and the related button or backend stays unused. The order matters: player support is
        /// decided before the grids are collapsed, the UI mode is read before SwitchMode styles the
        /// controls, and the crop lists are built before any crop click can read them.
        /// </summary>
        public MainWindow()
        {
            m_xmlUpdatesLog = "";
            m_pendingUpdates = new ArrayList();
            sMaxThumbPath = "";
            m_bDarkerMode = true;
            m_timer = new DispatcherTimer();
            m_bCallTrimThread = true;
            m_managementFileLocalPath = "";
            m_managementFileDownloadUrl = "";
            m_userToken = "";
            m_ServerURLDebugFile = "C:\\talmedorDebug\\UseServerUrlDebug.txt";
            m_sSourceVideo = "";
            bValidateInOutPoints = true;
            m_sThumbnailPath = "";
            m_sVidSrcForThumb  = "";
            // Seconds are multiplied by this factor wherever a time goes to the engine as an
            // integer position, so 1.5 s becomes 15000000 units; ScaleUpToULong, TrimVideoFile and
            // btnGrabIFrame_Click all use it.
            m_dMVPlayerScaleFactor = 10000000;
            m_sShowInOutTimestamp = "C:\\talmedorDebug\\ShowInOutTimestamp.txt";
            // With the 100 ms check interval below, 3000 ms means thirty progress readings in a
            // row without change before _timerCheckTrimProgress_Tick gives up on a trim.
            m_nTrimTimeOutThreshold = 3000;
            m_nTrimTimerInterval = 100;
            m_bTokenEncrypted = true;
            // Starts at 4; UpdateTimer replaces it with the value the engine reports, and
            // MainWindow_Closing uses it to decide whether trial information is updated.
            m_nAppMode = 4;
            InitializeComponent();

            try
            {
                // The export addon list is prepared here so that LoadExportAddon can later search
                // it by addon id; if this fails the count stays zero and the share buttons find
                // nothing.
                MVRTL.m_trimerEngine.InitExportAddonManager("ENU");
                MVRTL.m_trimerEngine.EnumAllExportAddon();
            }
            catch (Exception)
            {
            }

            //fix IE browser version
            WebBrowserHelper.FixBrowserVersion();

            // Dropping files anywhere on the window goes to MainWindow_Drop; LoadMedia turns
            // AllowDrop off while its own file dialog is open.
            this.AllowDrop = true;
            this.Drop += new DragEventHandler(MainWindow_Drop);
            // Drives the slider and time text during playback, every 200 ms, while the preview is
            // playing.
            _timerPlayer = new DispatcherTimer();
            _timerPlayer.Interval = TimeSpan.FromMilliseconds(200);
            _timerPlayer.Tick += new EventHandler(_timerPlayer_Tick);
            // One-shot timer: StartTrimVideo starts it and its tick stops it before trimming,
            // which lets the wait dialog appear before the engine call blocks the UI thread.
            _timerTrim = new DispatcherTimer();
            _timerTrim.Interval = TimeSpan.FromMilliseconds(200);
            _timerTrim.Tick += new EventHandler(_timerTrim_Tick);
            // One-shot timer that defers LoadVideoPlayer by 200 ms after LoadVideoFile has
            // switched the grids and cursor.
            _timerLoadVideo = new DispatcherTimer();
            _timerLoadVideo.Interval = TimeSpan.FromMilliseconds(200);
            _timerLoadVideo.Tick += new EventHandler(_timerLoadVideo_Tick);
            _timerLoadMedia = new DispatcherTimer();
            _timerLoadMedia.Interval = TimeSpan.FromMilliseconds(1000);
            _timerLoadMedia.Tick += new EventHandler(_timerLoadMedia_Tick);
            // Debounce timer for window resizing: MainWindow_SizeChanged restarts it on every size
            // change, so the player window is refreshed only once the size has been stable for 100
            // ms.
            _resizeDone = new DispatcherTimer();
            _resizeDone.Interval = TimeSpan.FromMilliseconds(100);
            _resizeDone.Tick += new EventHandler(_resizeDone_Tick);

            // Polls the engine's trimming progress; its interval comes from m_nTrimTimerInterval
            // so the stall counter in the tick adds the same amount each time.
            _timerCheckTrimProgress = new DispatcherTimer();
            _timerCheckTrimProgress.Interval = TimeSpan.FromMilliseconds(m_nTrimTimerInterval);
            _timerCheckTrimProgress.Tick += new EventHandler(_timerCheckTrimProgress_Tick);

            _timerCheckGrabberProgress = new DispatcherTimer();
            _timerCheckGrabberProgress.Interval = TimeSpan.FromMilliseconds(100);
            _timerCheckGrabberProgress.Tick += new EventHandler(_timerCheckGrabberProgress_Tick);

            _timerCheckFRCProg = new DispatcherTimer();
            _timerCheckFRCProg.Interval = TimeSpan.FromMilliseconds(100);
            _timerCheckFRCProg.Tick += new EventHandler(_timerCheckFRCProg_Tick);

            // Polls the static bCropWinClosed flag because the crop window is shown without
            // blocking.
            _timerWaitForCropWinClose = new DispatcherTimer();
            _timerWaitForCropWinClose.Interval = TimeSpan.FromMilliseconds(100);
            _timerWaitForCropWinClose.Tick += new EventHandler(_timerWaitForCropWinClose_Tick);

            int nIFrameGrabberInit = 0;
            int nFrcInit = 0;
            int nCuda = 0;
            uint nCudaSupported = 0;

            // nCudaSupported stays 0 if the engine reports no support, which clears
            // m_bCudaSupported so every branch falls back to mediaElementVideo.
            MVRTL.m_trimerEngine.CheckCuda(ref nCudaSupported);
            if (nCudaSupported == 0)
            {
                m_bCudaSupported = false;
            }

            // The MV player branch takes priority; it needs the ini file next to the executable
            // and clears its own flag when InitMVPlayer leaves nCuda at 0.
            if (m_bMVplayerSupported)
            {
                // Builds the ini path from the folder of the running assembly plus the file name,
                // e.g. a program folder plus "\MVRT.ini".
                string sIniPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + c_sMVRT_Ini_File;
                try
                {
                    MVRTL.m_trimerEngine.SetIniFileName(sIniPath);
                }
                catch (Exception)
                {
                }
                    

                try
                {
                    MVRTL.m_trimerEngine.InitMVPlayer(ref nCuda);
                }
                catch (Exception)
                {
                }
                    // nCuda is still 0 here when InitMVPlayer threw, so an exception and an
                    // explicit failure both end in the same fallback.
                    if (nCuda == 0)
                    {
                        m_bMVplayerSupported = false;
                    }
            }
            else if (m_bCudaSupported)
            {
                MVRTL.m_trimerEngine.InitPlayer(ref nCuda);
                if (nCuda == 0)
                {
                    m_bCudaSupported = false;
                }
            }
            

            // All three player grids start collapsed and the instructions grid is shown until a
            // file is loaded; LoadVideoFile and HideThumbnailGrid later show the grid of the
            // chosen backend.
            playerGridMF.Visibility = Visibility.Collapsed;
            playerGridCuda.Visibility = Visibility.Collapsed;
            playerGridMV.Visibility = Visibility.Collapsed;

            instructionsGrid.Visibility = Visibility.Visible;

            // The engine stores the colour scheme as an integer: 0 selects the darker scheme and
            // any other value the lighter one; btnSwitchUI_Click writes the same value back.
            int nLighterUI = 0;
            try
            {
                MVRTL.m_trimerEngine.GetIsLighterUI(ref nLighterUI);                
            }
            catch (Exception)
            {
            }

            if (nLighterUI == 0)
            {
                m_bDarkerMode = true;
            }
            else
            {
                m_bDarkerMode = false;
            }
            
            SwitchMode(m_bDarkerMode);

            try
            {
                // The marker file path is passed along; a non-zero nIFrameGrabberInit enables
                // btnGrabIFrame_Click, otherwise it shows a "not initialized" message.
                MVRTL.m_trimerEngine.InitIFrameGrabber(sShowIFrameGrabber, ref nIFrameGrabberInit);
            }
            catch (Exception)
            {
            }
            if (nIFrameGrabberInit == 0)
            {
                m_bIFrameGrabberInitialized = false;
            }
            else
            {
                m_bIFrameGrabberInitialized = true;
            }

            try
            {
                // Same pattern for the flip, resize and crop engine: m_bFRCInitialized gates
                // StartFlipOrResize and StartCrop.
                MVRTL.m_trimerEngine.InitFlipResCrop(sShowFlipResCrop, ref nFrcInit);
            }
            catch (Exception)
            {
            }

            if (nFrcInit == 0)
            {
                m_bFRCInitialized = false;
            }
            else
            {
                m_bFRCInitialized = true;
            }
            
            // Builds the size lists that cropVideo_Click filters against the video height.
            InitializeCropValues();

            try
            {
                MVRTL.m_trimerEngine.Init();
            }
            catch (Exception)
            {
            }

            //hide the shwup share button for this oem
            string sOEMid = "00000038";
            // sOEMid starts with a default that GetOemVarId may replace; for one specific id the
            // btnShwupNet button is collapsed.
            MVRTL.m_trimerEngine.GetOemVarId(ref sOEMid);
            if (sOEMid == "03440641")
            {
                btnShwupNet.Visibility = Visibility.Collapsed;
            }
        }

        private string m_xmlUpdatesLog;
        /// <summary>
        /// Holds UPDATE_TASK values filled by SortCallinDownloads and read by WriteUpdateListToXML
        /// when the window closes.
        /// </summary>
        private ArrayList m_pendingUpdates;
        private string sMaxThumbPath;
        private bool m_bDarkerMode;

        /// <summary>
        /// Single timer reused for the startup step and the update check; m_timerState tells
        /// UpdateTimer which step a tick belongs to.
        /// </summary>
        DispatcherTimer m_timer;

        /// <summary>
        /// One downloadable update reported by the callin server; SortCallinDownloads creates each
        /// one with nErr -1 and bCompleted false, and only incomplete tasks reach the XML handed to
        /// the updater.
        /// </summary>
        public struct UPDATE_TASK
        {
            public int nID;
            public string sURL;
            public string sExtra;
            public uint nType;
            public Int32 nErr;
            public bool bCompleted;
        };

        /// <summary>
        /// Values are compared as uint against the type the engine returns; RESP_NOTREADY keeps
        /// DoCheckUpdatesCallinNow polling, and only RESP_REDIRECT or RESP_UPDATE_DOWNLOAD lead to
        /// collecting downloads.
        /// </summary>
        public enum CALLIN_RESPONSE_TYPE
        {
            RESP_NOTREADY = 0,
            RESP_NONE,
            RESP_REDIRECT,
            RESP_UPDATE_DOWNLOAD,
            RESP_NOTAVAIL
        }

        /// <summary>
        /// Tells WorkAfterTrim what to do once the trimmed segment exists: TRIM queues or shares
        /// it, FLIP and RESIZE start StartFlipOrResize, CROP starts StartCrop. It also decides who
        /// owns the wait dialog.
        /// </summary>
        public enum TVC_MODE
        {
            NULL = 0,
            TRIM,
            ROTATE,
            FLIP,
            RESIZE,
            CROP
        }

        public enum ASP_RATIO_TYPE
        {
            TYPE_NONE = 0,
            TYPE_169,
            TYPE_43
        }

        public static ASP_RATIO_TYPE asp_ratio_type = ASP_RATIO_TYPE.TYPE_NONE;

        public TVC_MODE tvc_mode;

        private const String APPUPDATER =@"AppUpdater.exe";

        /// <summary>
        /// States for m_timer: STARTUP runs the application mode check once, CALLIN_CHECK_UPDATE
        /// runs one update check, NEUTRAL means the next tick does nothing.
        /// </summary>
        private enum TIMERSTATE
        {
            NEUTRAL,
            STARTUP,
            CALLIN_DOWNLOAD_STATE_FILE,
            CALLIN_CHECK_UPDATE
        };

        /// <summary>
        /// Set to true in the constructor, which makes TrimVideoFile use the engine's background
        /// join with progress polling instead of the blocking Join call.
        /// </summary>
        private bool m_bCallTrimThread;

        /// <summary>
        /// Characters that tbxTitle_TextChanged removes from clip titles, since titles become file
        /// names in UpdateFileName.
        /// </summary>
        private const string restrictedStr = "\\/:*?\"<>|";

        /// <summary>
        /// GetThumbnailPath uses this name only when the video path has no backslash to take a name
        /// from.
        /// </summary>
        private const string DEFAULT_THUMB_NAME = "thumb-default";
        private const string DEFAULT_THUMB_EXT = ".jpg";

        private const string DEFAULT_PROJECT_NAME = "template";
        private const string DEFAULT_PROJECT_EXT = ".rvl";

        /// <summary>
        /// Marker files: ShowHideOtherFeatures shows the related button only while the file exists,
        /// and the same paths are handed to the engine at initialization.
        /// </summary>
        private const string sShowIFrameGrabber = "C:\\talmedorDebug\\ShowIFrameGrabber.txt";
        private const string sShowFlipResCrop = "C:\\talmedorDebug\\ShowFRC.txt";
        private const string c_sMVRT_Ini_File = "MVRT.ini";

		/// <summary>
		/// Limit for the polling loop in DoCheckUpdatesCallinNow, compared against the elapsed time
		/// after each one-second wait.
		/// </summary>
		private const int _CALLIN_TIMEOUT_ = 30; //waiting for callin server response timeout interval
        private string m_managementFileLocalPath;
        private string m_managementFileDownloadUrl;

        private string m_userToken;
        /// <summary>
        /// Path of a marker file; it is stored here but nothing else in this class reads it.
        /// </summary>
        private string m_ServerURLDebugFile;

        /// <summary>
        /// Path of the trimmed segment that flip, resize or crop should process; cleared before
        /// such a job starts and set by WorkAfterTrim once the trim output exists.
        /// </summary>
        private string m_sSourceVideo;
        /// <summary>
        /// One-shot switch read by ValidInOutPoint: when false, the next check allows a selection
        /// covering the whole video and then sets it back to true.
        /// </summary>
        private bool bValidateInOutPoints;
        private double m_dMVPlayerScaleFactor;
        /// <summary>
        /// When this marker file exists, GetOutputFileName names outputs after the in and out times
        /// instead of only a counter.
        /// </summary>
        private string m_sShowInOutTimestamp;
        private int m_nTrimTimeOutThreshold;
        private int m_nTrimTimerInterval;
        private bool m_bTokenEncrypted;
        

        private TIMERSTATE m_timerState;
        /// <summary>
        /// Created anew by each PopupWaitDialog1 call and closed by CloseWaitDialog1; the field
        /// always refers to the latest dialog.
        /// </summary>
        private Dialog waitDialog1;
        private bool m_bCudaSupported;

        /// <summary>
        /// The queue of trimmed clips shown in listboxSaveList; MainWindow_Loaded takes it from the
        /// application resources, so the list box and this code share the same instance.
        /// </summary>
        private videoSourceList _vSourceList;

        /// <summary>
        /// The clip being edited; its in and out points, duration and output path are read by
        /// nearly every method, and most handlers return early while it is null.
        /// </summary>
        private VideoSource _curVideoSource;
        /// <summary>
        /// Copy of the last clip that finished a trim; TrimVideoFile compares against it to reuse
        /// an existing output instead of trimming again.
        /// </summary>
        private VideoSource _prevVideoSource;
        private DispatcherTimer _timerPlayer;
        private DispatcherTimer _timerTrim;

        private DispatcherTimer _timerCheckTrimProgress;
        public string _ExternalMediaFile;

        /// <summary>
        /// What PerformPostTrimTask does with the trimmed clip: add it to the queue or open the
        /// share window.
        /// </summary>
        private POST_TRIM_TASK _post_trim_task;

        public enum TOKEN_STATUS
        {
            TOKEN_MISSING = 0,
            TOKEN_INVALID = 1,
            TOKEN_EXPIRED = 2,
            TOKEN_VALID = 3
        }

        public enum POST_TRIM_TASK
        {
            TASK_NONE = 0,
            TASK_SHARE = 1,
            TASK_ADD_CLIP = 2
        };

        /// <summary>
        /// Path of the export addon chosen by LoadExportAddon; handed to the ShareWindow after the
        /// trim finishes.
        /// </summary>
        private string _sShareDllPath;

        /// <summary>
        /// Full path of the file the current trim writes; chosen by GetOutputFileName and later
        /// stored as the clip's output path.
        /// </summary>
        private string _sOutputFile;

        /// <summary>
        /// Frame size and rate of the loaded video, filled by CheckMedia or MediaOpened;
        /// ControlHostResize divides by them, so they must be non-zero before it runs.
        /// </summary>
        private int vid_width;
        private int vid_height;
        private double vid_framerate;
        private DispatcherTimer _timerLoadVideo;
        private DispatcherTimer _timerLoadMedia;

        /// <summary>
        /// Set by ExitAndReset when a load fails; LoadVideoPlayer checks it after resizing so a
        /// failed load stops before the slider is set up.
        /// </summary>
        private bool _bExitApplication;
        private bool m_bMVplayerSupported = false;

        private Menu menuMain;
        private MenuItem menuitemFile;
        private MenuItem menuitemPreference;
        private MenuItem menuitemHelp;

        /// <summary>
        /// Preview state kept on this side; PlayPauseMedia, PauseMediaIfPlaying and the paint
        /// handler branch on it instead of asking the player.
        /// </summary>
        private MV_PREVIEW_STATE m_MVPreviewState;
        private DispatcherTimer _resizeDone;

        private bool m_bIFrameGrabberInitialized;
        private DispatcherTimer _timerCheckGrabberProgress;
        private bool m_bFRCInitialized;
        private DispatcherTimer _timerCheckFRCProg;
        private DispatcherTimer _timerWaitForCropWinClose;

        /// <summary>
        /// True when TrimVideoFile reused the previous output instead of trimming, which lets
        /// WorkAfterTrim reuse the previous thumbnail too.
        /// </summary>
        private bool _bOutputFileExist;
        /// <summary>
        /// Milliseconds of unchanged trim progress so far; reset whenever the progress value
        /// changes.
        /// </summary>
        private int m_nTrimTimeOutTracker;
        private double m_dPreviousTrimProgress;

        public String OutputFile
        {
            get { return _sOutputFile; }
            set { _sOutputFile = value; }
        }

        /// <summary>
        /// Returns the output length of the current clip, or 0 while no clip is loaded.
        /// </summary>
        public double GetOutputLength()
        {
            if (_curVideoSource != null)
            {
                return _curVideoSource.GetOutputLength();
            }
            return 0;
        }

        public int GetVideoCount()
        {
            return _vSourceList.Count;
        }

        /// <summary>
        /// Returns null for an idx equal to or above the queue count instead of throwing.
        /// </summary>
        public VideoSource GetVideoAt(int idx)
        {
            if (idx < _vSourceList.Count)
            {
                return _vSourceList[idx];
            }
            return null;
        }

        uint m_nAppMode;

        /// <summary>
        /// Layout constants for the in/out duration label: its minimum width and half the width of
        /// a slider thumb.
        /// </summary>
        private const double _TB_INOUTDUR_MIN_WIDTH = 60d;
        private double _textBlockInOutDurFullWidth;
        private const double _MEDIA_SLIDER_THUMB_WIDTH_HALF = 15d;
        private double _textBlockInOutDurMarginLeftDefault;
        private double _textBlockInOutDurMarginRightDefault;

        /// <summary>
        /// Sum of the output lengths of the queued clips: PerformPostTrimTask adds each new clip,
        /// btnDelete_Click subtracts a removed one and LoadVideoFile resets it to 0.
        /// </summary>
        private double _dTotalQueueLength;
        /// <summary>
        /// Marks that the seek thumb moved by dragging, so sldrCrdMus_SeekThumbDragCompleted can
        /// skip its final seek; the media already follows the thumb through SeekMediaToSliderPos
        /// during the drag.
        /// </summary>
        private void sldrPreview_SeekThumbDragDelta(object sender, RoutedEventArgs e)
        {
            m_bSeekContinuouslyDragged = true;
            if (_curVideoSource == null)
            {
                return;
            }
            SeekMediaToSliderPos();
        }

        private void _timerTrim_Tick(Object sender, EventArgs e)
        {
            // Stops first so the trim runs once per StartTrimVideo call; the preview host is
            // painted black before the engine starts writing.
            _timerTrim.Stop();
            ctrlhostHXPreviewMVP.PaintBlackScreen(this);
            TrimVideoFile();
        }


        /// <summary>
        /// Runs once the window exists: takes the shared clip list, leaves only loading, options
        /// and help enabled, subscribes to system mute and volume events on this dispatcher, and
        /// builds the help and flip/resize/crop context menus. The blur and progress controls are
        /// created here because DisplayProgressControl needs both, and SetupTimer starts the
        /// application mode check after the window is shown.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            
            _vSourceList = (videoSourceList)Application.Current.Resources["videoSourceList"];

            EnableAllButtons(false);
            bdrUserInfo.Visibility = Visibility.Collapsed;

            btnLoadMedia.IsEnabled = true;
            btnOptions.IsEnabled = true;
            btnHelp.IsEnabled = true;

            NativeCallback.EventMgr eventMgr = NativeCallback.EventMgr.GetInstance();
            // Observing with this.Dispatcher makes the system mute and volume callbacks run on the
            // UI thread, so the handlers can touch the slider directly.
            eventMgr.Observe<bool>("SetMuteFromSys", SetMuteFromSys, this.Dispatcher);
            eventMgr.Observe<double>("SetVolumeFromSys", SetVolumeFromSys, this.Dispatcher);
            // Preview handlers on the volume slider pause reactions to system volume events while
            // the user holds the mouse button on it.
            sldrVolumeControlBasic.PreviewMouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(sldrVolumeControl_PreviewMouseLeftButtonUp);
            sldrVolumeControlBasic.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(sldrVolumeControl_PreviewMouseLeftButtonDown);

            ShowPlayTime(false, 0);

            HideVideoInfo();

            //create context menu for small buttons
            ContextMenu menHelp = new ContextMenu();
            MenuItem menuItemOnlineHelp = new MenuItem();
            menuItemOnlineHelp.Header = VideoTrimWpf.Properties.Resources.OnlineHelpMenuText;
            menuItemOnlineHelp.Click += new RoutedEventHandler(onlineHelpItem_Click);
            menHelp.Items.Add(menuItemOnlineHelp);

            MenuItem menuItemAbout = new MenuItem();
            menuItemAbout.Header = VideoTrimWpf.Properties.Resources.AboutBoxText;
            menuItemAbout.Click += new RoutedEventHandler(aboutMenuItem_Click);
            menHelp.Items.Add(menuItemAbout);

            btnHelp.ContextMenu = menHelp;

            //flip and resize menu

            ContextMenu menFlip = new ContextMenu();
            MenuItem menuItemFlipH = new MenuItem();
            menuItemFlipH.Header = VideoTrimWpf.Properties.Resources.FlipHorizontalText;
            menuItemFlipH.Click += new RoutedEventHandler(horizontalFlip_Click);

            MenuItem menuItemFlipV = new MenuItem();
            menuItemFlipV.Header = VideoTrimWpf.Properties.Resources.FlipVerticalText;
            menuItemFlipV.Click += new RoutedEventHandler(verticalFlip_Click);

            MenuItem menuItemFlipBoth = new MenuItem();
            menuItemFlipBoth.Header = VideoTrimWpf.Properties.Resources.FlipBothHVText;
            menuItemFlipBoth.Click += new RoutedEventHandler(bothHVFlip_Click);

            MenuItem flipSubMenu = new MenuItem();
            flipSubMenu.Header = VideoTrimWpf.Properties.Resources.FlipVideoText;
            flipSubMenu.Items.Add(menuItemFlipH);
            flipSubMenu.Items.Add(menuItemFlipV);
            flipSubMenu.Items.Add(menuItemFlipBoth);
            menFlip.Items.Add(flipSubMenu);

            MenuItem menuItemResize480p = new MenuItem();
            menuItemResize480p.Header = VideoTrimWpf.Properties.Resources.Resize480pText;
            menuItemResize480p.Click += new RoutedEventHandler(Resize480p_Click);

            MenuItem menuItemResize576p = new MenuItem();
            menuItemResize576p.Header = VideoTrimWpf.Properties.Resources.Resize576pText;
            menuItemResize576p.Click += new RoutedEventHandler(Resize576p_Click);

            MenuItem menuItemResize720p = new MenuItem();
            menuItemResize720p.Header = VideoTrimWpf.Properties.Resources.Resize720pText;
            menuItemResize720p.Click += new RoutedEventHandler(Resize720p_Click);

            MenuItem menuItemResize1080p = new MenuItem();
            menuItemResize1080p.Header = VideoTrimWpf.Properties.Resources.Resize1080pText;
            menuItemResize1080p.Click += new RoutedEventHandler(Resize1080p_Click);

            MenuItem resizeSubMenu = new MenuItem();
            resizeSubMenu.Header = VideoTrimWpf.Properties.Resources.ResizeVideoText;
            resizeSubMenu.Items.Add(menuItemResize480p);
            resizeSubMenu.Items.Add(menuItemResize576p);
            resizeSubMenu.Items.Add(menuItemResize720p);
            resizeSubMenu.Items.Add(menuItemResize1080p);
            menFlip.Items.Add(resizeSubMenu);

            MenuItem menuItemCrop = new MenuItem();
            menuItemCrop.Header = VideoTrimWpf.Properties.Resources.CropVideoText;
            menuItemCrop.Click += new RoutedEventHandler(cropVideo_Click);
            menFlip.Items.Add(menuItemCrop);

            btnFlipResCrop.ContextMenu = menFlip;

            // Starts m_timer in the STARTUP state; UpdateTimer then reads the application mode
            // shortly after the window appears.
            SetupTimer();

            AppMain.CloseSplashScreen();

            this.SizeChanged += MainWindow_SizeChanged;

            // Shared blur effect that DisplayProgressControl puts on the window while a job runs
            // and ResetProgressControls removes.
            blur = new BlurEffect();
            blur.Radius = 3;

            InitializeProgressControls();

            ShowHideOtherFeatures();
        }

        /// <summary>
        /// Shows the frame grab and flip/resize/crop buttons only while their marker files exist;
        /// Hidden instead of Collapsed keeps the layout unchanged either way.
        /// </summary>
        private void ShowHideOtherFeatures()
        {
            if (System.IO.File.Exists(sShowIFrameGrabber))
            {
                btnGrabIFrame.Visibility = Visibility.Visible;
            }
            else
			{
                btnGrabIFrame.Visibility = Visibility.Hidden;
            }


            if (System.IO.File.Exists(sShowFlipResCrop))
            {
                btnFlipResCrop.Visibility = Visibility.Visible;
            }
            else
			{
                btnFlipResCrop.Visibility = Visibility.Hidden;
            }

        }


        /// <summary>
        /// Fits the player host into gripPlayer while keeping the video's aspect ratio, with
        /// integer arithmetic. For a 800x600 grip and a 1920x1080 video, height = 1080*800/1920 =
        /// 450, which fits, so the host becomes 800x450; for a 800x300 grip, 450 does not fit, so
        /// width = 1920*300/1080 = 533 and the host becomes 533x300. When bSetWindowHandle is true
        /// the MV player is also told the new size so its output matches the host.
        /// </summary>
        private void ControlHostResize(bool bSetWindowHandle)
        {
            int nHeight = (int)Math.Round(gripPlayer.ActualHeight);
            int nWidth = (int)Math.Round(gripPlayer.ActualWidth);

            int vidWidth = vid_width;
            int vidHeight = vid_height;

            int nNewHeight = (vidHeight * nWidth) / vidWidth;

            if (nNewHeight <= nHeight)
            {
                //set grid height and width for the video
                ctrlhostHXPreviewMVP.Height = nNewHeight;
                ctrlhostHXPreviewMVP.Width = nWidth;

                //reset the windows handle to the new height & width
                if (bSetWindowHandle)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.SetMVPlayerWindowHandle((uint)ctrlhostHXPreviewMVP.Handler, 0, 0, nWidth, nNewHeight);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                int nNewWidth = (vidWidth * nHeight) / vidHeight;

                //set grid height and width for the video
                ctrlhostHXPreviewMVP.Width = nNewWidth;
                ctrlhostHXPreviewMVP.Height = nHeight;

                //reset the windows handle to the new height & width
                if (bSetWindowHandle)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.SetMVPlayerWindowHandle((uint)ctrlhostHXPreviewMVP.Handler, 0, 0, nNewWidth, nHeight);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }


        /// <summary>
        /// Shows the grid of the active backend, in the same priority order as the constructor (MV
        /// player, then CUDA, then mediaElementVideo), and hides the thumbnail grid.
        /// </summary>
        private void HideThumbnailGrid()
        {
            if (m_bMVplayerSupported)
            {
                playerGridMF.Visibility = Visibility.Collapsed;
                playerGridCuda.Visibility = Visibility.Collapsed;
                playerGridMV.Visibility = Visibility.Visible;
            }
            else if (m_bCudaSupported)
            {
                playerGridMF.Visibility = Visibility.Collapsed;
                playerGridCuda.Visibility = Visibility.Visible;
                playerGridMV.Visibility = Visibility.Collapsed;
            }
            else
            {
                playerGridMF.Visibility = Visibility.Visible;
                playerGridCuda.Visibility = Visibility.Collapsed;
                playerGridMV.Visibility = Visibility.Collapsed;
            }
            thumbnailGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs once after resizing has settled and refreshes the MV player's video window.
        /// </summary>
        private void _resizeDone_Tick(Object sender, EventArgs e)
        {
            //stop the timer
            _resizeDone.Stop();

            //refresh the player window
            try
            {
                MVRTL.m_trimerEngine.RefreshMVPlayerVideoWindow();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pauses playback while the window is resized, remembering whether it was playing;
        /// recalculates the label width as slider width minus one thumb width (e.g. 630 - 2*15 =
        /// 600), refits the player host and then either resumes playback or restarts the debounce
        /// timer.
        /// </summary>
        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_curVideoSource != null)
            {
                HideThumbnailGrid();
                PauseMediaIfPlaying(true);

                //calculate sizes
                _textBlockInOutDurFullWidth = (sldrPreview.ActualWidth - 2 * _MEDIA_SLIDER_THUMB_WIDTH_HALF);
                UpdateInOutInfoLabel(_curVideoSource.InPointSeconds, _curVideoSource.OutPointSeconds);

                ControlHostResize(true);

                //auto play the video if already playing
                if (_NeedContinuePlay)
                {
                    PlayPauseMedia();
                }
                else
                {
                    //don't refresh the window for every pixel adjust !!
                    //added DispatcherTimer to check for when resizing is done
                    _resizeDone.Stop();
                    _resizeDone.Start();
                }
            }
        }

        /// <summary>
        /// Win32 message and command values used by WndProc to block moving the window while a
        /// progress window is shown.
        /// </summary>
        const int WM_SYSCOMMAND = 0x112;
        const int SC_MOVE = 0xF010;

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription if SetupTimer is
        /// called again.
        /// </summary>
        private void SetupTimer()
        {
            m_timer.Tick -= new EventHandler(UpdateTimer);
            m_timer.Tick += new EventHandler(UpdateTimer);

            m_timerState = TIMERSTATE.STARTUP;

            //after show MainWindow, we need to check application mode
            //call UpdateTimer for it after a few milliseconds
            m_timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            m_timer.Start();
        }

        /// <summary>
        /// Handles each m_timer tick according to m_timerState; each branch stops the timer and
        /// sets NEUTRAL first, so a branch runs once per start.
        /// </summary>
        private void UpdateTimer(object sender, EventArgs e)
        {
            if (m_timerState == TIMERSTATE.STARTUP)
            {
                m_timerState = TIMERSTATE.NEUTRAL;
                m_timer.Stop();

                //check application mode
                uint nAppMode = 0;
                MVRTL.m_trimerEngine.GetAppMode(ref nAppMode);
                m_nAppMode = nAppMode;

                // Mode 0 goes straight to the update check; every other mode shows the sign-in
                // dialog, with the trial days left for mode 1, 0 for mode 2 and 4 for all other
                // values.
                switch (nAppMode)
                {
                    case 0:
                        StartCheckForUpdateTimer();
                        break;
                    case 1:
                        uint nTrialDaysLeft = 0;
                        MVRTL.m_trimerEngine.GetTrialDaysLeft(ref nTrialDaysLeft);
                        ShowSignInDialog((int)nTrialDaysLeft);             
                        break;
                    case 2:
                        ShowSignInDialog(0);
                        break;
                    case 4:
                        ShowSignInDialog(4);
                        break;
                    case 5:
                        ShowSignInDialog(4);
                        break;
                    default:
                        ShowSignInDialog(4);
                        break;
                }
            }
            else if (m_timerState == TIMERSTATE.CALLIN_CHECK_UPDATE)
            {
                m_timer.Stop();
                m_timerState = TIMERSTATE.NEUTRAL;
                DoCheckUpdatesCallinNow(false);           
			}
		}

        /// <summary>
        /// Loads a file passed from outside first, then, only when a network is reported available,
        /// prepares the server connection and reuses m_timer in the CALLIN_CHECK_UPDATE state; the
        /// 10 ms interval set by SetupTimer still applies.
        /// </summary>
        private void StartCheckForUpdateTimer()
        {
            LoadExternalMediaFile();

            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return;
            }

            try
            {
				MVRTL.m_trimerEngine.InitServerConnect();
            }
            catch (Exception)
            {
            }

            m_timerState = TIMERSTATE.CALLIN_CHECK_UPDATE;
            m_timer.Start();


        }

        /// <summary>
        /// _ExternalMediaFile is public and set from outside this class; it is loaded only if it is
        /// non-empty, exists on disk and passes IsFileSupported.
        /// </summary>
        private void LoadExternalMediaFile()
        {
            if(_ExternalMediaFile != null && _ExternalMediaFile.Length > 0)
            {
                if(System.IO.File.Exists(_ExternalMediaFile) )
                {
                    if ( IsFileSupported( _ExternalMediaFile) )
                    {            
                        LoadVideoFile(_ExternalMediaFile);
                    }
                }
            }
        }

        private void ExitApp()
        {
            this.Close();
        }

        private void BtnSignOut_Clicked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Shows the sign-in window modally; an exit state of 1 continues into the application and
        /// loads any external file, any other exit state closes the main window.
        /// </summary>
        private void ShowSignInDialog(int nTrialDaysLeft)
        {
            SignInWin signInDialog = new SignInWin();

            signInDialog.SetTrialDaysLeft(nTrialDaysLeft);

            signInDialog.Owner = this;
            signInDialog.ShowDialog();

            if(signInDialog.GetExitState() == 1)
            {
                LoadExternalMediaFile();
                return;
            }
            else
            {
                this.Close();
            }        
        }

        //Call in for update immediately
        public async void DoCheckUpdatesCallinNow(bool bNotifyNoUpdates)
        {
            MVRTL.m_trimerEngine.InvokeCheckUpdatesCallin();

            uint nResponseType = (uint)CALLIN_RESPONSE_TYPE.RESP_NOTAVAIL;
            string sResptFile = null;
            Int32 bValidResp = 0;
            MVRTL.m_trimerEngine.GetCallinServerResponse(ref nResponseType, ref sResptFile, ref bValidResp);
            if (bValidResp == 0)
            {
                //callin is not working
                return;
            }
            
            TimeSpan dt;
            DateTime startTime = DateTime.Now;
            while (nResponseType == (uint)CALLIN_RESPONSE_TYPE.RESP_NOTREADY)
            {
                await System.Threading.Tasks.Task.Delay(1000);

                //get call in engine buys state
                MVRTL.m_trimerEngine.GetCallinServerResponse(ref nResponseType, ref sResptFile, ref bValidResp);
                if (bValidResp == 0)
                {
                    //callin is not working
                    return;
                }

                dt = DateTime.Now - startTime;
                if (dt.Seconds >= _CALLIN_TIMEOUT_)
                {
                    //wait for 30 seconds and server still not response, exit
                    break;
                }
                else
                {
                    Toolbox.Utils.MVLOG("check update call in, server not ready");
                }
            }

            if ((nResponseType == (uint)CALLIN_RESPONSE_TYPE.RESP_REDIRECT) ||
				(nResponseType == (uint)CALLIN_RESPONSE_TYPE.RESP_UPDATE_DOWNLOAD))
            {
                Toolbox.Utils.MVLOG(sResptFile);
                
                SortCallinDownloads();
            }
        }

        /// <summary>
        /// Deletes the file if it exists and ignores any failure, so callers can use it for cleanup
        /// without their own error handling.
        /// </summary>
        internal void DeleteFile(string sFile)
        {
            if (System.IO.File.Exists(sFile))
            {
                try
                {
                    System.IO.File.Delete(sFile);
                }
                catch (System.Exception)
                {
                }
            }

        }

        /// <summary>
        /// Chooses between a no-connection message and a no-response message, based on whether any
        /// network interface is reported available.
        /// </summary>
        public void ShowServerConnectionErrorMsg(string sTitle)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.NoInternetConn, sTitle, this);
                msgBox.ShowDialog();
                return;
            }

            HyperlinkMessageBox msgBox1 = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.NoServerResponse, sTitle, this);
            msgBox1.ShowDialog();

        }

        /// <summary>
        /// A URL must pass the absolute well-formed check and also construct a Uri without throwing
        /// to count as valid.
        /// </summary>
        private bool IsValidURLAddress(string sURL)
        {
            // verify the URL format
            if (!Uri.IsWellFormedUriString(sURL, UriKind.Absolute))
                return false;

            try
            {
                Uri uri = new Uri(sURL);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        //Collect the callin updates that need to be downloaded
        private bool SortCallinDownloads()
        {
            m_pendingUpdates.Clear();

            //get callin update count
            uint nUpdateCounts = 0;
            MVRTL.m_trimerEngine.GetCallinUpdatesCount(ref nUpdateCounts);
            if (nUpdateCounts <= 0)
            {
                return false;
            }

            uint nUpdateType = 0;
            string sDownloadUrl = null;
            string sUpdateVersion = null;
            Int32 nUpdateNecessaryFlag;

            for (uint i = 0; i < nUpdateCounts; i++)
            {
                nUpdateNecessaryFlag = 0;
                MVRTL.m_trimerEngine.GetCallinUpdateInfo(i, ref nUpdateType, ref sDownloadUrl, ref sUpdateVersion, ref nUpdateNecessaryFlag);
                if (nUpdateNecessaryFlag == 0)
                {
                    continue;
                }
                
                //Add it to updates
                UPDATE_TASK task;
                task.nID = 0;
                task.nType = nUpdateType;
                task.sURL = sDownloadUrl;
                task.sExtra = sUpdateVersion;
                task.nErr = -1;
                task.bCompleted = false;
                m_pendingUpdates.Add(task);
            }

            return true;
        }
        /// <summary>
        /// While the user presses the volume slider, system volume notifications are ignored and
        /// changes count as user changes, so MuteAudio and UnmuteAudio touch the player and the
        /// slider.
        /// </summary>
        private void sldrVolumeControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _bPauseListeningVolNotification = true;
            _bSetVolBySystem = false; // treat it as user

        }
        private void sldrVolumeControl_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _bPauseListeningVolNotification = false;
        }
        /// <summary>
        /// Builds a File menu with a Load Video item (Ctrl+O shown as gesture text) and stores it
        /// in the given container; the Preference and Help items are created and kept in fields.
        /// </summary>
        private void CreateMainMenu(ContentControl container)
        {
           
            Menu mainMenu = new Menu();
            this.menuMain = mainMenu;

            MenuItem item = new MenuItem();

            item.Header = VideoTrimWpf.Properties.Resources.MVMainMenuItemFile;
            this.menuitemFile = item;

            MenuItem subitem = new MenuItem();
            subitem.Header = VideoTrimWpf.Properties.Resources.MVMainMenuItemLoadVideo;
            subitem.Click += menuitemLoadVideo_Click;
            subitem.InputGestureText = "Ctrl+O";
            item.Items.Add(subitem);

            Separator separator = new Separator();
            item.Items.Add(separator);

            mainMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = VideoTrimWpf.Properties.Resources.MVMainMenuItemPreference;
            item.PreviewMouseLeftButtonDown += menuitemPreference_PreviewMouseLeftButtonDown;
            this.menuitemPreference = item;
            item = new MenuItem();
            item.Header = VideoTrimWpf.Properties.Resources.MVMainMenuItemHelp;
            item.PreviewMouseLeftButtonDown += menuitemHelp_PreviewMouseLeftButtonDown;
            this.menuitemHelp = item;

            container.Content = mainMenu;

        }


        private void menuitemHelp_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void menuitemPreference_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void menuitemLoadVideo_Click(object sender, RoutedEventArgs e)
        {
            LoadMedia();
        }

        /// <summary>
        /// Mirrors a system mute change unless the user is working the volume slider;
        /// _bSetVolBySystem makes MuteAudio and UnmuteAudio skip changes to the player and slider
        /// that only a user action should make.
        /// </summary>
        void SetMuteFromSys(bool bMute)
        {
            if (_bPauseListeningVolNotification)
            {
                return;
            }

            _bSetVolBySystem = true;
            _bMutedBySystem = bMute;
            if (bMute)
            {
                MuteAudio();
            }
            else
            {
                UnmuteAudio();
            }
        }
        /// <summary>
        /// Moves the slider to the system volume when it differs by more than 0.001, then sets the
        /// player volume through a 500 ms idle-priority timer. Each new notification restarts the
        /// timer, so a burst of changes applies the player volume once; the slider change updates
        /// _slidervol through sldrVolumeControl_ValueChanged before the tick reads it.
        /// </summary>
        void SetVolumeFromSys(double dVol)
        {
            if (_bPauseListeningVolNotification)
            {
                return;
            }
            // set volume in a _sysVolTimer because we may not be able to set it
            //  inside event handler of windows
            _bSetVolBySystem = true;
            if (Math.Abs(sldrVolumeControlBasic.Value - dVol) > 0.001)
            {
                sldrVolumeControlBasic.Value = dVol;

                if (_sysVolTimer != null)
                {
                    _sysVolTimer.Stop();
                }
                else
                {
                    _sysVolTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.SystemIdle);
                    _sysVolTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    _sysVolTimer.Tick += _sysVolTimer_Tick;
                }
                _sysVolTimer.Start();
            }
        }
        private void _sysVolTimer_Tick(Object sender, EventArgs e)
        {
            _sysVolTimer.Stop();
            SetPlayerVolume(_slidervol);
        }
        /// <summary>
        /// Releases the engine parts in a set order: trial info when the mode is not 0, the frame
        /// grabber, flipper and joiner, then the player of the active backend after painting the
        /// host black. The update service is launched last so any pending downloads are handed on
        /// even though the UI is closing.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
			Toolbox.Utils.MVLOG("closing.");
            
            try
            {
                if (m_nAppMode != 0)
                {
                    MVRTL.m_trimerEngine.UpdateTrialVersionInfo();
                }
                MVRTL.m_trimerEngine.ReleaseIFrameGrabber();
                MVRTL.m_trimerEngine.ReleaseFlipResCrop();
                MVRTL.m_trimerEngine.ReleaseJoiner();
            }
            catch (Exception)
            {
            }

            //paint a black screen for the control over it is eliminated
            ctrlhostHXPreviewMVP.PaintBlackScreen(this);

			Toolbox.Utils.MVLOG("\nPaint Closing\n");
            if (m_bMVplayerSupported)
            {
                try
                {
                    MVRTL.m_trimerEngine.ReleaseMVPlayer();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                if (m_bCudaSupported)
                {
                    MVRTL.m_trimerEngine.ReleasePlayer();
                }
            }

            //try to launch update service
            LaunchUpdateService();
        }

        /// <summary>
        /// Asks the engine for the update list path, writes the pending tasks there and, if
        /// anything remains to do and the updater executable sits next to the application, starts
        /// it with the UI language, the XML path, a family name and the application title. The
        /// one-second sleep gives the updater time to read the XML before this process goes on
        /// closing; without an updater the XML is deleted.
        /// </summary>
        private void LaunchUpdateService()
        {
            //this should be done even if the UI is closed before the downloads are completed

            //Write the pending update tasks in the xml file to be read by the updater
            MVRTL.m_trimerEngine.GetUpdateListXml(ref m_xmlUpdatesLog);

            if (m_xmlUpdatesLog.Length > 0)
            {
                if (WriteUpdateListToXML(m_xmlUpdatesLog))
                {
                    //Create update service instance
                    string sAppDirPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                    string appUpdaterPath = System.IO.Path.Combine(sAppDirPath, APPUPDATER); //AppUpdater.exe

                    if (System.IO.File.Exists(appUpdaterPath))
                    {
                        Process updaterProcess = new Process();
                        //launch update service with language and xml file params
                        string arg = " -lang:" + System.Threading.Thread.CurrentThread.CurrentUICulture.Name
                                    + " -xml:\"" + m_xmlUpdatesLog + "\""
                                    + " -family:teban" + " -appname:\"" + VideoTrimWpf.Properties.Resources.MVAppTitle + "\"";

                        Toolbox.Utils.MVLOG("Start appUpdater: " + appUpdaterPath + " arg: " + arg);

                        Process.Start(appUpdaterPath, arg);
                        //wait for it to read the xml file 
                        System.Threading.Thread.Sleep(1000);

                    }
                    else //if the updater does not exist then delete the xml file which was not being read by anyone
                    {
                        DeleteFile(m_xmlUpdatesLog);
                    }
                }
            }
        }

        

        /// <summary>
        /// Writes the update XML only when there are pending tasks. The loop remembers the last
        /// incomplete task, so with tasks 0 and 2 incomplete only task 2's URL is written, as
        /// &lt;updates&gt;&lt;styles/&gt;&lt;common&gt;&lt;url&gt;...&lt;/url&gt;&lt;/common&gt;&lt;/updates&gt;.
        /// If every task is complete the file is still created, then deleted, and false is returned
        /// so no updater is launched.
        /// </summary>
        private bool WriteUpdateListToXML(string sXMLLog)
        {
            int nTaskCount = m_pendingUpdates.Count;
            if (0 >= nTaskCount)
            {
                //No job to do
                return false;
            }

            int i = 0;
            int nUnComplete = -1;
            bool bNeedUpdate = false;

            XmlTextWriter writer = new XmlTextWriter(sXMLLog, null);
            writer.WriteStartDocument(true);

            //saving updates data
            writer.WriteStartElement("updates");

            //Styles
            writer.WriteStartElement("styles");
            for (; i < nTaskCount; i++)
            {
                if (!((UPDATE_TASK)m_pendingUpdates[i]).bCompleted)
                {
                    nUnComplete = i;
                }
            }
            writer.WriteEndElement();

            if (-1 != nUnComplete)
            {
                UPDATE_TASK task = (UPDATE_TASK)m_pendingUpdates[nUnComplete];
                if (!task.bCompleted)
                {
                    writer.WriteStartElement("common");
                    writer.WriteElementString("url", task.sURL);
                    writer.WriteEndElement();
                    bNeedUpdate = true;
                }
            }

            writer.WriteEndElement();

            writer.WriteEndDocument();
            writer.Close();

            if (!bNeedUpdate)
            {
                DeleteFile(sXMLLog);
            }

            return bNeedUpdate;

        }

        /// <summary>
        /// Switches every editing, transport, export and feature button together; MainWindow_Loaded
        /// and RevertToUnloadedState call it with false and then enable loading, options and help
        /// again.
        /// </summary>
        private void EnableAllButtons(bool bEnable)
        {
            btnLoadMedia.IsEnabled = bEnable;

                btnFacebookNet.IsEnabled = bEnable;
                btnYouTubeNet.IsEnabled = bEnable;
                btnShwupNet.IsEnabled = bEnable;

                btnMainTransportPlayDefault.IsEnabled = bEnable;
                btnMainTransportPauseDefault.IsEnabled = bEnable;
                btnMainTransportPrevFrame.IsEnabled = bEnable;
                btnMainTransportNextFrame.IsEnabled = bEnable;
                
                btnInPoint.IsEnabled = bEnable;
                btnOutPoint.IsEnabled = bEnable;

                btnExportToReveal.IsEnabled = bEnable;
                btnOpenOutputFolder.IsEnabled = bEnable;
                btnAddToQueue.IsEnabled = bEnable;

                btnOptions.IsEnabled = bEnable;
                btnHelp.IsEnabled = bEnable;

                sldrPreview.IsEnabled = bEnable;
                sldrVolumeControlBasic.IsEnabled = bEnable;
                btnMuteAudioBasic.IsEnabled = bEnable;

            btnGrabIFrame.IsEnabled = bEnable;
            btnFlipResCrop.IsEnabled = bEnable;
        }
        /// <summary>
        /// Transport, in/out, slider, volume and feature controls only; export buttons are handled
        /// separately by EnableExportButtons because they also depend on a valid selection.
        /// </summary>
        private void EnablePlayerButtons( bool bEnable )
        {
            
                btnMainTransportPlayDefault.IsEnabled = bEnable;
                btnMainTransportPauseDefault.IsEnabled = bEnable;
                btnMainTransportPrevFrame.IsEnabled = bEnable;
                btnMainTransportNextFrame.IsEnabled = bEnable;

                btnOpenOutputFolder.IsEnabled = bEnable;
            btnInPoint.IsEnabled = bEnable;
            btnOutPoint.IsEnabled = bEnable;            
            sldrPreview.IsEnabled = bEnable;
            sldrVolumeControlBasic.IsEnabled = bEnable;
            btnMuteAudioBasic.IsEnabled = bEnable;

            btnGrabIFrame.IsEnabled = bEnable;
            btnFlipResCrop.IsEnabled = bEnable;
        }
        /// <summary>
        /// Share buttons and the add-to-queue button, which are only useful once ValidInOutPoint
        /// accepts the selection.
        /// </summary>
        private void EnableExportButtons(bool bEnable)
        {
                btnFacebookNet.IsEnabled = bEnable;
                btnYouTubeNet.IsEnabled = bEnable;
                btnShwupNet.IsEnabled = bEnable;
                btnAddToQueue.IsEnabled = bEnable;
        }
        /// <summary>
        /// Moves the slider with playback unless the user holds or drags the thumb, which would
        /// fight the user's input. The guard on the total duration avoids dividing by zero.
        /// Position is a fraction: 12 s played of 60 s gives 0.2. Once playback reaches
        /// SelectionEnd the position jumps back to SelectionStart and PlayPauseMedia, seeing the
        /// PLAYING state, pauses there.
        /// </summary>
        private void _timerPlayer_Tick(Object sender, EventArgs e)
        {

            if (sldrPreview.Thumb.IsDragging)
            {
                // Do not update during drag...
                return;
            }
            if (sldrPreview.Thumb.IsMouseCaptured)
            {
                // Wait for the user to drop the thumb...

                return;
            }
            if (_curVideoSource.TsTotalSourceSeconds <= 0)
            {
                return;
            }
            double dSecPlayed = GetSecondsPlayed();
            double dVal = dSecPlayed / _curVideoSource.TsTotalSourceSeconds;
            if (dVal < sldrPreview.SelectionEnd)
            {
                sldrPreview.Value = dVal;
                ShowPlayTime(true, dSecPlayed);
            }
            else
            {
                SeekToSelectionStart();
                PlayPauseMedia();
            }
        }

        /// <summary>
        /// Converts the selection start fraction to seconds (0.25 of 80 s is 20 s) and seeks the
        /// active backend: the MV player takes scaled units (200000000), CUDA a float in seconds
        /// and mediaElementVideo a TimeSpan. The slider and time text are set to match.
        /// </summary>
        private void SeekToSelectionStart()
        {
            if (sldrPreview != null)
            {
                double dPos = sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds;

                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(dPos));
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Seek((float)(dPos));
                    }
                    else
                    {
                        mediaElementVideo.Position = new TimeSpan((long)(dPos * TimeSpan.TicksPerSecond));
                    }
                }
                sldrPreview.Value = sldrPreview.SelectionStart;
                ShowPlayTime(true, dPos);
            }
        }
        /// <summary>
        /// Same as SeekToSelectionStart for the end point, except that mediaElementVideo is stopped
        /// when the end falls at or beyond the total duration instead of setting a position there.
        /// </summary>
        private void SeekToSelectionEnd()
        {
            if (sldrPreview != null)
            {
                double dPos = sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds;

                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(dPos));
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Seek((float)(dPos));
                    }
                    else if (dPos >= _curVideoSource.TsTotalSourceSeconds)
                    {
                        mediaElementVideo.Stop();
                    }
                    else
                    {
                        mediaElementVideo.Position = new TimeSpan((long)(dPos * TimeSpan.TicksPerSecond));
                    }
                }
                sldrPreview.Value = sldrPreview.SelectionEnd;
                ShowPlayTime(true, dPos);
            }
        }

        /// <summary>
        /// Stops the active backend, resets the slider and time to 0 and the state to STOPPED, then
        /// stops the playback timer so no tick moves the slider again.
        /// </summary>
        private void StopPlayer()
        {
            if (m_bMVplayerSupported)
            {
                try
                {
                    MVRTL.m_trimerEngine.StopMVPlayer();
                }
                catch (Exception)
                {
                }
                
            }
            else
            {
                if (m_bCudaSupported)
                {
                    MVRTL.m_trimerEngine.Stop();
                }
                else
                {
                    mediaElementVideo.Stop();
                }
            }
            sldrPreview.Value = 0;
            ShowPlayTime(true, 0);
            m_MVPreviewState = MV_PREVIEW_STATE.STOPPED;
            UpdatePlayUI();

            _timerPlayer.Stop();
        }
        /// <summary>
        /// Reads the current position in seconds from the active backend; a failing MV player call
        /// leaves 0.
        /// </summary>
        private double GetSecondsPlayed()
        {
            double dSecPlayed = 0.0;
            if (m_bMVplayerSupported)
            {
                //note: position !
                try
                {
                    MVRTL.m_trimerEngine.GetMVPlayerPosition(ref dSecPlayed);
                }
                catch (Exception)
                {
                }
                
            }
            else
            {
                if (m_bCudaSupported)
                {
                    float fPos = 0;
                    MVRTL.m_trimerEngine.GetPosition(ref fPos);
                    dSecPlayed = fPos;
                }
                else
                {
                    dSecPlayed = mediaElementVideo.Position.TotalSeconds;
                    if (dSecPlayed == 0 && sldrPreview.Value == 1)
                    {
                        // bad hack 
                        dSecPlayed = _curVideoSource.TsTotalSourceSeconds;
                    }
                }
            }
            return dSecPlayed;
        }

        /// <summary>
        /// Loads the first dropped file that IsFileSupported accepts and ignores the rest; when
        /// none is accepted, an unsupported-format message is shown.
        /// </summary>
        private void MainWindow_Drop(object sender, DragEventArgs e)
        {
            _bExitApplication = false;

            HideVideoInfo();

            String[] sFiles = e.Data.GetData("FileDrop") as String[];
            int i;
            if (sFiles != null && sFiles.Length > 0)
            {
                for (i = 0; i < sFiles.Length; i++)
                {
                    if (IsFileSupported(sFiles[i]))
                    {
                        PauseMediaIfPlaying(false);
                        LoadVideoFile(sFiles[i]);
                        return;
                    }
                }
            }
            //do not load
            HyperlinkMessageBox msgBox=new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageFormatUnsupported, VideoTrimWpf.Properties.Resources.MVAppTitle,m_sTVCWebPageURL, this);
            msgBox.ShowDialog();
        }


        /// <summary>
        /// Seconds to the MV player's integer units: 2.5 s becomes 25000000.
        /// </summary>
        private ulong ScaleUpToULong(double position)
        {
            return (ulong)(position * m_dMVPlayerScaleFactor);
        }

        /// <summary>
        /// Steps back to a whole second, clamped to the selection start; the CUDA backend does
        /// nothing. MV player: 7.3 s minus 0.5 is 6.8, truncated to 6; positions under 1 s are not
        /// reduced, so 0.6 becomes 0. mediaElementVideo: 7.5 s gives 7.0, which is whole, so the
        /// target becomes 6; 7.3 gives 6.8 and then 6. A target before the selection start seeks to
        /// the start itself.
        /// </summary>
        private void GoToPrevFrame()
        {
            if (sldrPreview.Value <= sldrPreview.SelectionStart)
            {
                return; 
            }

            HideThumbnailGrid();

            if (m_bMVplayerSupported)
            {
                double fPosInSecCur = GetSecondsPlayed();
                if (fPosInSecCur >= 1)
                {
                    fPosInSecCur = fPosInSecCur - 0.5;
                }
                int nPosInSecPrev = (int)fPosInSecCur;

                //get the start selection position
                double fPosInSecStart = sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds;
                if (nPosInSecPrev < fPosInSecStart)
                {
                    //previous position is still less then the start 
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(fPosInSecStart));
                    }
                    catch (Exception)
                    {
                    }
                    
                    sldrPreview.Value = sldrPreview.SelectionStart;
                    ShowPlayTime(true, fPosInSecStart);
                }
                else
                {
                    //seek
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(nPosInSecPrev));
                    }
                    catch (Exception)
                    {
                    }
                    
                    sldrPreview.Value = nPosInSecPrev / _curVideoSource.TsTotalSourceSeconds;
                    ShowPlayTime(true, nPosInSecPrev);
                }
            }
            else
            {
                if (m_bCudaSupported)
                {
                    return;
                }
                else
                {
                    double fPosInSecCur = mediaElementVideo.Position.TotalMilliseconds / 1000 - 0.5;
                    int nPosInSecPrev = (int)fPosInSecCur;
                    if (fPosInSecCur % 1 == 0)
                    {
                        nPosInSecPrev--;
                    }
                    double fPosInSecStart = sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds;

                    {
                        if (nPosInSecPrev < fPosInSecStart)
                        {
                            mediaElementVideo.Position = new TimeSpan((long)(fPosInSecStart * TimeSpan.TicksPerSecond));
                            sldrPreview.Value = sldrPreview.SelectionStart;
                            ShowPlayTime(true, fPosInSecStart);
                        }
                        else
                        {
                            mediaElementVideo.Position = new TimeSpan((long)nPosInSecPrev * TimeSpan.TicksPerSecond);
                            sldrPreview.Value = nPosInSecPrev / _curVideoSource.TsTotalSourceSeconds;
                            ShowPlayTime(true, nPosInSecPrev);
                        }
                    }
                }
            }
        }
        private void btnMainTransportPrevFrame_Click(object sender, RoutedEventArgs e)
        {
            GoToPrevFrame();
        }
        /// <summary>
        /// Steps forward to a whole second, clamped to the selection end; CUDA does nothing. 7.3 s
        /// plus 0.5 is 7.8, truncated to 7 and raised to 8 because 7.8 is not whole; 7.5 gives 8.0,
        /// which stays 8. A target past the selection end seeks to the end instead.
        /// </summary>
        private void GoToNextFrame()
        {
            if (sldrPreview.Value >= sldrPreview.SelectionEnd)
            {
                return; 
            }

            HideThumbnailGrid();

            if (m_bMVplayerSupported)
            {
                double fPosInSecCur = GetSecondsPlayed();
                fPosInSecCur = fPosInSecCur + 0.5;
                int nPosInSecNext = (int)fPosInSecCur;
                if (fPosInSecCur % 1 != 0)
                {
                    nPosInSecNext++;
                }

                //get the end selection position
                double fPosInSecEnd = sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds;
                if (nPosInSecNext > fPosInSecEnd)
                {
                    //next position is beyond the end
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(fPosInSecEnd));
                    }
                    catch (Exception)
                    {
                    }
                    
                    sldrPreview.Value = sldrPreview.SelectionEnd;
                    ShowPlayTime(true, fPosInSecEnd);
                }
                else
                {
                    //seek
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(nPosInSecNext));
                    }
                    catch (Exception)
                    {
                    }
                    
                    sldrPreview.Value = nPosInSecNext / _curVideoSource.TsTotalSourceSeconds;
                    ShowPlayTime(true, nPosInSecNext);
                }
            }
            else
            {
                if (m_bCudaSupported)
                {
                    return;
                }
                else
                {
                    double fPosInSecCur = mediaElementVideo.Position.TotalMilliseconds / 1000 + 0.5;
                    int nPosInSecNext = (int)fPosInSecCur;
                    if (fPosInSecCur % 1 != 0)
                    {
                        nPosInSecNext++;
                    }
                    double fPosInSecEnd = sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds;

                    {
                        if (nPosInSecNext > fPosInSecEnd)
                        {
                            mediaElementVideo.Position = new TimeSpan((long)fPosInSecEnd * TimeSpan.TicksPerSecond);
                            sldrPreview.Value = sldrPreview.SelectionEnd;
                            ShowPlayTime(true, fPosInSecEnd);
                        }
                        else
                        {
                            mediaElementVideo.Position = new TimeSpan((long)nPosInSecNext * TimeSpan.TicksPerSecond);
                            sldrPreview.Value = nPosInSecNext / _curVideoSource.TsTotalSourceSeconds;
                            ShowPlayTime(true, nPosInSecNext);
                        }
                    }

                }
            }
        }
        private void btnMainTransportNextFrame_Click(object sender, RoutedEventArgs e)
        {
            GoToNextFrame();
        }
        private void btnMainTransportPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayPauseMedia();
        }

        /// <summary>
        /// Shows either the play or the pause button, never both, according to m_MVPreviewState.
        /// </summary>
        private void UpdatePlayUI()
        {
            if (m_MVPreviewState == MV_PREVIEW_STATE.PLAYING)
            {
                btnMainTransportPlayDefault.Visibility = Visibility.Collapsed;
                btnMainTransportPauseDefault.Visibility = Visibility.Visible;
            }
            else
            {
                btnMainTransportPlayDefault.Visibility = Visibility.Visible;
                btnMainTransportPauseDefault.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Toggles playback from the stored state instead of asking the player. Pausing also stops
        /// the slider timer. Playing first shows the player grid and, when the position is already
        /// at or past the selection end, restarts from the selection start, so play always stays
        /// inside the selection. Clearing _NeedContinuePlay at entry ends any pending resume from
        /// PauseMediaIfPlaying.
        /// </summary>
        private void PlayPauseMedia()
        {
            _NeedContinuePlay = false;
            if (_curVideoSource == null)
            {
                return;
            }

            if (m_MVPreviewState == MV_PREVIEW_STATE.PLAYING)
            {
                m_MVPreviewState = MV_PREVIEW_STATE.PAUSED;
                UpdatePlayUI();
                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.PauseMVPlayer();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Pause();
                    }
                    else
                    {
                        mediaElementVideo.Pause();
                    }
                }
                _timerPlayer.Stop();
            }
            else
            {
                HideThumbnailGrid();
                double fPosInSec = GetSecondsPlayed();
                double fPos = fPosInSec / _curVideoSource.TsTotalSourceSeconds;
                if (fPos >= sldrPreview.SelectionEnd)
                {
                    //seek to start
                    SeekToSelectionStart();
                }

                m_MVPreviewState = MV_PREVIEW_STATE.PLAYING;
                UpdatePlayUI();
                if (m_bMVplayerSupported)
                {
                   try
                    {
                        MVRTL.m_trimerEngine.PlayMVPlayer();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Play();
                    }
                    else
                    {
                        mediaElementVideo.Play();
                    }
                }
                _timerPlayer.Start();
            }
        }
        /// <summary>
        /// Pauses only when playing. Passing true records that playback should resume; callers such
        /// as MarkInPoint and MainWindow_SizeChanged check _NeedContinuePlay after their work and
        /// call PlayPauseMedia to resume. When the media is not playing the flag is left as it was.
        /// </summary>
        private void PauseMediaIfPlaying(bool bContinuePlayAfterComplete)
        {
            if (_curVideoSource == null)
            {
                return;
            }
            if (m_MVPreviewState == MV_PREVIEW_STATE.PLAYING)
            {
                _NeedContinuePlay = bContinuePlayAfterComplete;
                m_MVPreviewState = MV_PREVIEW_STATE.PAUSED;
                UpdatePlayUI();
                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.PauseMVPlayer();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Pause();
                    }
                    else
                    {
                        mediaElementVideo.Pause();
                    }
                }
                _timerPlayer.Stop();
            }
        }
        /// <summary>
        /// Takes the in point from the slider value, not the player position, so the mark matches
        /// what the slider shows. The selection start is moved first, then CheckMinimumInOutGap may
        /// pull it back to keep at least one second before the out point; the texts and export
        /// buttons follow the result, and playback resumes if it was running.
        /// </summary>
        private void MarkInPoint()
        {
            PauseMediaIfPlaying(true);
            if (_curVideoSource == null)
            {
                return;
            }

            double fPosInSec = GetSecondsPlayed();
            // Slider values are fractions of the total duration: 0.4 of a 50 s video gives an in
            // point of 20 s.
            _curVideoSource.InPointSeconds = sldrPreview.Value * _curVideoSource.TsTotalSourceSeconds;

            sldrPreview.SelectionStart = sldrPreview.Value;

            CheckMinimumInOutGap(true);

            //update tracker location
            UpdateInOutInfoLabel(_curVideoSource.InPointSeconds, _curVideoSource.OutPointSeconds);
            UpdateStartEndText(true);

            if (ValidInOutPoint(_curVideoSource))
            {
                EnableExportButtons(true);
            }
            else
            {
                EnableExportButtons(false);
            }

            //auto play the video if already playing
            if (_NeedContinuePlay)
            {
                PlayPauseMedia();
            }
        }


        private void InPoint_Click(object sender, RoutedEventArgs e)
        {
            MarkInPoint();
        }


        private void UpdateInOutInfoLabel(double dInSeconds, double dOutSeconds)
        {
            if (_curVideoSource == null)
            {
                return;
            }

            double fInCurrentPosInPercentage = (dInSeconds / _curVideoSource.TsTotalSourceSeconds);
            double fInCurrentPosInMargin = _textBlockInOutDurMarginLeftDefault + (fInCurrentPosInPercentage * _textBlockInOutDurFullWidth);

            double fOutCurrentPosInPercentage = 1 - (dOutSeconds / _curVideoSource.TsTotalSourceSeconds);
            double fOutCurrentPosInMargin = _textBlockInOutDurMarginRightDefault + (fOutCurrentPosInPercentage * _textBlockInOutDurFullWidth);

            if ((fInCurrentPosInMargin + fOutCurrentPosInMargin + _TB_INOUTDUR_MIN_WIDTH) >= _textBlockInOutDurFullWidth)
            {
                //set to the center of the "sum" of in and out sliders
                double fInfoCenterPos = (fInCurrentPosInPercentage + (dOutSeconds / _curVideoSource.TsTotalSourceSeconds)) * (_textBlockInOutDurFullWidth) / 2;
                fInCurrentPosInMargin = fInfoCenterPos - 30 + _MEDIA_SLIDER_THUMB_WIDTH_HALF;
                fOutCurrentPosInMargin = _textBlockInOutDurFullWidth - fInfoCenterPos - 30 + _MEDIA_SLIDER_THUMB_WIDTH_HALF;
            }
        }

        /// <summary>
        /// Mirror of MarkInPoint for the out point: slider value to OutPointSeconds, selection end
        /// moved, at least one second after the in point enforced, texts and export buttons
        /// updated, playback resumed.
        /// </summary>
        private void MarkOutPoint()
        {
            PauseMediaIfPlaying(true);

            if (_curVideoSource == null)
            {
                return;
            }

            double fPosInSec = GetSecondsPlayed();
            _curVideoSource.OutPointSeconds = sldrPreview.Value * _curVideoSource.TsTotalSourceSeconds;

            sldrPreview.SelectionEnd = sldrPreview.Value;

            CheckMinimumInOutGap(false);

            //update tracker location
            UpdateInOutInfoLabel(_curVideoSource.InPointSeconds, _curVideoSource.OutPointSeconds);
            UpdateStartEndText(false);

            if (ValidInOutPoint(_curVideoSource))
            {
                EnableExportButtons(true);
            }
            else
            {
                EnableExportButtons(false);
            }

            //auto play the video if already playing
            if (_NeedContinuePlay)
            {
                PlayPauseMedia();
            }
        }


        private void OutPoint_Click(object sender, RoutedEventArgs e)
        {
            MarkOutPoint();
        }
        /// <summary>
        /// Uses the engine's remembered input folder, or the user's video folder when none has been
        /// stored yet.
        /// </summary>
        private string GetLastVideoFolder()
        {
            string sLastFolder = "";
            try
            {
                MVRTL.m_trimerEngine.GetLastInputFolder(ref sLastFolder);
            }
            catch (Exception)
            {
            }

            if (sLastFolder.Length==0)
            {
                sLastFolder = GetMyVideoFolder(); 
            }
            return sLastFolder;
        }

        private void btnLoadMedia_Click(object sender, RoutedEventArgs e)
        {
            StartLoadMedia();
        }
        /// <summary>
        /// Clears the exit flag from an earlier failed load and pauses without planning to resume
        /// before the file dialog opens.
        /// </summary>
        private void StartLoadMedia()
        {
            _bExitApplication = false;
            PauseMediaIfPlaying(false);
            LoadMedia();
        }

        private void _timerLoadMedia_Tick(Object sender, EventArgs e)
        {

            _timerLoadMedia.Stop();

        }

        /// <summary>
        /// Opens the file dialog at the last used folder. Dropping is disabled while it is open so
        /// a drop cannot start a second load, and it is enabled again on every way out. An
        /// unsupported file shows a message and loads nothing. The folder is stored as the path up
        /// to and including the last backslash, e.g. "D:\clips\a.mp4" gives "D:\clips\", and only
        /// when it differs from the last folder.
        /// </summary>
        private void LoadMedia()
        {
            this.AllowDrop = false;
            string sLastFolder = GetLastVideoFolder();
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();

            openFileDlg.InitialDirectory = sLastFolder;
            openFileDlg.Multiselect = false;
            openFileDlg.Title = VideoTrimWpf.Properties.Resources.CaptionLoadVideoFileDialog;
            openFileDlg.Filter = VideoTrimWpf.Properties.Resources.FilterLoadVideoFileDialog;
            System.Windows.Forms.DialogResult result = openFileDlg.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                string[] sFileArray = openFileDlg.FileNames;

                if (sFileArray.Length > 0)
                {
                    if (!IsFileSupported(sFileArray[0]))
                    {
                        //do not load an unsupported type file
                        HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageFormatUnsupported, VideoTrimWpf.Properties.Resources.MVAppTitle, m_sTVCWebPageURL, this);
                        msgBox.ShowDialog();
                        this.AllowDrop = true;
                        return;
                    }

                    string path = sFileArray[0];
                    //save folder to registry
                    int nLength = path.LastIndexOf("\\") + 1;
                    string sNewFolder = path.Substring(0, nLength);
                    if (sNewFolder != sLastFolder)
                    {
                        try
                        {
                            MVRTL.m_trimerEngine.SetLastInputFolder( sNewFolder );
                        }
                        catch (Exception)
                        {
                        }
                    }
                    //do load Video
                    LoadVideoFile(path);
                }
            }

            SetKeyboardFocus();
            this.AllowDrop = true;

        }


        /// <summary>
        /// Reloading the file already shown does nothing. Otherwise it shows the wait cursor and
        /// the backend's grid, empties the queue and its total, creates a fresh VideoSource and
        /// disables player and export controls. The actual load runs from _timerLoadVideo, giving
        /// the dispatcher a 200 ms pause to process these UI changes before the blocking engine
        /// calls.
        /// </summary>
        private void LoadVideoFile(string sFilePath)
        {
            if (_curVideoSource != null)
            {
                if (_curVideoSource.VideoFilePath == sFilePath)
                {
                    return;
                }
            }

            Mouse.OverrideCursor = Cursors.Wait;
            HideVideoInfo();

            instructionsGrid.Visibility = Visibility.Collapsed;
            thumbnailGrid.Visibility = Visibility.Hidden;
            if (m_bMVplayerSupported)
            {
                playerGridMF.Visibility = Visibility.Collapsed;
                playerGridCuda.Visibility = Visibility.Collapsed;
                playerGridMV.Visibility = Visibility.Visible;
            }
            else
            {
                if (m_bCudaSupported)
                {
                    playerGridMF.Visibility = Visibility.Collapsed;
                    playerGridCuda.Visibility = Visibility.Visible;
                    playerGridMV.Visibility = Visibility.Collapsed;
                }
                else
                {
                    playerGridMF.Visibility = Visibility.Visible;
                    playerGridCuda.Visibility = Visibility.Collapsed;
                    playerGridMV.Visibility = Visibility.Collapsed;
                }
            }

            _vSourceList.Clear();
            textBlockNoClips.Visibility = Visibility.Visible;

			_dTotalQueueLength = 0;
            UpdateTotalQueueLengthText();
            btnExportToReveal.IsEnabled = false;

            _curVideoSource = new VideoSource(sFilePath);

            EnablePlayerButtons(false);
            EnableExportButtons(false);
            //safe to load file
            _timerLoadVideo.Start();
        }

        /// <summary>
        /// One-shot tick: stops before loading so LoadVideoPlayer runs once per LoadVideoFile.
        /// </summary>
        private void _timerLoadVideo_Tick(Object sender, EventArgs e)
        {
            _timerLoadVideo.Stop();

            LoadVideoPlayer();
        }
        /// <summary>
        /// Accepts a file by the text after its last dot, compared in lower case: "clip.MOV"
        /// passes, "clip.mp4.bak" and a name without a dot do not. The content is not checked here;
        /// LoadVideoPlayer reports unreadable files.
        /// </summary>
        private bool IsFileSupported(string sVideoPath)
        {
            //suffix verify
            if (sVideoPath.Length <= 0)
            {
                return false;
            }

            int nIndex = sVideoPath.LastIndexOf('.');
            if (nIndex == -1)
            {
                return false;
            }
            string sExtSuffix = sVideoPath.Substring(sVideoPath.LastIndexOf('.'));
            string sExtSuffixLower = sExtSuffix.ToLower();
            if (sExtSuffixLower != ".mp4" && sExtSuffixLower != ".mov")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Back to the empty state: no player grid, instructions visible, selection covering the
        /// whole slider and the thumb at 0.
        /// </summary>
        private void resetSliderAndGrids()
        {
            playerGridMF.Visibility = Visibility.Collapsed;
            playerGridCuda.Visibility = Visibility.Collapsed;
            playerGridMV.Visibility = Visibility.Collapsed;
            thumbnailGrid.Visibility = Visibility.Hidden;
            instructionsGrid.Visibility = Visibility.Visible;

            sldrPreview.SelectionStart = 0.0;
            sldrPreview.SelectionEnd = 1;
            sldrPreview.Value = 0;
        }

        void SetKeyboardFocus()
        {
            System.Windows.Input.Keyboard.Focus(btnMainTransportPlayDefault);
        }

        /// <summary>
        /// Called after a failed load: marks the load as abandoned, resets the slider and grids,
        /// drops the current clip and restores the cursor.
        /// </summary>
        private void ExitAndReset()
        {
            _bExitApplication = true;
            resetSliderAndGrids();
            _curVideoSource = null;
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// _IsSeekingMedia guards DoSeekMedia against re-entry; _NeedMoreSeek records a seek
        /// requested meanwhile; _NeedContinuePlay records that playback was paused by
        /// PauseMediaIfPlaying(true) and should resume.
        /// </summary>
        private bool _IsSeekingMedia;
        private bool _NeedMoreSeek;
        private bool _NeedContinuePlay;

        /// <summary>
        /// Opens the current clip in the active backend. The MV branch goes through a chain of
        /// checks, each showing a message, logging and calling ExitAndReset on failure: the load
        /// call, its valid flag, CheckMedia, the video-present value (-1 for an unsupported audio
        /// format, 0 for no usable video) and a positive frame size. Only then are the host sized,
        /// the slider set to the full duration and the controls enabled. The CUDA branch takes its
        /// duration from the engine; the mediaElementVideo branch only opens the media and leaves
        /// the rest to mediaElementVideo_MediaOpened.
        /// </summary>
        private void LoadVideoPlayer()
        {
            int bValidInit = 0;
            if (m_bMVplayerSupported)
            {
                double dTSTotalDS = 0.0;

                try
                {
                    MVRTL.m_trimerEngine.LoadMVPlayerVideoFile(_curVideoSource.VideoFilePath, ref dTSTotalDS, ref bValidInit);
                }
                catch (Exception)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageLoadVideoFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                    msgBox.ShowDialog();
                    Toolbox.Utils.MVLOG("Load Failed. Reason: Exception caught from LoadMVPlayerVideoFile call");
                    ExitAndReset();
                    return;
                }

                if (bValidInit == 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageUnsupportedVideo, VideoTrimWpf.Properties.Resources.MVAppTitle, m_sTVCWebPageURL, this);
                    msgBox.ShowDialog();
                    Toolbox.Utils.MVLOG("Load Failed. Reason: Demuxing Failed OR Unsupported video/audio formats");
                    ExitAndReset();
                    return;
                }

                int vidpresent = 0;

                try
                {
                    MVRTL.m_trimerEngine.CheckMedia(_curVideoSource.VideoFilePath, ref vid_width, ref vid_height, ref vid_framerate, ref vidpresent);
                }
                catch (Exception)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageLoadVideoFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                    msgBox.ShowDialog();
                    Toolbox.Utils.MVLOG("Load Failed. Reason: Exception caught from CheckMedia call");
                    ExitAndReset();         
                    return;
                }
                
                if(vidpresent == -1)
                {
                     HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageUnsupportedAudioFormat, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                     msgBox.ShowDialog();
                     Toolbox.Utils.MVLOG("Load Failed. Reason: Unsupported audio format (like PCM) of MOV file");
                     ExitAndReset();
                     return;
                }
                if ( vidpresent == 0 )
                {
                     HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageUnsupportedVideo, VideoTrimWpf.Properties.Resources.MVAppTitle, m_sTVCWebPageURL, this);
                     msgBox.ShowDialog();
				     Toolbox.Utils.MVLOG("Load Failed. Reason: Demuxing Failed OR Unsupported video/audio formats");
                     ExitAndReset();
                     return ;
                }

                if (vid_width <= 0 || vid_height <= 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageUnsupportedVideo, VideoTrimWpf.Properties.Resources.MVAppTitle, m_sTVCWebPageURL, this);
                    msgBox.ShowDialog();
                    Toolbox.Utils.MVLOG("Load Failed. Reason: Video width or height <= 0");
                    ExitAndReset();
                    return;
                }

                // vid_width and vid_height are known to be positive here, so the aspect
                // calculation in ControlHostResize cannot divide by zero.
                ControlHostResize(true);

                if (_bExitApplication)
                {
                    return;
                }

                InitPlayerSliderBar(dTSTotalDS);

                // A new clip starts with the whole video selected; the out point is the total
                // duration.
                _curVideoSource.OutPointSeconds = dTSTotalDS;
                UpdateSourceVideoInfo(_curVideoSource.VideoFilePath, dTSTotalDS);
                ShowVideoSourceInfo();

                EnablePlayerButtons(true);
                UpdateStartEndText();
                SetKeyboardFocus();
                // A new file starts the count of trims again, which _timerCheckTrimProgress_Tick
                // uses to decide whether a failed trim resets the window.
                m_nSuccessfulTrims = 0;

                Mouse.OverrideCursor = null;
            }
            else
            {
                if (m_bCudaSupported)
                {
                    MVRTL.m_trimerEngine.SetWindowHandle((uint)(ctrlhostHXPreview.Handler));
                    // Placeholder duration; LoadVideoFile writes the real value through the ref
                    // parameter.
                    float fTotalDurationSeconds = 20;

                    MVRTL.m_trimerEngine.LoadVideoFile(_curVideoSource.VideoFilePath,
                                                        ref fTotalDurationSeconds, ref bValidInit);

                    if (bValidInit == 0)
                    {
                        //show a dialog error 
                        HyperlinkMessageBox msgBox1 = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageLoadVideoFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                        msgBox1.ShowDialog();
                        _curVideoSource = null;
                        return;
                    }
                    InitPlayerSliderBar(fTotalDurationSeconds);
                    _curVideoSource.OutPointSeconds = fTotalDurationSeconds;
                    UpdateSourceVideoInfo(_curVideoSource.VideoFilePath, fTotalDurationSeconds);
                    EnablePlayerButtons(true);
                }
                else
                {
                    //cuda is not used.. 
                    mediaElementVideo.ScrubbingEnabled = true;
                    mediaElementVideo.Visibility = Visibility.Visible;
                    if (_curVideoSource != null)
                    {
                        mediaElementVideo.Source = new Uri(_curVideoSource.VideoFilePath);
                    }

                    // Play followed by Pause makes mediaElementVideo open the media and raise
                    // MediaOpened, where the duration and size become known.
                    mediaElementVideo.Play();
                    mediaElementVideo.Pause();
                    Mouse.OverrideCursor = null;

                
                }
            }
            // PauseMVPlayer is called whenever either engine flag is set, after the load, so the
            // preview starts out paused.
            if (m_bMVplayerSupported || m_bCudaSupported)
            {
                //pause
                try
                {
                    MVRTL.m_trimerEngine.PauseMVPlayer();
                }
                catch (Exception)
                {
                }
                    
            }
        }

        /// <summary>
        /// Paints the host black on every paint event; each preview state also writes its own log
        /// entry.
        /// </summary>
        private void ctrlhostHXPreviewMVP_Paint(object sender, RoutedEventArgs e)
        {
            //repaint for the updated video
            ctrlhostHXPreviewMVP.PaintBlackScreen(this);

            switch(m_MVPreviewState)
            {
                case MV_PREVIEW_STATE.NULL:
                  //paint a black screen for the control over it is eliminated
                    ctrlhostHXPreviewMVP.PaintBlackScreen(this);
				    Toolbox.Utils.MVLOG("\nPaint Event NULL\n");
                    break;
                case MV_PREVIEW_STATE.PAUSED:
                    //paint a black screen for the control over it is eliminated
                    ctrlhostHXPreviewMVP.PaintBlackScreen(this);
				    Toolbox.Utils.MVLOG("\nPaint Event Paused\n");
                    break;
                case MV_PREVIEW_STATE.PLAYING:
                    //paint a black screen for the control over it is eliminated
                    ctrlhostHXPreviewMVP.PaintBlackScreen(this);
				    Toolbox.Utils.MVLOG("\nPaint Event Playing\n");
                    break;
            }
        }


        /// <summary>
        /// Shows the time, duration, name, slider info, resolution and frame rate texts together
        /// once a file is loaded; HideVideoInfo hides the same set.
        /// </summary>
        private void ShowVideoSourceInfo()
        {
            textBlockPlayTime.Visibility = Visibility.Visible;
            textBlockVideoDur.Visibility = Visibility.Visible;
            textBlockVideoName.Visibility = Visibility.Visible;
            stackSliderInfoPanel.Visibility = Visibility.Visible;
            textBlockVideoResolution.Visibility = Visibility.Visible;
            textBlockVideoFrameRate.Visibility = Visibility.Visible;
        }
        private void HideVideoInfo()
        {
            textBlockPlayTime.Visibility = Visibility.Hidden;
            textBlockVideoDur.Visibility = Visibility.Hidden;
            textBlockVideoName.Visibility = Visibility.Hidden;
            stackSliderInfoPanel.Visibility = Visibility.Hidden;
            textBlockVideoResolution.Visibility = Visibility.Hidden;
            textBlockVideoFrameRate.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Shows the file name after the last backslash, or after the last slash when there is
        /// none; a path with neither leaves the old name text. The frame rate is rounded to two
        /// decimals, so 29.97002997 shows as "29.97fps", and a rate of 0 or less shows nothing.
        /// </summary>
        private void UpdateSourceVideoInfo(string videoFilePath, double dTotalSeconds)
        {
            int nIndex = videoFilePath.LastIndexOf("\\");
            if ( nIndex == -1)
            {
                nIndex = videoFilePath.LastIndexOf("/");
            }
            if (nIndex != -1)
            {
                string sFileName = videoFilePath.Substring(nIndex + 1);
                textBlockVideoName.Text = sFileName;
                textBlockVideoName.ToolTip = sFileName;
            }
            textBlockVideoDur.Text = ConvertDurationToText(dTotalSeconds);

            textBlockVideoResolution.Text = vid_width.ToString() + " x " + vid_height.ToString();
            if (vid_framerate > 0)
            {
                textBlockVideoFrameRate.Text = Math.Round(vid_framerate, 2) + "fps";
            }
            else
            {
                textBlockVideoFrameRate.Text = "";
            }
        }


        /// <summary>
        /// Shows the time as HH:MM:SS through ConvertDurationToText, or collapses the text when
        /// bShow is false.
        /// </summary>
        private void ShowPlayTime(bool bShow, double dPlayTime)
        {
            if (bShow)
            {
                textBlockPlayTime.Visibility = Visibility.Visible;
                textBlockPlayTime.Text = ConvertDurationToText(dPlayTime);
            }
            else
            {
                textBlockPlayTime.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs only when the duration is a real TimeSpan; otherwise nothing is set up. The frame
        /// size comes from the element here, because this backend never calls CheckMedia.
        /// </summary>
        private void mediaElementVideo_MediaOpened(object sender, RoutedEventArgs e)
        {
            System.TimeSpan tsDuration;
            if (mediaElementVideo.NaturalDuration.HasTimeSpan)
            {
                tsDuration = mediaElementVideo.NaturalDuration.TimeSpan;
                InitPlayerSliderBar(tsDuration.TotalSeconds);

                //assume outpoint is total duration
                _curVideoSource.OutPointSeconds = tsDuration.TotalSeconds;

                //make crop window size right
                vid_width = mediaElementVideo.NaturalVideoWidth;
                vid_height = mediaElementVideo.NaturalVideoHeight;
                ControlHostResize(true);

                InitPlayerSliderBar(tsDuration.TotalSeconds);

                ShowVideoSourceInfo();
                UpdateStartEndText();
                SetKeyboardFocus();
                m_nSuccessfulTrims = 0;

                UpdateSourceVideoInfo(_curVideoSource.VideoFilePath, tsDuration.TotalSeconds);
                EnablePlayerButtons(true);
            }
        }

        /// <summary>
        /// Load failures of mediaElementVideo are only reported; the current clip stays as it was.
        /// </summary>
        private void mediaElementVideo_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Failed to load media, please select another media.");
            msgBox.ShowDialog();
        }
        /// <summary>
        /// Sets up the slider for a clip of tsTotalSeconds; _curVideoSource must already be set
        /// since its duration is written first. Stored in and out points become fractions: in 15 s
        /// of 60 s gives 0.25. The end is raised before the start is set so the start never lies
        /// past the end, a missing in or out point means 0 or 1, and the thumb is put at the
        /// selection start.
        /// </summary>
        private void InitPlayerSliderBar(double tsTotalSeconds)
        {
            _curVideoSource.TsTotalSourceSeconds = tsTotalSeconds;
            sldrPreview.IsEnabled = true;
            sldrPreview.IsSelectionRangeEnabled = true;

            if (_curVideoSource == null || _curVideoSource.InPointSeconds <= 0)
            {
                sldrPreview.SelectionStart = 0.0;
            }
            else
            {
                double fSelStart = _curVideoSource.InPointSeconds / tsTotalSeconds;
                if (sldrPreview.SelectionEnd < fSelStart)
                {
                    sldrPreview.SelectionEnd = fSelStart;
                }
                sldrPreview.SelectionStart = fSelStart;
            }
            if (_curVideoSource == null || _curVideoSource.OutPointSeconds <= 0)
            {
                sldrPreview.SelectionEnd = 1;
            }
            else
            {
                double fSelEnd = _curVideoSource.OutPointSeconds / tsTotalSeconds;            
                sldrPreview.SelectionEnd = fSelEnd;
            }
            // The minimum selection span is 0.1 s expressed as a fraction: for a 60 s video,
            // 0.1/60 is about 0.00167.
            sldrPreview.MinSelectionRange = 0.1 / tsTotalSeconds;
            sldrPreview.SnapRange = 0.05;

            sldrPreview.Value = sldrPreview.SelectionStart;
            ShowPlayTime(true, sldrPreview.SelectionStart * tsTotalSeconds);

            //update the in and out duration label to start and end user setting
            UpdateInOutInfoLabel(sldrPreview.SelectionStart * tsTotalSeconds, sldrPreview.SelectionEnd * tsTotalSeconds);
            UpdateStartEndText();
        }

        /// <summary>
        /// Called when a selection thumb drag starts: pauses playback without planning to resume,
        /// or just shows the player grid when nothing is playing.
        /// </summary>
        private void VideoTrimStarted()
        {
            if (m_MVPreviewState == MV_PREVIEW_STATE.PLAYING)
            {
                m_MVPreviewState = MV_PREVIEW_STATE.PAUSED;
                UpdatePlayUI();
                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.PauseMVPlayer();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Pause();
                    }
                    else
                    {
                        mediaElementVideo.Pause();
                    }
                }
                _timerPlayer.Stop();
            }
            else
            {
                HideThumbnailGrid();
            }
        }
        /// <summary>
        /// Refreshes only the start or only the end time text, converting the selection fraction
        /// back to seconds.
        /// </summary>
        private void UpdateStartEndText(bool bStart)
        {
            if (bStart)
            {
                textBlockSelectionStart.Text = ConvertDurationToText(sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds);
            }
            else
            {
                textBlockSelectionEnd.Text = ConvertDurationToText(sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds);
            }
        }
        private void UpdateStartEndText()
        {
            textBlockSelectionStart.Text = ConvertDurationToText(sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds);
            textBlockSelectionEnd.Text = ConvertDurationToText(sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds);
        }
        /// <summary>
        /// Keeps the in and out points at least one second apart by moving the thumb being edited.
        /// With an out point of 30 s and the start dragged to 29.6 s, the in point becomes 29 s and
        /// the player seeks there; with an in point of 10 s and the end dragged to 10.5 s, the out
        /// point becomes 11 s.
        /// </summary>
        private void CheckMinimumInOutGap(bool bStartThumb)
        {
            if (bStartThumb)
            {
                double fSelEnd = _curVideoSource.OutPointSeconds - 1.0;
                if (sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds > fSelEnd)
                {
                    _curVideoSource.InPointSeconds = fSelEnd;
                    sldrPreview.SelectionStart = fSelEnd / _curVideoSource.TsTotalSourceSeconds;
                    SeekToSelectionStart();
                }
                
            }
            else
            {
                double fSelStart = _curVideoSource.InPointSeconds + 1.0;
                if (sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds < fSelStart)
                {
                    _curVideoSource.OutPointSeconds = fSelStart;
                    sldrPreview.SelectionEnd = fSelStart / _curVideoSource.TsTotalSourceSeconds;                
                    SeekToSelectionEnd();
                }
            }
        }

        /// <summary>
        /// While the start thumb moves, the gap is enforced and the media follows the slider value,
        /// so the frame under the thumb is shown during the drag.
        /// </summary>
        private void sldrMus_StartThumbDragDeltaEvent(object sender, RoutedEventArgs e)
        {
            if (_curVideoSource == null)
            {
                return;
            }

            CheckMinimumInOutGap(true);

            //seek to the "proper" position
            SeekMediaToSliderPos();

            //update the in and out duration label to start and end user setting
            UpdateInOutInfoLabel(sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds, _curVideoSource.OutPointSeconds);
            UpdateStartEndText(true);
        }

        private void sldrMus_EndThumbDragDeltaEvent(object sender, RoutedEventArgs e)
        {
            if (_curVideoSource == null)
            {
                return;
            }

            CheckMinimumInOutGap(false);

            //seek to the "proper" position
            SeekMediaToSliderPos();

            //update the in and out duration label to start and end user setting
            UpdateInOutInfoLabel(_curVideoSource.InPointSeconds, sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds);
            UpdateStartEndText(false);
        }

        private void sldrCrdMus_StartThumbDragStarted(object sender, RoutedEventArgs e)
        {
            VideoTrimStarted();
        }

        /// <summary>
        /// Commits the start thumb position as the in point when the drag ends. If the player sits
        /// before the new start, or the thumb is exactly at the start, it seeks to the start. A
        /// changed in point clears the queue selection, since the edited clip no longer matches the
        /// queued one, and the export buttons follow ValidInOutPoint.
        /// </summary>
        private void sldrCrdMus_StartThumbDragCompleted(object sender, RoutedEventArgs e)
        {
            if (_curVideoSource == null)
            {
                return;
            }

            double dPosInSec = GetSecondsPlayed();
            double dCurPos = dPosInSec / _curVideoSource.TsTotalSourceSeconds;
            if (dCurPos < sldrPreview.SelectionStart)
            {
                SeekToSelectionStart();
            }
            else if (sldrPreview.Value == sldrPreview.SelectionStart)
            {
                SeekToSelectionStart();
            }
            
            double dInTime = sldrPreview.SelectionStart * _curVideoSource.TsTotalSourceSeconds;
            if (_curVideoSource.InPointSeconds != dInTime)
            {
                _curVideoSource.InPointSeconds = dInTime;
                ClearClipListSelection();
            }
            UpdateStartEndText(true);

            if (ValidInOutPoint(_curVideoSource))
            {
                EnableExportButtons(true);
            }
            else
            {
                EnableExportButtons(false);
            }
        }

        private void sldrCrdMus_EndThumbDragStarted(object sender, RoutedEventArgs e)
        {
            VideoTrimStarted();
        }

        /// <summary>
        /// Same as the start-thumb completion, for the out point.
        /// </summary>
        private void sldrCrdMus_EndThumbDragCompleted(object sender, RoutedEventArgs e)
        {
            if (_curVideoSource == null)
            {
                return;
            }

            if (sldrPreview != null)
            {
                double dOutTime = sldrPreview.SelectionEnd * _curVideoSource.TsTotalSourceSeconds;
                if (_curVideoSource.OutPointSeconds != dOutTime)
                {
                    _curVideoSource.OutPointSeconds = dOutTime;
                    ClearClipListSelection();
                }
                UpdateStartEndText(false);

                if (ValidInOutPoint(_curVideoSource))
                {
                    EnableExportButtons(true);
                }
                else
                {
                    EnableExportButtons(false);
                }
            }
        }

        private void ClearClipListSelection()
        {
            if (listboxSaveList.SelectedItems.Count > 0)
            {
                listboxSaveList.UnselectAll();
            }
        }

        /// <summary>
        /// Flags consumed by sldrCrdMus_SeekThumbDragCompleted: one set by drag movement, one by
        /// any slider value change.
        /// </summary>
        bool m_bSeekContinuouslyDragged;
        bool m_bSliderValueChanged;

        private void sldrPreview_ValueChanged(object sender, RoutedEventArgs e)
        {
            m_bSliderValueChanged = true;
        }

        //Start Seek thumb events
        private void sldrCrdMus_SeekThumbDragCompleted(object sender, RoutedEventArgs e)
        {
            bool bSkip = false;
            if (m_bSeekContinuouslyDragged)
            {
                m_bSeekContinuouslyDragged = false;
                bSkip = true;
            }
            if (m_bSliderValueChanged)
            {
                m_bSliderValueChanged = false;
            }
            else
			{
                bSkip = true;
            }

            if (bSkip)
            {
                return;
            }

            if (_curVideoSource == null)
            {
                return;
            }

            HideThumbnailGrid();

            SeekMediaToSliderPos();

            //auto play the video if already playing
            if (_NeedContinuePlay)
            {
                PlayPauseMedia();
            }
        }

        /// <summary>
        /// When a seek is already running, only records that another one is wanted; DoSeekMedia
        /// then repeats with the newest slider value.
        /// </summary>
        private void SeekMediaToSliderPos()
        {
            if (_IsSeekingMedia)
            {
                //already seeking, will do seek again after seek
                _NeedMoreSeek = true;
                return;
            }

            DoSeekMedia();
        }

        /// <summary>
        /// Pauses with resume planned, then seeks the active backend to slider value times duration
        /// (0.5 of 90 s is 45 s). mediaElementVideo is stopped instead when the target reaches the
        /// end. If another seek was requested while this one ran, one more seek runs before the
        /// guard is released.
        /// </summary>
        private void DoSeekMedia()
        {
            _IsSeekingMedia = true;

            PauseMediaIfPlaying(true);


            if (sldrPreview != null)
            {
                double dSeekPos = sldrPreview.Value * _curVideoSource.TsTotalSourceSeconds;

                if (m_bMVplayerSupported)
                {
                    try
                    {
                        MVRTL.m_trimerEngine.SeekMVPlayerToPos(ScaleUpToULong(dSeekPos));
                    }
                    catch (Exception)
                    {
                    }

                    ShowPlayTime(true, dSeekPos);
                }
                else
                {
                    if (m_bCudaSupported)
                    {
                        MVRTL.m_trimerEngine.Seek((float)dSeekPos);
                    }
                    else if (dSeekPos >= _curVideoSource.TsTotalSourceSeconds )
                    {
                        mediaElementVideo.Stop();
                        ShowPlayTime(true, dSeekPos);
                    }
                    else
                    {
                        mediaElementVideo.Position = new TimeSpan((long)(dSeekPos * TimeSpan.TicksPerSecond));
                        ShowPlayTime(true, dSeekPos);
                    }
                }
            }

            if (_NeedMoreSeek)
            {
                _NeedMoreSeek = false;
                DoSeekMedia();
            }

            _IsSeekingMedia = false;
        }

        /// <summary>
        /// Detaches the tooltip delegates attached in sldrCrdMus_Loaded, so load and unload stay
        /// balanced.
        /// </summary>
        private void sldrCrdMus_Unloaded(object sender, RoutedEventArgs e)
        {
            sldrPreview.StartThumbAutoToolTipContentDelegate
                -= new BoundedMediaTimelineSlider.AutoToolTipContentDelegate(sldrCrdMus_StartThumbTooltipString);
            sldrPreview.EndThumbAutoToolTipContentDelegate
                -= new BoundedMediaTimelineSlider.AutoToolTipContentDelegate(sldrCrdMus_EndThumbTooltipString);
        }

        /// <summary>
        /// The slider asks these delegates for the text of its start and end thumb tooltips.
        /// </summary>
        private void sldrCrdMus_Loaded(object sender, RoutedEventArgs e)
        {
            sldrPreview.StartThumbAutoToolTipContentDelegate
                += new BoundedMediaTimelineSlider.AutoToolTipContentDelegate(sldrCrdMus_StartThumbTooltipString);
            sldrPreview.EndThumbAutoToolTipContentDelegate
                += new BoundedMediaTimelineSlider.AutoToolTipContentDelegate(sldrCrdMus_EndThumbTooltipString);
            
        }

        private System.Object sldrCrdMus_StartThumbTooltipString(BoundedMediaTimelineSlider slider)
        {
            return GetVideoTimeString(slider, true);
        }

        private System.Object sldrCrdMus_EndThumbTooltipString(BoundedMediaTimelineSlider slider)
        {
            return GetVideoTimeString(slider, false);
        }


        /// <summary>
        /// Rounds only the seconds part of a TimeSpan by its milliseconds, away from zero: 59.5 s
        /// gives 60, which FormatDuration then carries into the minutes.
        /// </summary>
        public static int RoundTimeSpanSecond(System.TimeSpan timespan)
        {
            double second = timespan.Seconds + timespan.Milliseconds / 1000.0;
            return (int)Math.Round(second, MidpointRounding.AwayFromZero); //rounding off second according to millisecond
        }

        /// <summary>
        /// Tooltip text for a thumb: the selection fraction times the duration as HH:MM:SS, or an
        /// empty string while no slider or clip is present.
        /// </summary>
        private string GetVideoTimeString(BoundedMediaTimelineSlider slider, bool bStartLoc)
        {
            if (slider != null)
            {
                if (_curVideoSource != null)
                {
                    double dTimePos = 0.0;
                    if (bStartLoc)
                    {
                        dTimePos = slider.SelectionStart;
                    }
                    else
                    {
                        dTimePos = slider.SelectionEnd;
                    }
                    return FormatDuration(TimeSpan.FromSeconds(dTimePos * _curVideoSource.TsTotalSourceSeconds));
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        /// <summary>
        /// Plain trim for the queue: sets TRIM mode, pauses without resuming and starts the trim.
        /// </summary>
        private void TrimSelectedRegion()
        {
			tvc_mode = TVC_MODE.TRIM;
			PauseMediaIfPlaying(false);
            InitiateTrim();
        }

        private void btnQueue_Click(object sender, RoutedEventArgs e)
        {
            TrimSelectedRegion();
        }

        /// <summary>
        /// Common entry for every trim. In TRIM mode this method opens the wait dialog itself; in
        /// FLIP, RESIZE and CROP modes the caller has already opened it, so it is closed here when
        /// the checks fail. Every path asks for TASK_ADD_CLIP, so flip, resize and crop results are
        /// queued too.
        /// </summary>
        private void InitiateTrim()
        {
            //popup warning dialog
            if (!CheckBeforeTrim())
            {
                if (tvc_mode != TVC_MODE.TRIM)
                {
                    CloseWaitDialog1();
                }
                return;
            }


            if (tvc_mode == TVC_MODE.TRIM)
            {
                PopupWaitDialog1();
            }
            bool bRet = StartTrimVideo(POST_TRIM_TASK.TASK_ADD_CLIP);
            if (!bRet)
            {
                CloseWaitDialog1();
            }
        }

        /// <summary>
        /// Checks a clip before any trim: clip present, points accepted by ValidInOutPoint, at
        /// least one second long, source still on disk and enough free space. The estimate scales
        /// the file size by the share of the video kept plus 10%: a 500 MB file of 60 s keeping 15
        /// s needs 500*15*1.1/60 = 137.5 MB. A shortage is reported in MB with one decimal.
        /// </summary>
        private bool CheckBeforeTrim()
        {
            if (_curVideoSource == null)
            {
                return false;
            }
            if (!ValidInOutPoint(_curVideoSource)) 
            {
                return false;
            }

            if (_curVideoSource.OutPointSeconds - _curVideoSource.InPointSeconds < 1.0)
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageTrimFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return false;
            }

            if (!System.IO.File.Exists(_curVideoSource.VideoFilePath))
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.SourVideoMissingMessage, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return false;
            }

            System.IO.FileInfo srcFile = new System.IO.FileInfo(_curVideoSource.VideoFilePath);
            long fileSize = srcFile.Length;

            //assume 10% extra
            long estimateOutSize = (long)(fileSize * _curVideoSource.GetOutputLength() * 1.1 / _curVideoSource.TsTotalSourceSeconds);

            string sOutPutFolder = GetLastOutputFolder();
            System.IO.DriveInfo outDisk = new System.IO.DriveInfo(sOutPutFolder);
            long freeSpace = outDisk.TotalFreeSpace;
            if (freeSpace < estimateOutSize)
            {
                //the free space has shortage
                double dShortageMB = (estimateOutSize - freeSpace) / (1024.0 * 1024.0);
                string sShortageMB = string.Format("{0:0.0}", dShortageMB) + "MB";
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.NotEnoughFreeSpaceStrFormat(sShortageMB), VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Volume coordination flags: one ignores system notifications while the user acts, one
        /// marks the current change as coming from the system, and one records that the system
        /// muted.
        /// </summary>
        public bool _bPauseListeningVolNotification;
        public bool _bSetVolBySystem;
        public bool _bMutedBySystem;

        private DispatcherTimer _sysVolTimer;
        /// <summary>
        /// User click: counted as a user change and shielded from system notifications for the
        /// duration of the toggle.
        /// </summary>
        private void btnMuteAudio_Click(object sender, RoutedEventArgs e)
        {
            _bSetVolBySystem = false; // treat it as user
            _bPauseListeningVolNotification = true;

            ToggleAudio();

            _bPauseListeningVolNotification = false;
        }

        //use close action of OutputDetailDialog
        internal void ToggleAudio()
        {

            _bMutedBySystem = false;
            if (_isAudioMute)
            {
                // user is click to unmute
                UnmuteAudio();
            }
            else
            {
                MuteAudio();
            }
        }

		//the current slider value
		private double _slidervol;
        /// <summary>
        /// IsLoaded keeps slider changes raised while the window is still being built from reaching
        /// the audio code.
        /// </summary>
        private void sldrVolumeControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

                if (this.IsLoaded)
                {
                    AdjustAudio(e);
                }
        }

        /// <summary>
        /// A slider value of 0 counts as muting, any other value as unmuting.
        /// </summary>
        internal void AdjustAudio(RoutedPropertyChangedEventArgs<double> e)
        {
            _slidervol = e.NewValue;
            if (e.NewValue == 0)
            {
                MuteAudio();
            }
            else
            {
                UnmuteAudio();
            }
        }

        private bool _isAudioMute = false;
        /// <summary>
        /// Runs once per mute thanks to _isAudioMute. For a user mute it silences the player, saves
        /// the slider value (e.g. 0.6) and sets the slider to 0; that slider change calls MuteAudio
        /// again through AdjustAudio, which returns at once because the flag is already set. A
        /// system mute only changes the buttons.
        /// </summary>
        internal void MuteAudio()
        {

            if (!_isAudioMute)
            {
                _isAudioMute = true;

                //only set player, when new mute state is set by user
                if (!_bSetVolBySystem)
                {
                    SetPlayerVolume(0);

                    _dVolumeBeforeMute = sldrVolumeControlBasic.Value;
                    sldrVolumeControlBasic.Value = 0;
                }

                UpdateMuteAudioBtn(false/*not ready to unmute*/);
            }
        }
        /// <summary>
        /// The CUDA backend has no volume setting here, so the call does nothing for it.
        /// </summary>
        private void SetPlayerVolume(double dVolume)
        {
            if (m_bMVplayerSupported)
            {
                try
                {
                    MVRTL.m_trimerEngine.SetMVPlayerVolume(dVolume);
                }
                catch (Exception)
                {
                }
                
            }
            else
            {
                if (m_bCudaSupported)
                {
                    return;
                }
                mediaElementVideo.Volume = dVolume;
            }
        }
        /// <summary>
        /// For a user change the player gets the slider value first. When currently muted, the
        /// slider returns to the saved volume and, unless the system muted, the player gets that
        /// value too; then the mute flag clears and the mute button shows again.
        /// </summary>
        internal void UnmuteAudio()
        {
            // might still need to adjust volume in player's color space
            if (!_bSetVolBySystem)
            {
                // not set by system, the sldrVolumeControlBasic value was changed by user
                SetPlayerVolume(sldrVolumeControlBasic.Value);
            }

            if (_isAudioMute)
            {
                sldrVolumeControlBasic.Value = _dVolumeBeforeMute;
            	if ( !_bMutedBySystem)
                {
                    SetPlayerVolume(sldrVolumeControlBasic.Value);
                }
                _isAudioMute = false;
                UpdateMuteAudioBtn(true);
            }
        }
        private double _dVolumeBeforeMute; // Used to save last volume before mute being activate
        /// <summary>
        /// Shows exactly one of the mute and unmute buttons.
        /// </summary>
        internal void UpdateMuteAudioBtn(bool bReadyToMute)
        {
            Visibility visMute = bReadyToMute ? Visibility.Visible : Visibility.Collapsed;
            Visibility visUnmute = bReadyToMute ? Visibility.Collapsed : Visibility.Visible;
            btnMuteAudioBasic.Visibility = visMute;
            btnUnmuteAudioBasic.Visibility = visUnmute;
        }

        /// <summary>
        /// Shows the preferences dialog with the current output folder and stores the folder only
        /// when the user changed it.
        /// </summary>
        private void btnOption_Click(object sender, RoutedEventArgs e)
        {
            PauseMediaIfPlaying(false);

            string sOutputFolder = GetLastOutputFolder();
            MVPreference pref=new MVPreference();
            pref.OutputFolder = sOutputFolder;
            pref.Owner = this;
            pref.ShowDialog();
            string sNewOutputFolder = pref.OutputFolder;
            if (sNewOutputFolder != sOutputFolder)
            {
                try
                {
                    MVRTL.m_trimerEngine.SetLastStoreFolder(sNewOutputFolder);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds a help address with query parameters for the page type, the OEM id from the
        /// engine and a language id. The language id keeps its English default and switches to
        /// another id only when the engine's language code starts with "ja".
        /// </summary>
        private void onlineHelpItem_Click(object sender, RoutedEventArgs e)
        {
            string sCallInUrl = "";

            sCallInUrl = "http://callin.videotools.example/?";

            //get oem id
            string sOemid = "00000040";
            MVRTL.m_trimerEngine.GetOemVarId( ref sOemid );
            sCallInUrl += "f=help";
            sCallInUrl += "&w=";
            sCallInUrl += sOemid;

            //let original storage tell us the default language
            string strLangId = "1033"; //English as default
            string sDefLang = string.Empty;
            MVRTL.m_trimerEngine.GetAppLanguage( ref sDefLang);
            if (sDefLang.StartsWith("ja"))
            {
                strLangId = "1041";
            }
            sCallInUrl += "&l=";
            sCallInUrl += strLangId;

            sCallInUrl += "&t=100";
            
			MVRTL.SHExecOpen(sCallInUrl);
        }
        private void aboutMenuItem_Click(object sender, RoutedEventArgs e)
        {
			MVAbout w = new MVAbout();
        	w.Owner = this;
        	w.ShowDialog();
        }
        /// <summary>
        /// The help button opens its context menu instead of an action, so the menu built in
        /// MainWindow_Loaded appears on a left click.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            PauseMediaIfPlaying(false);
            btnHelp.ContextMenu.IsOpen = true;
        }

        private void btnFlip_Click(object sender, RoutedEventArgs e)
        {
                btnFlipResCrop.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Output paths of the last flip, resize and crop, set through GetOutputFileName and read
        /// by _timerCheckFRCProg_Tick and UpdateClipUI; public static, so code outside this class
        /// can reach them.
        /// </summary>
        public static String sResizedPath = "";
        public static String sFlippedPath = "";
        public static String sCroppedPath = "";
        private static string m_sTVCWebPageURL = "www.videotools.example/tvc";

        /// <summary>
        /// Polls the flip, resize or crop job: progress 0 to 100 drives the bar as 0 to 1. At 100
        /// the timer stops, the engine job is closed and the file the mode produced becomes the
        /// thumbnail source; UpdateClipUI then updates and queues the clip before the progress
        /// window and wait dialog close. A failed read leaves 0, so polling simply continues.
        /// </summary>
        private void _timerCheckFRCProg_Tick(Object sender, EventArgs e)
        {
            double dProgressVal = 0;
            try
            {
                MVRTL.m_trimerEngine.GetFlippingProgress(ref dProgressVal);
                _progBar.SetProgressBarValue(dProgressVal / 100.0);
                Console.WriteLine(dProgressVal / 100.0);
				Toolbox.Utils.MVLOG("\nProgress \n" +  dProgressVal.ToString());
            }
            catch (Exception)
            {
            }


            if (dProgressVal >= 100)
            {
                _timerCheckFRCProg.Stop();
                try
                {
                    MVRTL.m_trimerEngine.CloseFlipResCrop();
                }
                catch (Exception)
                {
                }

                if (tvc_mode == TVC_MODE.FLIP)
                {
                    m_sVidSrcForThumb = sFlippedPath;
                }
                else if (tvc_mode == TVC_MODE.RESIZE)
                {
                    m_sVidSrcForThumb = sResizedPath;
                }
                else if (tvc_mode == TVC_MODE.CROP)
                {
                    m_sVidSrcForThumb = sCroppedPath;
                }
                UpdateClipUI();
                ResetProgressControls();
                CloseWaitDialog1();
            }
        }

        /// <summary>
        /// The axis value set here is passed unchanged to BeginFlipping; the two other flip
        /// handlers use 1 and 2.
        /// </summary>
        private void horizontalFlip_Click(object sender, RoutedEventArgs e)
		{

            nFlipAxis = 0;
            InitiateFlip(true);

        }
        private void verticalFlip_Click(object sender, RoutedEventArgs e)
        {
            nFlipAxis = 1;
            InitiateFlip(true);
        }
        private void bothHVFlip_Click(object sender, RoutedEventArgs e)
        {
            nFlipAxis = 2;
            InitiateFlip(true);
        }
        /// <summary>
        /// Flip and resize both trim first: the wait dialog opens, m_sSourceVideo is cleared, the
        /// mode is set and InitiateTrim produces the selected segment; WorkAfterTrim then sets
        /// m_sSourceVideo to that output and calls StartFlipOrResize. Turning off in/out validation
        /// once lets a selection of the whole video pass.
        /// </summary>
        private void InitiateFlip(bool flipOrResize)
		{
            PopupWaitDialog1();
            m_sSourceVideo = "";
            if ( flipOrResize )
            {
                tvc_mode = TVC_MODE.FLIP;
            }
            else
            {
                tvc_mode = TVC_MODE.RESIZE;
            }
            bFlipResize = flipOrResize;

            bValidateInOutPoints = false;
            InitiateTrim();

		}

        /// <summary>
        /// Starts the engine job on the trimmed segment and begins polling. Output names get the
        /// mode text and a counter, e.g. "holiday.mp4" becomes "holiday_(flipped)_01.mp4" in the
        /// output folder. An engine exception is logged and closes the wait dialog.
        /// </summary>
        private void StartFlipOrResize()
        {
            if (m_bFRCInitialized)
            {
                string sFileName = System.IO.Path.GetFileName(_curVideoSource.VideoFilePath);
                if (bFlipResize)
                {
                    try
                    {
                        if(!GetOutputFileName(sFileName, "_(flipped)_", out sFlippedPath))
                        {
                            return;
                        }
                        MVRTL.m_trimerEngine.BeginFlipping(m_sSourceVideo, sFlippedPath, nFlipAxis);
                        //Display Progress Control
                        DisplayProgressControl(VideoTrimWpf.Properties.Resources.TextFlipWait);
                    }
                    catch (Exception exc)
                    {
                        Toolbox.Utils.MVLOG("Exception occurs while starting Flipping - : " + exc.Message);
                        CloseWaitDialog1();
                        return;
                    }
                }
                else
                {
                    try
                    {
                        if(!GetOutputFileName(sFileName, "_(resized)_", out sResizedPath))
                        {
                            return;
                        }

                        MVRTL.m_trimerEngine.BeginResizing(m_sSourceVideo, sResizedPath,
                                            (double)nVideoOutWidth, (double)nVideoOutHeight);
                        //Display Progress Control
                        DisplayProgressControl(VideoTrimWpf.Properties.Resources.TextResizeWait);
                    }
                    catch (Exception exc)
                    {
                        Toolbox.Utils.MVLOG("Exception occurs while starting Resizing - : " + exc.Message);
                        CloseWaitDialog1();
                        return;
                    }
                }

                _timerCheckFRCProg.Start();
            }
            else
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Flipper/Resizer has not been initialized", VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
            }
        }

		/// <summary>
		/// Each resize item sets a fixed output size and starts the same trim-then-resize path:
		/// 640x480 here, then 720x576, 1280x720 and 1920x1080.
		/// </summary>
		private void Resize480p_Click(object sender, RoutedEventArgs e)
		{
            nVideoOutHeight = 480;
            nVideoOutWidth = 640;
            InitiateFlip(false);
		}
		private void Resize576p_Click(object sender, RoutedEventArgs e)
		{
            nVideoOutHeight = 576;
            nVideoOutWidth = 720;
            InitiateFlip(false);
        }
		private void Resize720p_Click(object sender, RoutedEventArgs e)
		{
            nVideoOutHeight = 720;
            nVideoOutWidth = 1280;
            InitiateFlip(false);
        }
		private void Resize1080p_Click(object sender, RoutedEventArgs e)
		{
            nVideoOutHeight = 1080;
            nVideoOutWidth = 1920;
            InitiateFlip(false);
        }

        /// <summary>
        /// Starts frame grabbing over the current in/out range into the output folder, passing
        /// times in the MV player's units as doubles (12.5 s becomes 125000000), then shows the
        /// progress window and polls.
        /// </summary>
        private void btnGrabIFrame_Click(object sender, RoutedEventArgs e)
        {
            if (m_bIFrameGrabberInitialized)
            {
                try
                {
                    MVRTL.m_trimerEngine.BeginIFrameGrabbing(GetLastOutputFolder(),
                                                              _curVideoSource.VideoFilePath,
                                                              (_curVideoSource.InPointSeconds * m_dMVPlayerScaleFactor),
                                                              (_curVideoSource.OutPointSeconds * m_dMVPlayerScaleFactor));
                    
                    //Display Progress Control
                    DisplayProgressControl(VideoTrimWpf.Properties.Resources.TextIFrameGrabWait);

                    _timerCheckGrabberProgress.Start();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox("IFrameGrabber has not been initialized", VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
            }
        }

        /// <summary>
        /// Polls frame grabbing like the other jobs; at 100 it closes the grabber, hides the
        /// progress window and opens the output folder through the shell so the grabbed frames can
        /// be seen.
        /// </summary>
        private void _timerCheckGrabberProgress_Tick(Object sender, EventArgs e)
        {
            double dProgressVal = 0;
            try
            {
                MVRTL.m_trimerEngine.GetIFrameGrabbingProgress(ref dProgressVal);
                _progBar.SetProgressBarValue(dProgressVal / 100.0);
                Console.WriteLine(dProgressVal / 100.0);
				Toolbox.Utils.MVLOG("\nProgress \n" +  dProgressVal.ToString());
            }
            catch (Exception)
            {
            }


            if (dProgressVal >= 100)
            {
                _timerCheckGrabberProgress.Stop();
                try
                {
                    MVRTL.m_trimerEngine.CloseIFrameGrabber();
                }
                catch (Exception)
                {
                }
                ResetProgressControls();
                string sOutputFolder = GetLastOutputFolder();
                if (sOutputFolder != "")
                {
                    Process p = new Process();
                    ProcessStartInfo sInfo = new ProcessStartInfo();

                    sInfo.FileName = sOutputFolder;
                    sInfo.UseShellExecute = true;
                    sInfo.Verb = "open";
                    sInfo.CreateNoWindow = true;

                    p.StartInfo = sInfo;
                    p.Start();
                }
            }
        }


        /// <summary>
        /// Parallel lists of crop heights and widths, paired by index: 480 with 640, 576 with 720,
        /// 720 with 1280 and 1080 with 1920.
        /// </summary>
        private void InitializeCropValues()
        {
            cropHeightValues = new List<double>();
            cropHeightValues.Add(480.0);
            cropHeightValues.Add(576.0);
            cropHeightValues.Add(720.0);
            cropHeightValues.Add(1080.0);

            cropWidthValues = new List<double>();
            cropWidthValues.Add(640.0);
            cropWidthValues.Add(720.0);
            cropWidthValues.Add(1280.0);
            cropWidthValues.Add(1920.0);

        }

        private int nVideoOutWidth;
        private int nVideoOutHeight;

        private int nFlipAxis;
        private bool bFlipResize;

        private List<double> cropHeightValues;
        private List<double> cropWidthValues;
        public static Rect rCropOutput;

        public static bool bCropClicked = false;
        public static bool bCropWinClosed = false;
        /// <summary>
        /// Offers only crop heights below the video height: a 1080-high video keeps 480, 576 and
        /// 720, and a video 480 high or less gets a message instead. A thumbnail at the in point
        /// feeds the crop window, which gets the video centre by integer halves (1919/2 = 959). The
        /// window is shown without blocking, so the main window stops taking input and a timer
        /// waits for bCropWinClosed.
        /// </summary>
        private void cropVideo_Click(object sender, RoutedEventArgs e)
        {
            List<double> _cropHeightValues = new List<double>();
            List<double> _cropWidthValues = new List<double>();

            bCropClicked = false;

            int i;
            for (i = 0; i < cropHeightValues.Count; i++)
            {
                if (cropHeightValues[i] >= vid_height)
                {
                    break;
                }
                _cropHeightValues.Add(cropHeightValues[i]);
            }

            int j;
            if (_cropHeightValues.Count > 0)
            {
                for (j = 0; j <= i && j < cropWidthValues.Count; j++)
                {
                    _cropWidthValues.Add(cropWidthValues[j]);
                }

                string sThumbPath = GetThumbnailPath();
                double dCutTime = _curVideoSource.InPointSeconds;

                int nPosLeft = 0;
                int nPosTop = 0;
                try
                {
                    MVRTL.m_trimerEngine.GenerateVideoThumbnail(_curVideoSource.VideoFilePath, sThumbPath, dCutTime, nPosTop, nPosLeft);
                }
                catch (Exception)
                {
                }

                CropSelectionWindow cs = new CropSelectionWindow(sThumbPath, _cropWidthValues, _cropHeightValues, (double)(vid_width / 2), (double)(vid_height / 2));
                cs.Owner = this;
                
                
                cs.Show();

                this.IsHitTestVisible = false;
                bCropWinClosed = false;
                _timerWaitForCropWinClose.Start();
            }
            else
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageCropNotPossible, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
            }

        }

        /// <summary>
        /// Once the crop window has closed, input returns; if the user confirmed a crop, the same
        /// trim-then-process path as flipping starts in CROP mode with full-range validation turned
        /// off once.
        /// </summary>
        private void _timerWaitForCropWinClose_Tick(Object sender, EventArgs e)
        {
            if (bCropWinClosed)
			{
                _timerWaitForCropWinClose.Stop();
                this.IsHitTestVisible = true;
                if (bCropClicked)
                {
                    m_sSourceVideo = "";
                    PopupWaitDialog1();

                    tvc_mode = TVC_MODE.CROP;
                    bValidateInOutPoints = false;
                    InitiateTrim();
                }

            }
		}



        private void CropInitiatedByUser()
        {
            if (bCropClicked)
            {

                m_sSourceVideo = "";
                PopupWaitDialog1();

                tvc_mode = TVC_MODE.CROP;
                InitiateTrim();

            }
        }

		/// <summary>
		/// Crops the trimmed segment in m_sSourceVideo to rCropOutput, with X and Y truncated to
		/// int, into a "_(cropped)_" file, then polls progress with _timerCheckFRCProg like flip
		/// and resize.
		/// </summary>
		private void StartCrop()
        {
            if (m_bFRCInitialized)
            {
                string name = System.IO.Path.GetFileName(_curVideoSource.VideoFilePath);
                

                try
                {
                    if(!GetOutputFileName(name, "_(cropped)_", out sCroppedPath) )
                    {
                        return;
                    }

                    MVRTL.m_trimerEngine.BeginCropping(m_sSourceVideo, sCroppedPath,(int) rCropOutput.X, (int) rCropOutput.Y, rCropOutput.Width, rCropOutput.Height);

                    DisplayProgressControl(VideoTrimWpf.Properties.Resources.TextCropWait);
                }
                catch (Exception exc)
                {
                    Toolbox.Utils.MVLOG("Exception occurs while starting Cropping - : " + exc.Message);
                    CloseWaitDialog1();
                    return;
                }

                _timerCheckFRCProg.Start();

            }
            else
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Cropper has not been initialized", VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
            }

        }

        /// <summary>
        /// Flips the colour scheme, stores it in the engine as 0 for darker and 1 for lighter so
        /// the constructor restores it next time, and restyles the controls.
        /// </summary>
        private void btnSwitchUI_Click(object sender, RoutedEventArgs e)
        {
            PauseMediaIfPlaying(false);

            //switch the boolean flag to appropriate values
            if (m_bDarkerMode)
            {
                m_bDarkerMode = false;
            }
            else
            {
                m_bDarkerMode = true;
            }

            //set ui in other components as well
            int nIsLighter;
            if (m_bDarkerMode)
            {
                nIsLighter = 0;
            }
            else
            {
                nIsLighter = 1;
            }
            try
            {
                MVRTL.m_trimerEngine.SetIsLighterUI(nIsLighter);
            }
            catch (Exception)
            {
            }
                
            SwitchMode(m_bDarkerMode);
        }

        /// <summary>
        /// Restyles the transport, trim and queue controls from the named dark or light styles,
        /// repaints the panels and replaces the application-wide slider track and list selection
        /// brushes, so later lookups of those keys get the new colours.
        /// </summary>
        private void SwitchMode( bool bDarkerMode )
        {

            if (bDarkerMode)
            {	
                btnMainTransportPlayDefault.Style = Application.Current.Resources["smBTN_Dark_transport_play"] as Style;
                btnMainTransportPauseDefault.Style = Application.Current.Resources["smBTN_Dark_transport_pause"] as Style;
                btnMainTransportPrevFrame.Style = Application.Current.Resources["smBTN_Dark_transport_previous"] as Style;
                btnMainTransportNextFrame.Style = Application.Current.Resources["smBTN_Dark_transport_next"] as Style;
                btnInPoint.Style = Application.Current.Resources["smBTN_Dark_trimIN"] as Style;
                btnOutPoint.Style = Application.Current.Resources["smBTN_Dark_transport_trimOUT"] as Style;
                btnAddToQueue.Style = Application.Current.Resources["bigBTN_Dark"] as Style;

                listboxSaveList.Background = Background;

                gridSlidersPanel.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSlidersPanelColorDark"]);
                gridSeekControlsPanel.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSeekControlsPanelColorDark"]);

                gridsplitterInOutTrim.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSplittersColorDark"]);
                gridsplitterSeekInOut.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSplittersColorDark"]);

                gridLogoPanel.Background =  gridSeekControlsPanel.Background;
                gridLogoControls.Background = new SolidColorBrush((Color)Application.Current.Resources["gridLogoControlsColorDark"]);

                Application.Current.Resources["SliderHorizontalTrackBackgroundBrush"] = 
                    new SolidColorBrush((Color)Application.Current.Resources["BoundedMediaTimelineTrackBackgroundColorDark" ]);

                Application.Current.Resources["DragDropListBoxItemSelectedBackgroundBrush"] =
                    new SolidColorBrush((Color)Application.Current.Resources["TVCListSelectionBackgroundColor"]);

                Application.Current.Resources["DragDropListBoxItemInactiveBackgroundBrush"] =
                    new SolidColorBrush((Color)Application.Current.Resources["TVCListSelectionBackgroundColor"]);
            }
            else
            {
                btnMainTransportPlayDefault.Style = Application.Current.Resources["smBTN_Light_transport_play"] as Style;
                btnMainTransportPauseDefault.Style = Application.Current.Resources["smBTN_Light_transport_pause"] as Style;
                btnMainTransportPrevFrame.Style = Application.Current.Resources["smBTN_Light_transport_previous"] as Style;
                btnMainTransportNextFrame.Style = Application.Current.Resources["smBTN_Light_transport_next"] as Style;
                btnInPoint.Style = Application.Current.Resources["smBTN_Light_trim_setINPoint"] as Style;
                btnOutPoint.Style = Application.Current.Resources["smBTN_Light_trim_setOUTPoint"] as Style;
                btnAddToQueue.Style = Application.Current.Resources["bigBTN_Light"] as Style;

                listboxSaveList.Background = Background;

                gridSlidersPanel.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSlidersPanelColorLight"]);
                gridSeekControlsPanel.Background =  new SolidColorBrush((Color)Application.Current.Resources["gridSeekControlsPanelColorLight"]);

                gridsplitterInOutTrim.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSplittersColorLight"]);
                gridsplitterSeekInOut.Background = new SolidColorBrush((Color)Application.Current.Resources["gridSplittersColorLight"]);

                gridLogoPanel.Background = gridSeekControlsPanel.Background;
                gridLogoControls.Background = new SolidColorBrush((Color)Application.Current.Resources["gridLogoControlsColorLight"]);

                Application.Current.Resources["SliderHorizontalTrackBackgroundBrush"] =
                    new SolidColorBrush((Color)Application.Current.Resources["BoundedMediaTimelineTrackBackgroundColorLight" ]);

                Application.Current.Resources["DragDropListBoxItemSelectedBackgroundBrush"] =
                    new SolidColorBrush((Color)Application.Current.Resources["TVCListSelectionBackgroundColorLight"]);

                Application.Current.Resources["DragDropListBoxItemInactiveBackgroundBrush"] =
                    new SolidColorBrush((Color)Application.Current.Resources["TVCListSelectionBackgroundColorLight"]);

            }

        }

        /// <summary>
        /// The Contains checks keep a dictionary from being removed when absent or merged twice.
        /// </summary>
        private void RemoveDictionaryFromMerged(ResourceDictionary resRemove)
        {
            if (Application.Current.Resources.MergedDictionaries.Contains(resRemove))
            {
                Application.Current.Resources.MergedDictionaries.Remove(resRemove);
            }
        }
        private void AddDictionaryToMerged(ResourceDictionary resAdd)
        {
            if (!Application.Current.Resources.MergedDictionaries.Contains(resAdd))
            {
                Application.Current.Resources.MergedDictionaries.Add(resAdd);
            }
        }




        /// <summary>
        /// Opens the output folder in the shell; an empty string means GetLastOutputFolder could
        /// not create one, and nothing is opened.
        /// </summary>
        private void btnOpenOutputFolder_Click(object sender, RoutedEventArgs e)
        {
            PauseMediaIfPlaying(false);
            string sOutputFolder = GetLastOutputFolder();
            if (sOutputFolder != "")
            {
                Process p = new Process();
                ProcessStartInfo sInfo = new ProcessStartInfo();

                sInfo.FileName = sOutputFolder;
                sInfo.UseShellExecute = true;
                sInfo.Verb = "open";
                sInfo.CreateNoWindow = true;

                p.StartInfo = sInfo;
                p.Start();
            }
        }

		private void UpdateTotalQueueLengthText()
		{
			string sQueueTitle = "Queue (Total Video: ";
			sQueueTitle += ConvertDurationToText(_dTotalQueueLength);
			sQueueTitle += ")";
		}
		/// <summary>
		/// Picks a free JPEG path in the temp folder named after the video's full file name:
		/// "D:\v\a.mp4" gives "a.mp4.jpg", then "a.mp40.jpg", "a.mp41.jpg" and so on while those
		/// exist.
		/// </summary>
		private string GetThumbnailPath()
		{
			string sUseFolder = System.IO.Path.GetTempPath();

			string sNameBase = _curVideoSource.VideoFilePath;
            int nLastBackslash = sNameBase.LastIndexOf("\\");
            string sName = DEFAULT_THUMB_NAME;
            if (nLastBackslash != -1)
            {
                sName = sNameBase.Substring(nLastBackslash + 1);
            }

            string sPath = System.IO.Path.Combine(sUseFolder, sName + DEFAULT_THUMB_EXT);

			int nIdx = 0;
			while (System.IO.File.Exists(sPath))
			{
				string sNewName = sName + nIdx.ToString();
				sPath = System.IO.Path.Combine(sUseFolder, sNewName + DEFAULT_THUMB_EXT);
				nIdx++;
			}

			return sPath;
		}

        /// <summary>
        /// Same free-name search for the project file in the temp folder: "template.rvl", then
        /// "template0.rvl", "template1.rvl".
        /// </summary>
        private string GetProjectPath()
        {
            string sUseFolder = System.IO.Path.GetTempPath();

            string sName = DEFAULT_PROJECT_NAME;
            string sPath = System.IO.Path.Combine(sUseFolder, sName + DEFAULT_PROJECT_EXT);

            int nIdx = 0;
            while (System.IO.File.Exists(sPath))
            {
                string sNewName = sName + nIdx.ToString();
                sPath = System.IO.Path.Combine(sUseFolder, sNewName + DEFAULT_PROJECT_EXT);
                nIdx++;
            }

            return sPath;
        }
        /// <summary>
        /// Seconds to HH:MM:SS: 3725.4 s gives 01:02:05.
        /// </summary>
        public static string ConvertDurationToText(double dSeconds)
        {
            TimeSpan ts = TimeSpan.FromSeconds(dSeconds);
            return FormatDuration(ts);
        }

        /// <summary>
        /// Carries a rounded-up 60 seconds into the minutes and, if needed, the hours: 00:59:59.7
        /// rounds to 60 s, the minutes become 60 and carry as well, giving 01:00:00.
        /// </summary>
        public static string FormatDuration(TimeSpan timespan)
        {
            int sec = RoundTimeSpanSecond(timespan);
            int min = timespan.Minutes;
            int hr = timespan.Hours;
            if (sec >= 60)
            {
                sec = sec - 60;
                min++;
                if (min >= 60)
                {
                    min = min - 60;
                    hr++;
                }
            }
            return string.Format("{0:D2}:{1:D2}:{2:D2}", hr, min, sec);
        }

        /// <summary>
        /// Rejects a clip when both points are negative, or when the in point is not before the out
        /// point. With validation on, a selection of the whole video (0 to the full duration) is
        /// rejected too, since it would only copy the source; with validation off, that check is
        /// skipped this once and validation is turned back on.
        /// </summary>
        private bool ValidInOutPoint(VideoSource vs)
        {
            if ((vs.InPointSeconds < 0) && (vs.OutPointSeconds < 0)) return false;
            if (bValidateInOutPoints)
            {
                if ((vs.InPointSeconds == 0) && (vs.OutPointSeconds == vs.TsTotalSourceSeconds))
                {
                    return false;
                }
            }
            else
            {
                bValidateInOutPoints = true;
            }
            if (vs.InPointSeconds >= vs.OutPointSeconds)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives a share button a wrapping tooltip at most 200 wide, placed by place_ShareToolTip.
        /// </summary>
        private void CreateBasicShareButtonToolTip(string sTip,FrameworkElement tipTargetElement)
        {
            if (tipTargetElement != null)
            {
                TextBlock tipTextBlock = new TextBlock();
                tipTextBlock.Text = sTip;
                tipTextBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                ToolTip toolTip = new ToolTip();
                toolTip.MaxWidth = 200;
                toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
                toolTip.Content = tipTextBlock;


                tipTargetElement.ToolTip = toolTip;
                toolTip.CustomPopupPlacementCallback += place_ShareToolTip;
            }
        }

        /// <summary>
        /// Puts the tooltip right under the target by moving the offered point down by the target
        /// height, like a default tooltip.
        /// </summary>
        private CustomPopupPlacement[] place_ShareToolTip(Size popupSize, Size targetSize, Point p)
        {      // return the popup location, pixel offset from 0.0 point on the target
            p.Y += targetSize.Height; // simulate default ToolTip pop up location
            CustomPopupPlacement[] ttplace =
                new CustomPopupPlacement[1] ;
            ttplace[0] = new CustomPopupPlacement(p, PopupPrimaryAxis.Vertical);
            return ttplace;
        }

        private void btnYouTubeNet_Loaded(object sender, RoutedEventArgs e)
        {
            CreateBasicShareButtonToolTip(VideoTrimWpf.Properties.Resources.TooltipMainUIYoutubeBtn, btnYouTubeNet);
        }

        private void btnFacebookNet_Loaded(object sender, RoutedEventArgs e)
        {
            CreateBasicShareButtonToolTip(VideoTrimWpf.Properties.Resources.TooltipMainUIFacebookBtn, btnFacebookNet);
        }

        private void btnShwupNet_Loaded(object sender, RoutedEventArgs e)
        {
            CreateBasicShareButtonToolTip(VideoTrimWpf.Properties.Resources.TooltipMainUIShwupBtn, btnShwupNet);
        }

        /// <summary>
        /// Each share button pauses, resizes the host without touching the player window handle,
        /// checks the clip, then looks up its own addon id; the trim itself runs later from
        /// LoadShareDialog with TASK_SHARE.
        /// </summary>
        private void btnYouTubeNet_Click(object sender, RoutedEventArgs e)
        {
			tvc_mode = TVC_MODE.TRIM;
			PauseMediaIfPlaying(false);
            ControlHostResize(false);

            //pop up warning dialog
            if (!CheckBeforeTrim())
            {
                return;
            }

            LoadExportAddon(0x20000000u, false);
        }
        private void btnFacebookNet_Click(object sender, RoutedEventArgs e)
        {
			tvc_mode = TVC_MODE.TRIM;
            PauseMediaIfPlaying(false);
            ControlHostResize(false);
            
            //pop up warning dialog
            if (!CheckBeforeTrim())
            {
                return;
            }

            LoadExportAddon(0x40000000u, false);

        }

        private void btnShwupNet_Click(object sender, RoutedEventArgs e)
        {
			tvc_mode = TVC_MODE.TRIM;
            PauseMediaIfPlaying(false);
            ControlHostResize(false);

            //pop up warning dialog
            if (!CheckBeforeTrim())
            {
                return;
            }

            //share with shwup
            LoadExportAddon(0x01000000u, false);
        }

        /// <summary>
        /// Searches the export addon list for uAddonId and opens the share flow for the first
        /// match, returning true; an id that cannot be read is skipped, and no match or an empty
        /// list returns false.
        /// </summary>
        private bool LoadExportAddon( uint uAddonId, bool bBurnToDVD)
        {
            //load addon by addon id, this method return true if find same id in the list
            //caller should step to next logical step

            //get tab count
            uint addonCnt = 0;
            MVRTL.m_trimerEngine.GetExportAddonTabsCount(ref addonCnt);

            if (addonCnt == 0)
            {
                return false;
            }

            uint i;
            string sUIPath = "";

            for (i = 0; i < addonCnt; i++)
            {
                uint uCurAddonId = 0;
                try
                {
                    MVRTL.m_trimerEngine.GetAddonIdAt(i, ref uCurAddonId);
                }
                catch (Exception)
                {
                    continue;
                }
                    
                

                if (uAddonId == uCurAddonId)
                {
                    MVRTL.m_trimerEngine.GetExportAddonUIPathAt(i, ref sUIPath);
                    LoadShareDialog( sUIPath );

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the clip again, remembers the addon's UI path for ShareWindow, opens the wait
        /// dialog and starts a trim whose result is shared; the dialog is closed if the trim cannot
        /// start.
        /// </summary>
        private void LoadShareDialog(string sShareDllPath)
        {
            if (!CheckBeforeTrim())
            {
                return;
            }
            _sShareDllPath = sShareDllPath;
            PopupWaitDialog1();

            bool bRet = StartTrimVideo(POST_TRIM_TASK.TASK_SHARE);
            if (!bRet)
            {
                CloseWaitDialog1();
            }
        }

        /// <summary>
        /// Passes the queued clips to an external editing application: confirms it is installed,
        /// initializes its launcher, adds every queued output file, writes a project file to a free
        /// temp path and launches it. Each failure shows a message, and a failed project write
        /// shows the engine's error code and releases the launcher.
        /// </summary>
        private void btnAddToReveal_Click(object sender, RoutedEventArgs e)
        {
            PauseMediaIfPlaying(false);
            if (_vSourceList.Count <= 0)
            {
                return;
            }

            int isRevealAppInstalled = 0;
            try
            {
                MVRTL.m_trimerEngine.IsmuveeRevealInstalled(ref isRevealAppInstalled);
            }
            catch (Exception)
            {
            }
                
            if (isRevealAppInstalled == 0)
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageLoadRevealFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return;
            }
            int nInitReveal = 0;
            try
            {
                MVRTL.m_trimerEngine.InitMvReveal(ref nInitReveal);
            }
            catch (Exception)
            {
            }
            if (nInitReveal == 0)
            {                
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageInitRevealLauncherFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return;
            }

            foreach (VideoSource vs in _vSourceList)
            {
                try
                {
                    MVRTL.m_trimerEngine.AddVideoFile(vs.OutputFilePath);
                }
                catch (Exception)
                {
                }
            }
            string sProject = GetProjectPath();
            try
            {
                MVRTL.m_trimerEngine.WriteProjectFile(sProject, ref nInitReveal);
            }
            catch (Exception)
            {
            }

            if (nInitReveal == 0)
            {
                int nErrorCode = 0;
                MVRTL.m_trimerEngine.GetErrorcode(ref nErrorCode);

                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageWriteProjectFileFailedFormat(nErrorCode.ToString()), VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                MVRTL.m_trimerEngine.ReleaseMvReveal();
                return;
            }
            else
            {
                try
                {
                    MVRTL.m_trimerEngine.LaunchProjectFile(sProject);
                    MVRTL.m_trimerEngine.ReleaseMvReveal();
                }
                catch (Exception)
                {
                }
            }

        }


        /// <summary>
        /// Only acts when the queue has clips, then opens the addon with its id.
        /// </summary>
        private void btnBurn_Click(object sender, RoutedEventArgs e)
        {
            if (_vSourceList.Count <= 0)
            {
                return;
            }
            
            LoadExportAddon(0x00100000u, true);      

        }

        /// <summary>
        /// Prepares a trim: the output gets the source name plus "_" and a counter in the output
        /// folder, e.g. "a.mp4" becomes "a_01.mp4", and GetOutputFileName also sets the clip title
        /// to that name. A path without a separator or a name without a dot returns false. The trim
        /// itself runs from _timerTrim.
        /// </summary>
        public bool StartTrimVideo(POST_TRIM_TASK task)
        {
            string videoFilePath = _curVideoSource.VideoFilePath;
            int nIndex = videoFilePath.LastIndexOf("\\");
            if (nIndex == -1)
            {
                nIndex = videoFilePath.LastIndexOf("/");
            }
            if (nIndex == -1)
            {
                return false;
            }
            string sFilename = videoFilePath.Substring(nIndex + 1);
            if (!GetOutputFileName(sFilename, "_", out _sOutputFile))
            {
                return false;
            }

            _post_trim_task = task;
            _timerTrim.Start();
            return true;

        }

        /// <summary>
        /// Keyboard shortcuts for the window, skipped while a clip title text box has focus so
        /// typing is not taken as commands. Space plays or pauses, Left and Right step by a second,
        /// the bracket keys mark in and out points, Ctrl+Enter trims, Ctrl+O loads and F2 edits the
        /// selected clip title. Up and Down are marked handled without an action so they do not
        /// reach other controls.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_tbxClipTitle != null)
            {
                if (_tbxClipTitle.IsFocused)
                {
                    return;
                }
            }

            bool ctrlIsDown = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control;

            switch (e.Key)
            {
                case Key.Space:
                    PlayPauseMedia();
                    e.Handled = true;
                    break;
                case Key.Left:
                    GoToPrevFrame();
                    e.Handled = true;
                    break;
                case Key.Right:
                    GoToNextFrame();
                    e.Handled = true;
                    break;
                case Key.Up:
                    e.Handled = true;
                    break;
                case Key.Down:
                    e.Handled = true;
                    break;
                case Key.OemOpenBrackets:
                    MarkInPoint();
                    break;
                case Key.OemCloseBrackets:
                    MarkOutPoint();
                    break;
                case Key.Return:
                    if (ctrlIsDown)
                    {
                        TrimSelectedRegion();
                    }
                    e.Handled = true;
                    break;
                case Key.O:
                    if (ctrlIsDown)
                    {
                        StartLoadMedia();
                    }
                    break;
                case Key.F2:
                    FocusClipTitle();
                    break;
                case Key.PageUp:
                case Key.PageDown:
                case Key.End:
                case Key.Home:
                case Key.OemPipe:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Trims the current selection, or reuses the previous output when path, in point and out
        /// point all equal _prevVideoSource and that file still exists. Reuse is refused when
        /// adding to the queue and the last queued clip is that same clip, so a repeated add yields
        /// a new file. With m_bCallTrimThread the engine trims in the background and
        /// _timerCheckTrimProgress_Tick finishes the job; otherwise Join blocks and WorkAfterTrim
        /// runs at once.
        /// </summary>
        private bool TrimVideoFile()
        {
            _bOutputFileExist = false;
            if (_prevVideoSource != null)
            {
                if ((_prevVideoSource.VideoFilePath == _curVideoSource.VideoFilePath)
                    && (_prevVideoSource.InPointSeconds == _curVideoSource.InPointSeconds)
                    && (_prevVideoSource.OutPointSeconds == _curVideoSource.OutPointSeconds))
                {
                    if (System.IO.File.Exists(_prevVideoSource.OutputFilePath))
                    {
                        bool bAlreadyInQueue = false;
                        if (_post_trim_task == POST_TRIM_TASK.TASK_ADD_CLIP && _vSourceList.Count > 0)
                        {
                            int nIdx = _vSourceList.Count - 1;
                            if (_vSourceList[nIdx].VideoFilePath == _prevVideoSource.VideoFilePath
                                && _prevVideoSource.InPointSeconds == _vSourceList[nIdx].InPointSeconds
                                && _prevVideoSource.OutPointSeconds == _vSourceList[nIdx].OutPointSeconds)
                            {
                                bAlreadyInQueue = true;
                            }
                        }
                        if (!bAlreadyInQueue)
                        {
                            _curVideoSource.Title = _prevVideoSource.Title;
                            _sOutputFile = _prevVideoSource.OutputFilePath;
                            _bOutputFileExist = true;
                        }
                    }
                }
            }
            if (!_bOutputFileExist)
            {

                if (m_bCallTrimThread)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(500);
                        // In and out points go to the engine in scaled units: 10.0 s becomes
                        // 100000000.
                        MVRTL.m_trimerEngine.AddVideoSource(_curVideoSource.VideoFilePath,  
                                                             (UInt64) (_curVideoSource.InPointSeconds * m_dMVPlayerScaleFactor), 
                                                             (UInt64) (_curVideoSource.OutPointSeconds * m_dMVPlayerScaleFactor));
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        MVRTL.m_trimerEngine.StartJoinProcess(_sOutputFile);
                    }
                    catch (Exception)
                    {
                    }
                    
                    if (tvc_mode == TVC_MODE.TRIM)
                    {
                        DisplayProgressControl(VideoTrimWpf.Properties.Resources.TextTrimWait);
                    }
                    // The stall counter and the last progress value start at 0 for each trim
                    // before polling begins.
                    m_nTrimTimeOutTracker = 0;
                    m_dPreviousTrimProgress = 0;
                    _timerCheckTrimProgress.Start();
                }
                else
                {
                    try
                    {
                        MVRTL.m_trimerEngine.AddVideoSource(_curVideoSource.VideoFilePath, 
                                                             (UInt64) (_curVideoSource.InPointSeconds * m_dMVPlayerScaleFactor), 
                                                             (UInt64) (_curVideoSource.OutPointSeconds * m_dMVPlayerScaleFactor));
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        MVRTL.m_trimerEngine.Join(_sOutputFile);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        MVRTL.m_trimerEngine.CloseJoiner();
                    }
                    catch (Exception)
                    {
                    }
                    
                    WorkAfterTrim();
                    
                }
            }
            else
            {
                WorkAfterTrim();
            }

            return true;
        }

        // Processing window messages

        Window m_progWindow;
        Toolbox.BlockingProgressBar _progBar;


        /// <summary>
        /// Hook on this window's messages: the low four bits of a system command are masked off,
        /// and a move command is marked handled so the window cannot be dragged while the progress
        /// window is shown.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, System.IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    int command = wParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE)
                    {
                        handled = true;
                    }
                    break;
                default:
                    break;

            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Installs WndProc on this window so move commands are swallowed; DisplayProgressControl
        /// calls it.
        /// </summary>
        private void DisableWindowDrag()
        {
            System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
            System.Windows.Interop.HwndSource hwndS = System.Windows.Interop.HwndSource.FromHwnd(wih.Handle);
            hwndS.AddHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
        }
        private void EnableWindowDrag()
        {
            System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this);
            System.Windows.Interop.HwndSource hwndS = System.Windows.Interop.HwndSource.FromHwnd(wih.Handle);
            hwndS.RemoveHook(new System.Windows.Interop.HwndSourceHook(this.WndProc));
        }

        BlurEffect blur;
        /// <summary>
        /// Blocks input and blurs the window, shows the progress window with the given label and
        /// cancel state cleared, and stops the window from being moved until ResetProgressControls
        /// runs.
        /// </summary>
        private void DisplayProgressControl(string labelText)
        {
            this.IsHitTestVisible = false;
            this.Effect = blur;
            _progBar.SetProgressLabel(labelText);
            _progBar.IsCancelled = false;
            m_progWindow.Show();
            DisableWindowDrag();
        }
        /// <summary>
        /// Undoes DisplayProgressControl: restores the window state when the progress window is not
        /// active, hides the progress window, removes the blur, zeroes the bar, allows moving again
        /// and accepts input.
        /// </summary>
        private void ResetProgressControls()
        {
            if (!m_progWindow.IsActive)
            {
                WindowState = WindowState.Normal;
            }
            Topmost = true;
            m_progWindow.Hide();
            this.Effect = null;

            _progBar.SetProgressBarValue(0);
            EnableWindowDrag();
            this.IsHitTestVisible = true;
        }

        /// <summary>
        /// Builds one borderless, transparent progress window owned by this window and centred on
        /// it; it is shown and hidden for each job instead of being recreated.
        /// </summary>
        private void InitializeProgressControls()
        {
            _progBar = new Toolbox.BlockingProgressBar();
            _progBar.DialogMargin = new Thickness(0, 0, 0, 0);



            m_progWindow = new Window();
            m_progWindow.Name = "winBlockProgressBar";
            m_progWindow.ShowInTaskbar = false;
            m_progWindow.Owner = this;
            m_progWindow.WindowStyle = WindowStyle.None;
            m_progWindow.Content = _progBar;
            m_progWindow.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            m_progWindow.AllowsTransparency = true;
            m_progWindow.Background = Brushes.Transparent;
            m_progWindow.VerticalAlignment = VerticalAlignment.Center;
            m_progWindow.HorizontalAlignment = HorizontalAlignment.Center;

            m_progWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Returns the window to the state after startup: no clip, empty queue, only loading,
        /// options and help enabled, slider and info reset, and the trim count at 0.
        /// </summary>
        private void RevertToUnloadedState()
        {
            _curVideoSource = null;
            _vSourceList.Clear();
            textBlockNoClips.Visibility = Visibility.Visible;

            EnableAllButtons(false);
            btnLoadMedia.IsEnabled = true;
            btnOptions.IsEnabled = true;
            btnHelp.IsEnabled = true;
            resetSliderAndGrids();
            ShowPlayTime(false, 0);
            HideVideoInfo();
            m_nSuccessfulTrims=0;
        }

        /// <summary>
        /// Ends a failed or cancelled trim: stops polling first so no further tick arrives, closes
        /// the wait dialog and progress window, aborts the engine, waits two seconds before closing
        /// the joiner, and deletes the partial output file.
        /// </summary>
        private void StopTrimmingAndExit()
        {
            _timerCheckTrimProgress.Stop();
            CloseWaitDialog1();
            ResetProgressControls();
            Topmost = false;
            try
            {
                MVRTL.m_trimerEngine.AbortTrimming();
                System.Threading.Thread.Sleep(2000);
                MVRTL.m_trimerEngine.CloseJoiner();
            }
            catch (Exception)
            {
            }
            //remove corrupt output if it exists
            if (System.IO.File.Exists(_sOutputFile))
            {
                System.IO.File.Delete(_sOutputFile);
            }
        }
        /// <summary>
        /// Polls the background trim. A negative value or a cancel aborts: -1 with an existing
        /// output folder means a corrupt source, and the window is reset if no trim succeeded since
        /// loading; -1 without that folder reports a missing output folder and, if the source is
        /// gone too, both. -2 means the source is missing. Unchanged progress adds 100 ms per tick,
        /// so thirty equal readings in a row (3000 ms) abort the trim. At 100 the joiner closes and
        /// WorkAfterTrim continues.
        /// </summary>
        private void _timerCheckTrimProgress_Tick(Object sender, EventArgs e)
        {
            //repaint for the properly working trimming process
            ctrlhostHXPreviewMVP.PaintBlackScreen(this);

            double dProgressVal = 0;
            try
            {
                MVRTL.m_trimerEngine.GetTrimmingProgress(ref dProgressVal);
                if (dProgressVal < 0 || _progBar.IsCancelled)
                {
                    //some error happened during trimming            
                    StopTrimmingAndExit();

                    if (dProgressVal == -1)
                    {
                        if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(_sOutputFile)))
                        {
                            HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageCorruptedVideoAlert, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                            msgBox.ShowDialog();
                            if (m_nSuccessfulTrims <= 0)
                            {
                                RevertToUnloadedState();
                            }
                        }
                        else
                        {
                            if (!System.IO.File.Exists(_curVideoSource.VideoFilePath))
                            {
                                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.SourVideoMissingMessage + " " + VideoTrimWpf.Properties.Resources.OutputFolderMissingMessage, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                                msgBox.ShowDialog();
                                RevertToUnloadedState();
                            }
                            else
                            {
                                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.OutputFolderMissingMessage, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                                msgBox.ShowDialog();
                            }
                        }
                    }
                    else if (dProgressVal == -2)
                    {
                        HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.SourVideoMissingMessage, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                        msgBox.ShowDialog();
                        RevertToUnloadedState();
                    }
                    return;
                }

                _progBar.SetProgressBarValue(dProgressVal / 100.0);
                Toolbox.Utils.MVLOG("\nProgress \n" +  dProgressVal.ToString());

                if (m_dPreviousTrimProgress != dProgressVal)
                {
                    m_nTrimTimeOutTracker = 0;
                }
                else
                {
                    m_nTrimTimeOutTracker += m_nTrimTimerInterval;
                }
                m_dPreviousTrimProgress = dProgressVal;

                if (m_nTrimTimeOutTracker >= m_nTrimTimeOutThreshold)
                {
                    StopTrimmingAndExit();
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageCorruptedVideoAlert, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                    msgBox.ShowDialog();
                    Toolbox.Utils.MVLOG("Trimming Failed. Corrupted Source. No update in trimming progress");
                }
            }
            catch (Exception)
            {
            }

            if (dProgressVal >= 100)
            {
                _timerCheckTrimProgress.Stop();
                try
                {
                    MVRTL.m_trimerEngine.CloseJoiner();
                }
                catch (Exception)
                {
                }
                ResetProgressControls();
                WorkAfterTrim();
            }
        }

        /// <summary>
        /// Continues once the output exists: deletes the engine's temporary file (output path plus
        /// "1.tmp"), stores the output path, makes it the input for flip, resize or crop, and picks
        /// the thumbnail path, reusing the previous thumbnail when the output itself was reused.
        /// The mode then decides the next step. A missing output shows a trim failure; only in TRIM
        /// mode is the wait dialog closed here.
        /// </summary>
        private bool WorkAfterTrim()
        {
            ctrlhostHXPreviewMVP.PaintBlackScreen(this);

            if (System.IO.File.Exists(_sOutputFile))
            {
                //remove temporary file
                string tmpFile = _sOutputFile + "1.tmp";
                DeleteFile(tmpFile);
                _curVideoSource.OutputFilePath = _sOutputFile;

                //for post trim flip / resize / crop.
                m_sSourceVideo = _curVideoSource.OutputFilePath;

                //do thumbnail work
                string sThumbPath = GetThumbnailPath();
                bool bRequireThumb = true;
                if (_bOutputFileExist)
                {
                    if (System.IO.File.Exists(_prevVideoSource.ThumbPath))
                    {
                        sThumbPath = _prevVideoSource.ThumbPath;
                        bRequireThumb = false;
                    }
                }
                bThumbnailNeed = bRequireThumb;
                m_sThumbnailPath = sThumbPath;
                if ((tvc_mode == TVC_MODE.FLIP) || (tvc_mode == TVC_MODE.RESIZE))
                {
                    StartFlipOrResize();
                }
                else if (tvc_mode == TVC_MODE.CROP)
                {
                    StartCrop();
                }
                else if (tvc_mode == TVC_MODE.TRIM)
                {
                    m_sVidSrcForThumb = _sOutputFile;
                    UpdateClipUI();
                }

                return true;
            }
            else
            {
                if (tvc_mode == TVC_MODE.TRIM)
                {
                    CloseWaitDialog1();
                }
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageTrimFailed, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return false;
            }
        }

        /// <summary>
        /// Thumbnail settings passed from WorkAfterTrim and the job timers to UpdateClipUI: whether
        /// to generate one, where to write it and which video to take it from.
        /// </summary>
        private bool bThumbnailNeed;
        string m_sThumbnailPath;
        string m_sVidSrcForThumb;

        /// <summary>
        /// When a thumbnail is needed, it is generated from the first frame of the produced file,
        /// and for FLIP, RESIZE and CROP the clip's output path is switched to the processed file.
        /// The thumbnail path is stored on the clip, the wait dialog closes in TRIM mode, and the
        /// post-trim task runs.
        /// </summary>
        private void UpdateClipUI()
        {
            if (bThumbnailNeed)
            {
                int nPosLeft = 0;
                int nPosTop = 0;
                try
                {
                     MVRTL.m_trimerEngine.GenerateVideoThumbnail(m_sVidSrcForThumb, m_sThumbnailPath,
                                                                 0, nPosLeft, nPosTop);
                }
                catch (Exception exc)
                {
                    Toolbox.Utils.MVLOG("Exception occurs while Generating Video Thumbnail - : " + exc.Message);
                }
                if (tvc_mode != TVC_MODE.ROTATE)
                {
                    if (tvc_mode == TVC_MODE.FLIP)
                    {
                        _curVideoSource.OutputFilePath = sFlippedPath;
                    }
                    else if (tvc_mode == TVC_MODE.RESIZE)
                    {
                        _curVideoSource.OutputFilePath = sResizedPath;
                    }
                    else if (tvc_mode == TVC_MODE.CROP)
                    {
                        _curVideoSource.OutputFilePath = sCroppedPath;
                    }
                }
            }

            _curVideoSource.ThumbPath = m_sThumbnailPath;

            if (tvc_mode == TVC_MODE.TRIM)
            {
                CloseWaitDialog1();
            }
            PerformPostTrimTask(_post_trim_task);
        }

        /// <summary>
        /// Copies the finished clip into _prevVideoSource so TrimVideoFile can reuse its output
        /// later. For TASK_ADD_CLIP a separate copy is queued, so later edits of _curVideoSource do
        /// not change the queued item, and the total length grows; TASK_SHARE opens the share
        /// window for the addon chosen earlier.
        /// </summary>
        private void PerformPostTrimTask(POST_TRIM_TASK task)
        {

            _prevVideoSource = new VideoSource(_curVideoSource);

            if (task == POST_TRIM_TASK.TASK_ADD_CLIP)
            {
                task = POST_TRIM_TASK.TASK_NONE;

                _vSourceList.Add(new VideoSource(_curVideoSource));
                _dTotalQueueLength += _curVideoSource.GetOutputLength();
                UpdateTotalQueueLengthText();
                btnExportToReveal.IsEnabled = true;
                SetupControlsPostTrim();
            }
            else if (task == POST_TRIM_TASK.TASK_SHARE)
            {
                task = POST_TRIM_TASK.TASK_NONE;

                ShareWindow wShare = new ShareWindow();
                wShare.SetIsBurnToDVD(false);
                wShare.Owner = this;

                wShare.SetTabDllPath(_sShareDllPath);
                wShare.SetVideoSource(_curVideoSource);
                wShare.LoadTab();
                wShare.ShowDialog();
            }

            ctrlhostHXPreviewMVP.PaintBlackScreen(this);
        }
        /// <summary>
        /// Trims queued since the file was loaded; a value of 0 lets a corrupt-source error in
        /// _timerCheckTrimProgress_Tick reset the whole window.
        /// </summary>
        private int m_nSuccessfulTrims = 0;
        /// <summary>
        /// Moves the selection on after a queued trim: with 10 s to 25 s of 60 s queued, the next
        /// selection becomes 25 s to 60 s, ready for the next cut. If the selection already reached
        /// the end, the newly queued clip is selected and scrolled into view instead. Topmost is
        /// cleared again after ResetProgressControls set it.
        /// </summary>
        private void SetupControlsPostTrim()
        {
            if (sldrPreview.SelectionEnd < 1)
            {
                _curVideoSource.InPointSeconds = _curVideoSource.OutPointSeconds;
                _curVideoSource.OutPointSeconds = _curVideoSource.TsTotalSourceSeconds;
                sldrPreview.SelectionStart = sldrPreview.SelectionEnd;
                sldrPreview.SelectionEnd = 1;

                SeekToSelectionStart();
                UpdateInOutInfoLabel(_curVideoSource.InPointSeconds, _curVideoSource.OutPointSeconds);
                UpdateStartEndText();
            }
            else
            {
                listboxSaveList.SelectedIndex = _vSourceList.Count - 1;
                listboxSaveList.ScrollIntoView(listboxSaveList.Items[(_vSourceList.Count - 1)]);
            }
            m_nSuccessfulTrims++;

            textBlockNoClips.Visibility = Visibility.Hidden;
            SetKeyboardFocus();
            Topmost = false;
        }
        private string GetMyVideoFolder()
        {
            string sMyVideo = "";
            try
            {
                MVRTL.m_trimerEngine.GeMyVideoFolder(ref sMyVideo);
            }
            catch (Exception)
            {
            }
            return sMyVideo;
        }

        /// <summary>
        /// Returns the output folder and creates it when missing: the stored folder, or "Clips"
        /// under the user's video folder when none is stored. If creating it fails with an
        /// IOException, the "Clips" default is tried; if that fails too, a message appears and an
        /// empty string is returned. A folder that differs from the stored one is stored.
        /// </summary>
        private string GetLastOutputFolder()
        {
            string sLastOutputFolder = "";
            try
            {
                MVRTL.m_trimerEngine.GetLastStoreFolder(ref sLastOutputFolder);
            }
            catch (Exception)
            {
            }
            string sFolder = sLastOutputFolder;
            if (sLastOutputFolder.Length==0)
            {
                sFolder = GetMyVideoFolder();
                sFolder = System.IO.Path.Combine(sFolder,"Clips"); 
            }
            System.IO.DirectoryInfo folder = new System.IO.DirectoryInfo(sFolder);
            if (!folder.Exists)
            {
                try
                {
                    folder.Create();
                }
                catch (System.IO.IOException)
                {
                    //fall back to the default output folder whenever possible
                    sFolder = GetMyVideoFolder();
                    sFolder = System.IO.Path.Combine(sFolder, "Clips");

                    folder = new System.IO.DirectoryInfo(sFolder);
                    if (!folder.Exists)
                    {
                        try
                        {
                            folder.Create();
                        }
                        catch (System.IO.IOException ex)
                        {
                            Toolbox.Utils.MVLOG("Failed to create output folder: " + ex.Message);
                            HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.FailedCreateOutputFolderMsgFormat(sFolder), VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                            msgBox.ShowDialog();
                            return "";
                        }
                    }             
                }
            }
            //save to registry if it's new folder
            if (sFolder != sLastOutputFolder)
            {
                try
                {
                    MVRTL.m_trimerEngine.SetLastStoreFolder(sFolder);
                }
                catch (Exception)
                {
                }
            }
            return sFolder;
        }

        /// <summary>
        /// Builds a free output path in the output folder from the source name and appendText.
        /// Normally a counter is always added: "a.mp4" with "_" gives "a_01.mp4", then "a_02.mp4".
        /// With the timestamp marker file present, the in and out texts are used without colons,
        /// giving "a_000010-000025.mp4", and only a taken name gets a counter, e.g.
        /// "a_000010-000025_01.mp4". The chosen name without extension also becomes the clip title,
        /// which UpdateFileName later relies on when renaming.
        /// </summary>
        private bool GetOutputFileName(string defaultName, string appendText, out string sOutputFile)
        {
            string sFilePath = GetLastOutputFolder();
            int nIndex = defaultName.LastIndexOf(".");
            if (nIndex == -1)
            {
                sOutputFile = "";
                return false;
            }
            string sFileName = defaultName.Substring(0, nIndex);
            string sFileExt = defaultName.Substring(nIndex);

            string sOutName = sFileName;
            string outPath = System.IO.Path.Combine(sFilePath, sOutName + sFileExt);
            int i = 1;
            if (System.IO.File.Exists(m_sShowInOutTimestamp))
            {
                sOutName = sFileName + appendText + textBlockSelectionStart.Text + "-" + textBlockSelectionEnd.Text;
                sOutName = sOutName.Replace(":", "");
                outPath = System.IO.Path.Combine(sFilePath, sOutName + sFileExt);
                //update to use new name
                sFileName = sOutName;
                while (System.IO.File.Exists(outPath))
                {
                    sOutName = sFileName + appendText + i.ToString("00");
                    outPath = System.IO.Path.Combine(sFilePath, sOutName + sFileExt);
                    i++;
                }
            }
            else
            {
                do
                {
                    sOutName = sFileName + appendText + i.ToString("00");
                    outPath = System.IO.Path.Combine(sFilePath, sOutName + sFileExt);
                    i++;
                } while (System.IO.File.Exists(outPath));
            }

            _curVideoSource.Title = sOutName;
            sOutputFile = outPath;
            return true;
        }

        /// <summary>
        /// Opens a small modeless "please wait" dialog centred on this window and disables the
        /// window with a wait cursor; CloseWaitDialog1 undoes both.
        /// </summary>
        private void PopupWaitDialog1()
        {
            waitDialog1 = new Dialog();
            waitDialog1.Style = Application.Current.Resources["AlertDialogStyle"] as Style;
            waitDialog1.SizeToContent = System.Windows.SizeToContent.Width;
            TextBlock textblock = new TextBlock();
            waitDialog1.Title = "";
            waitDialog1.HideClose(true);
            textblock.Text = VideoTrimWpf.Properties.Resources.TextPleaseWait;
            textblock.Margin = new Thickness(20);
            waitDialog1.Content = textblock;
            waitDialog1.Height = 65;
            waitDialog1.Width = 150;
            waitDialog1.Owner = this;
            this.IsEnabled = false;
            waitDialog1.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Cursor = Cursors.Wait;
            waitDialog1.Cursor = Cursors.Wait;
            waitDialog1.Loaded += new RoutedEventHandler(waitDialog1_Loaded);
            waitDialog1.Show();

        }
        private void waitDialog1_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Re-enables the window and closes the dialog created by the latest PopupWaitDialog1 call.
        /// </summary>
        private void CloseWaitDialog1()
        {
            this.IsEnabled = true;
            this.Cursor = Cursors.Arrow;
            waitDialog1.Cursor = Cursors.Arrow;
            waitDialog1.Close();
        }

        /// <summary>
        /// Wires the title text box and delete button inside each queue item's template when the
        /// item loads; the delete button uses PreviewMouseDown, which fires before the list item
        /// handles the click.
        /// </summary>
        private void QueueListBoxItemStyle_Loaded(object sender, RoutedEventArgs e)
        {
            DragDropListBoxItem listboxItem = (DragDropListBoxItem)sender;
            ContentPresenter myContentPresenter = VisualTreeWalker.FindVisualChild<ContentPresenter>(listboxItem);
            if (myContentPresenter == null)
            {
                return;
            }
            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;
            System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)myDataTemplate.FindName("tbxTitle", myContentPresenter);
            txttitle.TextChanged += new TextChangedEventHandler(tbxTitle_TextChanged);
            txttitle.KeyDown += new KeyEventHandler(tbxTitle_KeyDown);
            txttitle.GotKeyboardFocus += new KeyboardFocusChangedEventHandler(tbxTitle_GotKeyboardFocus);
            txttitle.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tbxTitle_LostKeyboardFocus);
            txttitle.Style = Application.Current.Resources["TrimmingStyle"] as Style;
            txttitle.Width = 130;
            txttitle.Cursor = Cursors.IBeam;

            Button btnDelete = (Button)myDataTemplate.FindName("btnDelete", myContentPresenter);

            btnDelete.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(btnDelete_Click);
        }

        /// <summary>
        /// Remembers the focused title box, so MainWindow_PreviewKeyDown leaves shortcuts alone
        /// while typing, and selects the item it belongs to.
        /// </summary>
        private void tbxTitle_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)sender;
            _tbxClipTitle = txttitle;

            DragDropListBoxItem li = VisualTreeWalker.FindVisualParent<DragDropListBoxItem>(txttitle);
            li.IsSelected = true;
        }

        /// <summary>
        /// Enter commits a changed, non-blank title by renaming the file and reverts the text if
        /// that fails; Escape restores the stored title. Escape detaches the lost-focus handler
        /// while focus moves to the item, so moving focus does not run the commit logic in
        /// tbxTitle_LostKeyboardFocus.
        /// </summary>
        private void tbxTitle_KeyDown(object sender, KeyEventArgs e)
        {
            System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)sender;
            DragDropListBoxItem li = VisualTreeWalker.FindVisualParent<DragDropListBoxItem>(txttitle);
            VideoSource data = txttitle.DataContext as VideoSource;
            switch (e.Key)
            {
                case Key.Enter:
                    string OldTitle = data.Title;
                    if (txttitle.Text != OldTitle && txttitle.Text.Trim() != "")
                    {
                        data.Title = txttitle.Text;
                        //do validation and confirmation, then use OldTitle to set the text of textbox
                        if (!UpdateFileName(data))
                        {
                            data.Title = OldTitle;
                            txttitle.Text = OldTitle;
                        }
                    }
                    li.Focus();
                    break;
                case Key.Escape:
                    //do not update text because label has no concept of OldTitle 
                    if (txttitle.Text != data.Title)
                    {
                        txttitle.Text = data.Title;
                    }
                    txttitle.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(tbxTitle_LostKeyboardFocus);
                    li.Focus();
                    txttitle.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tbxTitle_LostKeyboardFocus);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Commits a title when the box loses focus: a blank title is refused with a message and
        /// restored, a changed one is applied by renaming the clip file and reverted if the rename
        /// fails; the caret returns to the start either way.
        /// </summary>
        private void tbxTitle_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)sender;
            VideoSource data = (VideoSource)txttitle.DataContext;

            if (txttitle.Text.Trim() == "")
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageFileNameBlankError, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                txttitle.Text = data.Title;
            }
            else
            {
                string OldTitle = data.Title;
                if (txttitle.Text != OldTitle)
                {
                    data.Title = txttitle.Text;
                    //do validation and confirmation, then use OldTitle to set the text of textbox
                    if (!UpdateFileName(data))
                    {
                        data.Title = OldTitle;
                        txttitle.Text = OldTitle;
                    }
                }
            }
            txttitle.CaretIndex = 0;
        }
        /// <summary>
        /// Renames the clip's output file to its title in the same folder, keeping the extension:
        /// "D:\Clips\a_01.mp4" with title "intro" becomes "D:\Clips\intro.mp4". An existing target
        /// or a failing move shows a message and returns false, leaving the path unchanged.
        /// </summary>
        private bool UpdateFileName(VideoSource vs)
        {
            string oldFileName = vs.OutputFilePath;
            int nLastBackslash = oldFileName.LastIndexOf("\\") + 1;
            string sFilePath = oldFileName.Substring(0, nLastBackslash);
            string newFileName = sFilePath + vs.Title + System.IO.Path.GetExtension(oldFileName);
            if (System.IO.File.Exists(newFileName))
            {
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox("'" + vs.Title + "' - " + VideoTrimWpf.Properties.Resources.MessageFileNameAlreadyExists, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                return false;
            }
            else
            {
                try
                {
                    System.IO.File.Move(oldFileName, newFileName);
                }
                catch (Exception e)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageFailedRenameClip + e.Message, VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                    msgBox.ShowDialog();
                    return false;
                }
                vs.OutputFilePath = newFileName;
                return true;
            }
        }
        /// <summary>
        /// Removes every restricted character from the typed title one by one, e.g. "a:b?c" becomes
        /// "abc", then warns and moves the caret to the end. Setting Text raises this handler
        /// again, but then no restricted character is left, so it ends without a second message.
        /// </summary>
        private void tbxTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)sender;
            char[] restrictedChar = restrictedStr.ToCharArray();
            int nIndex = txttitle.Text.IndexOfAny(restrictedChar);
            if (nIndex >= 0)
            {
                string strtrim = txttitle.Text;
                while (nIndex >= 0)
                {
                    if (nIndex == 0)
                    {
                        strtrim = strtrim.Substring(1);
                    }
                    else
                    {
                        strtrim = strtrim.Substring(0, nIndex) + strtrim.Substring(nIndex + 1);
                    }
                    nIndex = strtrim.IndexOfAny(restrictedChar);
                }
                txttitle.Text = strtrim;
                HyperlinkMessageBox msgBox = new HyperlinkMessageBox(VideoTrimWpf.Properties.Resources.MessageFileNameIllegalCharacterFormat(restrictedStr), VideoTrimWpf.Properties.Resources.MVAppTitle, this);
                msgBox.ShowDialog();
                
                txttitle.CaretIndex = txttitle.Text.Length;
            }
        }

        /// <summary>
        /// Lets a mouse press through to the item only while its delete button is visible;
        /// otherwise the press is marked handled.
        /// </summary>
        private void QueueListBoxItemStyle_PreviewMouseDown(Object sender, RoutedEventArgs e)
        {
            DragDropListBoxItem listboxItem = (DragDropListBoxItem)sender;
            ContentPresenter myContentPresenter = VisualTreeWalker.FindVisualChild<ContentPresenter>(listboxItem);
            if (myContentPresenter == null)
            {
                return;
            }
            DataTemplate myDataTemplate = myContentPresenter.ContentTemplate;

            //let the click through only when the delete button is visible
            Button btnDelete = (Button)myDataTemplate.FindName("btnDelete", myContentPresenter);
            if (btnDelete.Visibility == Visibility.Visible)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }

        }

        private void VisualListBoxItemStyle_PreviewMouseUp(Object sender, RoutedEventArgs e)
        {
        }


        private void VisualListBoxItemStyle_MouseLeave(Object sender, RoutedEventArgs e)
        {
            
        }

        private void VisualListBoxItemStyle_MouseMove(Object sender, RoutedEventArgs e)
        {
            
        }

        private void VisualListBoxItemStyle_LostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void VisualListBoxItemStyle_MouseDoubleClick(Object sender, RoutedEventArgs e)
        {
        }

        private void VisualListBoxItemStyle_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Removes the clicked clip from the queue and subtracts its length from the total; once
        /// the queue is empty, the placeholder text returns and export is disabled.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btndelete = (Button)sender;
            VideoSource data = btndelete.DataContext as VideoSource;

            videoSourceList _tmpVideoSourceList = new videoSourceList();
            _tmpVideoSourceList.Add(data);
            foreach (VideoSource vs in _tmpVideoSourceList)
            {
                _dTotalQueueLength -= vs.GetOutputLength();
                _vSourceList.Remove(vs);
            }
            UpdateTotalQueueLengthText();
            if (_vSourceList.Count == 0)
            {
                textBlockNoClips.Visibility = Visibility.Visible;
                btnExportToReveal.IsEnabled = false;
            }
        }

        TextBox _tbxClipTitle;



		/// <summary>
		/// F2 target: focuses the title box inside the selected queue item's template, if the
		/// item's container and presenter exist.
		/// </summary>
		private void FocusClipTitle()
        {
            if (listboxSaveList.SelectedItems.Count > 0)
            {
                FrameworkElement item = listboxSaveList.ItemContainerGenerator.ContainerFromItem(listboxSaveList.SelectedItem) as FrameworkElement;
                if (item != null)
                {
                    ContentPresenter cp = VisualTreeWalker.FindVisualChild<ContentPresenter>(item);
                    if (cp == null)
                    {
                        return;
                    }
                    DataTemplate myDataTemplate = cp.ContentTemplate;

                    System.Windows.Controls.TextBox txttitle = (System.Windows.Controls.TextBox)myDataTemplate.FindName("tbxTitle", cp);
                    txttitle.Focus();
                }
            }
        }
        /// <summary>
        /// Loads the selected queued clip back into the editor as separate copies, so edits do not
        /// change the queued item. The slider is rebuilt from the player's duration, the player
        /// seeks to the clip's in point, and a play followed by a pause shows that frame. Export
        /// buttons are enabled when the points are valid and otherwise left as they were.
        /// </summary>
        private void listboxSaveList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listboxSaveList.SelectedItems.Count > 0)
            {
                VideoSource data = listboxSaveList.SelectedItem as VideoSource;
                if (data != null)
                {
                    HideThumbnailGrid();
                    PauseMediaIfPlaying(false);
                    _curVideoSource = new VideoSource(data);
                    _prevVideoSource = new VideoSource(data);
                    if (m_bMVplayerSupported)
                    {
                        double dTSTotalDS = 0.0;
                        try
                        {
                            MVRTL.m_trimerEngine.GetMVPlayerVideoDuration(ref dTSTotalDS);
                        }
                        catch (Exception)
                        {
                        }
                        InitPlayerSliderBar(dTSTotalDS);
                    }
                    else
                    {
                        System.TimeSpan tsDuration = mediaElementVideo.NaturalDuration.TimeSpan;
                        InitPlayerSliderBar(tsDuration.TotalSeconds);
                    }
                    SeekToSelectionStart();
                    if (m_bMVplayerSupported)
                    {
                        try
                        {
                            MVRTL.m_trimerEngine.PlayMVPlayer();
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            MVRTL.m_trimerEngine.PauseMVPlayer();
                        }
                        catch (Exception)
                        {
                        }
                        
                    }
                    else
                    {
                        if (m_bCudaSupported)
                        {
                            MVRTL.m_trimerEngine.Play();
                            MVRTL.m_trimerEngine.Pause();
                        }
                        else
                        {
                            mediaElementVideo.Play();
                            mediaElementVideo.Pause();
                        }
                    }
                    _timerPlayer.Stop();

                    if (ValidInOutPoint(_curVideoSource))
                    {
                        EnableExportButtons(true);
                    }
                }
            }
        }



        private void listboxSaveList_ItemsDrop(object sender, RoutedEventArgs e)
        {
        }
    }
}
