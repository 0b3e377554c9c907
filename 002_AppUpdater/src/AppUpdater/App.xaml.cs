/*
 * Runs the updater as a WPF application. It reads switches from the command line, merges a skin
 * resource dictionary chosen by the family value, sets the UI culture, and reads an XML list of
 * update URLs into UPDATE_TASK entries. If the list has any entry and the user answers yes, it
 * hands the list to a modal ProgressBox and shuts down when that dialog closes. Because shutdown
 * is explicit, every branch of AppStartUp calls Shutdown itself, and AppExit deletes the XML list
 * file on the way out whether or not updates ran.
 */
using System;
using System.Windows;
using System.Threading;
using System.Globalization;
using System.Collections;
using Toolbox;
using System.IO;
using AppUpdater.Properties;
using System.Xml;

namespace AppUpdater
{

    public partial class App : System.Windows.Application
    {
        public App() 
        {
            
            // With explicit shutdown the process does not end when a window closes, so closing the
            // yes/no prompt before the progress dialog opens does not end the app. The cost is
            // that every path out of AppStartUp must call Shutdown, or the process stays alive
            // with no window.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            this.Startup += new StartupEventHandler(AppStartUp);
            this.Exit += new ExitEventHandler(AppExit);
        }

        /// <summary>
        /// Parsed tasks as boxed UPDATE_TASK values: all runtime entries first, then all style
        /// entries. ProceedUpdate passes this same list object to ProgressBox.
        /// </summary>
        ArrayList _pendingUpdates = new ArrayList();
        /// <summary>
        /// Values taken from the command line switches; each stays empty unless its switch is
        /// given, and a repeated switch keeps the last value.
        /// </summary>
        static string _sLang = string.Empty;
        static string _sAppName = string.Empty;
        static string _sFamily = string.Empty;
        static string _xmlUpdatesLog = string.Empty;
        private void AppExit(object sender, ExitEventArgs args)
        {
            // Runs on every exit, including after a failed parse. With no -xml switch the path is
            // empty, File.Exists returns false and nothing is deleted.
            DeleteFile(_xmlUpdatesLog);
        }

        private void AppStartUp(object sender, StartupEventArgs args) 
        {
            // parse command line params
            if (!ParseCommandLine(args))
            {
                Shutdown();
                return;
            }

            try
            {
                // The family match ignores case, so -family:Basic and -family:BASIC both take this
                // branch; any other value, or none, gets the default skin in the else branch.
                if (_sFamily.ToLower() == "basic")
                {
                    this.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new System.Uri("Skins/aP80.xaml", System.UriKind.Relative)));
                    this.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new System.Uri("Skins/MVThemeResources_Basic.xaml", System.UriKind.Relative)));
                }
                else if (_sFamily.ToLower() == "teban")
                {
                    this.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new System.Uri("Skins/tvc10.xaml", System.UriKind.Relative)));
                    this.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new System.Uri("Skins/MVThemeResources_Basic.xaml", System.UriKind.Relative)));
                }
                else
                {
                    this.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(new System.Uri("Skins/aP70.xaml", System.UriKind.Relative)));
                }
            }
            catch (Exception)
            {
                // A skin that fails to load ends the app before any prompt is shown.
                Shutdown();
                return;
            }

            // update language settings
            SetLanguage(_sLang);

            // parse xml list and request to update
            try
            {
                // The order matters: the user is asked only when at least one task was parsed, and
                // a parse that finds nothing has already deleted the file.
                if (LoadUpdateListFromXML(_xmlUpdatesLog) && RequestToUpdate())
                {
                    ProceedUpdate();
                }
                else
                {
                    Shutdown();
                }
            }
            catch(Exception)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// ShowDialog returns only after ProgressBox closes itself at the end of the run; Shutdown
        /// then ends the process.
        /// </summary>
        void ProceedUpdate()
        {
            ProgressBox updateProgress = new ProgressBox(_pendingUpdates);
            //only allow window to be closed once update is complete
            updateProgress.ShowInTaskbar = true;
            updateProgress.HideClose(true);
            updateProgress.Owner = null;
            updateProgress.ShowDialog();
            Shutdown();
        }

        /// <summary>
        /// Scans every argument for a known switch and keeps the text after its colon. Matching
        /// uses Contains, and the else-if order means each argument feeds only the first switch it
        /// matches. Only -xml is required; without it a message box lists it, and false makes the
        /// caller shut down.
        /// </summary>
        bool ParseCommandLine(StartupEventArgs args)
        {
            for (int i = 0; i < args.Args.Length; i++)
            {

                if (args.Args[i].Contains("-lang:"))
                {
                    // The value starts after the last colon, so -lang:de-DE gives de-DE.
                    int index = args.Args[i].LastIndexOf(":");
                    _sLang = args.Args[i].Substring(index + 1, args.Args[i].Length - (index + 1));
                }
                else if (args.Args[i].Contains("-appname:"))
                {
                    // app name
                    int index = args.Args[i].IndexOf(":");
                    _sAppName = args.Args[i].Substring(index + 1, args.Args[i].Length - (index + 1));
                }
                else if (args.Args[i].Contains("-family:"))
                {
                    // family
                    int index = args.Args[i].IndexOf(":");
                    _sFamily = args.Args[i].Substring(index + 1, args.Args[i].Length - (index + 1));
                }
                else if (args.Args[i].Contains("-xml:"))
                {
                    int index = args.Args[i].IndexOf(":");
                    _xmlUpdatesLog = args.Args[i].Substring(index + 1, args.Args[i].Length - (index + 1));
                }
            }
            
            // validate param
            bool bAllParamsOk = true;
            string sError = "Missing params:";
            if (string.IsNullOrEmpty(_xmlUpdatesLog))
            {
                sError += "\n-xml:<enter the xml file that list the updates to install> \nEg: -xml:C:\\temp\\synovoUpdates.xml";
                bAllParamsOk = false;
            }
            if (!bAllParamsOk)
            {
                MessageBox.Show(sError);
            }
            return bAllParamsOk;
        }
        #region GENERAL FUNCTIONS
        /// <summary>
        /// One pending update. nID stays 0 until ProgressBox starts the task and stores the ID
        /// returned by RunUpdate. nType holds an UPDATE_TASK_TYPE value, and sExtra carries the
        /// style name for style tasks and is empty for runtime ones. As a struct, a copy read from
        /// the ArrayList must be written back for a change to stick.
        /// </summary>
        public struct UPDATE_TASK
        {
            public int nID;
            public string sURL;
            public string sExtra;
            public uint nType;
            public bool bCompleted;
        }
        /// <summary>
        /// Maps a language tag to a supported UI culture by prefix, falling back to en-US; for
        /// example de-AT becomes de-DE and zh-SG becomes zh-CN. An empty value means the current UI
        /// culture's name is used.
        /// </summary>
        void SetLanguage(string language)
        {
            if (language == string.Empty)
                language = Thread.CurrentThread.CurrentUICulture.Name;

            // Set Language
            if (language.StartsWith("zh"))	// Chinese
            {
                // This is an exact, case-sensitive match; every other zh tag maps to zh-CN.
                if (language == "zh-TW" || language == "zh-HK")
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW", false);
                else
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN", false);
            }
            else if (language.StartsWith("ja"))	// Japanese
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP", false);
            else if (language.StartsWith("ko"))	// Korean
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko-KR", false);
            else if (language.StartsWith("nl")) // Dutch
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl-NL", false);
            else if (language.StartsWith("fr")) // French
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR", false);
            else if (language.StartsWith("de")) // German
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE", false);
            else if (language.StartsWith("it")) // Italian
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("it-IT", false);
            else if (language.StartsWith("es")) // Spanish
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES", false);
            else if (language.StartsWith("pt")) // Portuguese
            {
                // Only pt-BR, in any letter case, gives pt-BR; every other pt tag maps to pt-PT.
                if (string.Equals(language, "pt-br", StringComparison.OrdinalIgnoreCase))
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR", false);
                else
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-PT", false);
            }
            else if (language.StartsWith("sv")) // Swedish
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("sv-SE", false);
            else if (language.StartsWith("ru")) // Russian
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU", false);
            else
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US", false);

            // The generated Resources class looks up and formats every string with this culture,
            // so labels built after this point follow the chosen language.
            AppUpdater.Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
        }
        /// <summary>
        /// Fills _pendingUpdates from the XML file and returns whether it holds any task. Elements
        /// are found by tag name anywhere in the document. A common element with a url child
        /// becomes a runtime task, and a style element needs both url and name children to become a
        /// style task. When a child repeats, the last one wins.
        /// </summary>
        bool LoadUpdateListFromXML(string sXMLLog)
        {
            _pendingUpdates.Clear();
            if (!File.Exists(_xmlUpdatesLog))
            {
                return false;
            }

            // load XML 
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, DTDs and external entities named by the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(sXMLLog);
                int idx = 0;
                XmlNodeList commonElements = doc.GetElementsByTagName("common");
                for (; idx < commonElements.Count; idx++)
                {
                    if (commonElements[idx].HasChildNodes)
                    {
                        string sURL = string.Empty;
                        for (int idy = 0; idy < commonElements[idx].ChildNodes.Count; idy++)
                        {
                            if (commonElements[idx].ChildNodes[idy].Name == "url")
                            {
                                sURL = commonElements[idx].ChildNodes[idy].InnerText;
                            }
                        }
                        if (!string.IsNullOrEmpty(sURL))
                        {
                            UPDATE_TASK task;
                            task.nID = 0;
                            task.sURL = sURL;
                            task.sExtra = string.Empty;
                            task.nType = (uint)AppUpdaterDllLib.UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_RUNTIME;
                            task.bCompleted = false;
                            _pendingUpdates.Add(task);
                        }
                    }
                }

                XmlNodeList styleElements = doc.GetElementsByTagName("style");
                idx = 0;
                for (; idx < styleElements.Count; idx++)
                {
                    if (styleElements[idx].HasChildNodes)
                    {
                        string sURL = string.Empty;
                        string sStyle = string.Empty;
                        for (int idy = 0; idy < styleElements[idx].ChildNodes.Count; idy++)
                        {
                            if (styleElements[idx].ChildNodes[idy].Name == "url")
                            {
                                sURL = styleElements[idx].ChildNodes[idy].InnerText;
                            }
                            else if (styleElements[idx].ChildNodes[idy].Name == "name")
                            {
                                sStyle = styleElements[idx].ChildNodes[idy].InnerText;
                            }
                        }
                        if (!string.IsNullOrEmpty(sURL) && !string.IsNullOrEmpty(sStyle))
                        {
                            UPDATE_TASK task;
                            task.nID = 0;
                            task.sURL = sURL;
                            task.sExtra = sStyle;
                            // The style name travels in sExtra and is passed on to RunUpdate.
                            task.nType = (uint)AppUpdaterDllLib.UPDATE_TASK_TYPE.UPDATE_TASK_TYPE_STYLE;
                            task.bCompleted = false;
                            _pendingUpdates.Add(task);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A parse error is only logged; any tasks added before it stay in the list and
                // still run.
                Utils.MVLOG("Err parsing xml file: " + sXMLLog + " err:" + e.Message);
            }

            // With no tasks, the list file is deleted here and false stops startup.
            if (_pendingUpdates.Count == 0)
            {
                // delete
                DeleteFile(sXMLLog);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Shows a modal yes/no window; any closedState other than YES returns false.
        /// </summary>
        bool RequestToUpdate()
        {
            YesNoMessageWindow win = new YesNoMessageWindow(AppUpdater.Properties.Resources.MVUpdatesAvailable);
            win.Title = AppUpdater.Properties.Resources.MVCheckUpdates;
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.ShowInTaskbar = true;
            win.Owner = null;
            win.ShowDialog();
            return (win.closedState == YesNoMessageWindow.YES);
        }

        /// <summary>
        /// Deletes the file if it exists and swallows any error, so a file that cannot be deleted
        /// does not break the exit path.
        /// </summary>
        internal void DeleteFile(string sFile)
        {
            if (File.Exists(sFile))
            {
                try
                {
                    File.Delete(sFile);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Deletes the directory and everything under it if it exists, swallowing any error.
        /// </summary>
        internal void DeleteFolder(string sDir)
        {
            if (Directory.Exists(sDir))
            {
                try
                {
                    Directory.Delete(sDir, true);
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion
    }

}
