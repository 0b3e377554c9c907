namespace AppUpdater.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Resources {
        private static System.Resources.ResourceManager _resourceManager;

        private static System.Globalization.CultureInfo _resourceCulture;
        
        private Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("AppUpdater.Properties.Resources", typeof(Resources).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
        
        public static string MVCheckUpdates {
            get {
                return ResourceManager.GetString("MVCheckUpdates", _resourceCulture);
            }
        }

        public static string NoInternetConn {
            get {
                return ResourceManager.GetString("NoInternetConn", _resourceCulture);
            }
        }

        public static string NoServerResponse {
            get {
                return ResourceManager.GetString("NoServerResponse", _resourceCulture);
            }
        }

        public static string MVUpdatesAvailable {
            get {
                return ResourceManager.GetString("MVUpdatesAvailable", _resourceCulture);
            }
        }

        public static string MVNoUpdatesAvailable {
            get {
                return ResourceManager.GetString("MVNoUpdatesAvailable", _resourceCulture);
            }
        }

        public static string MVStyleUpdatesAvailable {
            get {
                return ResourceManager.GetString("MVStyleUpdatesAvailable", _resourceCulture);
            }
        }

        public static string MVInstallingUpdatesTitle {
            get {
                return ResourceManager.GetString("MVInstallingUpdatesTitle", _resourceCulture);
            }
        }

        public static string MVUpdatesStagePrepare {
            get {
                return ResourceManager.GetString("MVUpdatesStagePrepare", _resourceCulture);
            }
        }

        public static string MVUpdatesStageInstall {
            get {
                return ResourceManager.GetString("MVUpdatesStageInstall", _resourceCulture);
            }
        }

        public static string MVUpdatesStageDownload {
            get {
                return ResourceManager.GetString("MVUpdatesStageDownload", _resourceCulture);
            }
        }

        public static string MVUpdatesStageGeneric {
            get {
                return ResourceManager.GetString("MVUpdatesStageGeneric", _resourceCulture);
            }
        }

        public static string MVUpdatesTypeStyle {
            get {
                return ResourceManager.GetString("MVUpdatesTypeStyle", _resourceCulture);
            }
        }

        public static string MVUpdatesTypeRuntime {
            get {
                return ResourceManager.GetString("MVUpdatesTypeRuntime", _resourceCulture);
            }
        }

        public static string MVUpdatesStageOkay {
            get {
                return ResourceManager.GetString("MVUpdatesStageOkay", _resourceCulture);
            }
        }

        public static string MVUpdatesStageFailed {
            get {
                return ResourceManager.GetString("MVUpdatesStageFailed", _resourceCulture);
            }
        }

        public static string MVUpdatesInformFailure {
            get {
                return ResourceManager.GetString("MVUpdatesInformFailure", _resourceCulture);
            }
        }

        public static string GeneralBtnCancel {
            get {
                return ResourceManager.GetString("GeneralBtnCancel", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generates a format string from a resource template by using the specified { &lt;see cref=&quot;System.Object&quot;/&gt; } arrays and { &lt;see cref=&quot;System.IFormatProvider&quot;/&gt; }..
        /// <param name="arg0">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg1">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg2">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        ///</summary>
        public static string MVUpdatesStagePrepareFormat(object arg0, object arg1, object arg2) {
            return string.Format(_resourceCulture, MVUpdatesStagePrepare, arg0, arg1, arg2);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generates a format string from a resource template by using the specified { &lt;see cref=&quot;System.Object&quot;/&gt; } arrays and { &lt;see cref=&quot;System.IFormatProvider&quot;/&gt; }..
        /// <param name="arg0">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg1">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg2">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        ///</summary>
        public static string MVUpdatesStageInstallFormat(object arg0, object arg1, object arg2) {
            return string.Format(_resourceCulture, MVUpdatesStageInstall, arg0, arg1, arg2);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generates a format string from a resource template by using the specified { &lt;see cref=&quot;System.Object&quot;/&gt; } arrays and { &lt;see cref=&quot;System.IFormatProvider&quot;/&gt; }..
        /// <param name="arg0">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg1">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg2">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        ///</summary>
        public static string MVUpdatesStageDownloadFormat(object arg0, object arg1, object arg2) {
            return string.Format(_resourceCulture, MVUpdatesStageDownload, arg0, arg1, arg2);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generates a format string from a resource template by using the specified { &lt;see cref=&quot;System.Object&quot;/&gt; } arrays and { &lt;see cref=&quot;System.IFormatProvider&quot;/&gt; }..
        /// <param name="arg0">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg1">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// <param name="arg2">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        ///</summary>
        public static string MVUpdatesStageGenericFormat(object arg0, object arg1, object arg2) {
            return string.Format(_resourceCulture, MVUpdatesStageGeneric, arg0, arg1, arg2);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Generates a format string from a resource template by using the specified { &lt;see cref=&quot;System.Object&quot;/&gt; } array and { &lt;see cref=&quot;System.IFormatProvider&quot;/&gt; }..
        /// <param name="arg0">Data object contained in an array that supplies the argument for items in the format string. Any object not directly supported by a { &lt;see cref=&quot;System.Object&quot;/&gt; } will be converted to its ToString() representation.</param>
        /// </summary>
        public static string MVUpdatesInformFailureFormat(object arg0) {
            return string.Format(_resourceCulture, MVUpdatesInformFailure, arg0);
        }
    }
}
