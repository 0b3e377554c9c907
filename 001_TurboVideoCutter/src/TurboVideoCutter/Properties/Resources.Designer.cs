namespace VideoTrimWpf.Properties {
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
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("VideoTrimWpf.Properties.Resources", typeof(Resources).Assembly);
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
        
        public static string AboutBoxText {
            get {
                return ResourceManager.GetString("AboutBoxText", _resourceCulture);
            }
        }

        public static string CaptionLoadVideoFileDialog {
            get {
                return ResourceManager.GetString("CaptionLoadVideoFileDialog", _resourceCulture);
            }
        }

        public static string CropVideoText {
            get {
                return ResourceManager.GetString("CropVideoText", _resourceCulture);
            }
        }

        public static string FailedCreateOutputFolderMsg {
            get {
                return ResourceManager.GetString("FailedCreateOutputFolderMsg", _resourceCulture);
            }
        }

        public static string FilterLoadVideoFileDialog {
            get {
                return ResourceManager.GetString("FilterLoadVideoFileDialog", _resourceCulture);
            }
        }

        public static string FlipBothHVText {
            get {
                return ResourceManager.GetString("FlipBothHVText", _resourceCulture);
            }
        }

        public static string FlipHorizontalText {
            get {
                return ResourceManager.GetString("FlipHorizontalText", _resourceCulture);
            }
        }

        public static string FlipVerticalText {
            get {
                return ResourceManager.GetString("FlipVerticalText", _resourceCulture);
            }
        }

        public static string FlipVideoText {
            get {
                return ResourceManager.GetString("FlipVideoText", _resourceCulture);
            }
        }

        public static string MVAppTitle {
            get {
                return ResourceManager.GetString("MVAppTitle", _resourceCulture);
            }
        }

        public static string MVMainMenuItemFile {
            get {
                return ResourceManager.GetString("MVMainMenuItemFile", _resourceCulture);
            }
        }

        public static string MVMainMenuItemHelp {
            get {
                return ResourceManager.GetString("MVMainMenuItemHelp", _resourceCulture);
            }
        }

        public static string MVMainMenuItemLoadVideo {
            get {
                return ResourceManager.GetString("MVMainMenuItemLoadVideo", _resourceCulture);
            }
        }

        public static string MVMainMenuItemPreference {
            get {
                return ResourceManager.GetString("MVMainMenuItemPreference", _resourceCulture);
            }
        }

        public static string MessageCorruptedVideoAlert {
            get {
                return ResourceManager.GetString("MessageCorruptedVideoAlert", _resourceCulture);
            }
        }

        public static string MessageCropNotPossible {
            get {
                return ResourceManager.GetString("MessageCropNotPossible", _resourceCulture);
            }
        }

        public static string MessageFailedRenameClip {
            get {
                return ResourceManager.GetString("MessageFailedRenameClip", _resourceCulture);
            }
        }

        public static string MessageFileNameAlreadyExists {
            get {
                return ResourceManager.GetString("MessageFileNameAlreadyExists", _resourceCulture);
            }
        }

        public static string MessageFileNameBlankError {
            get {
                return ResourceManager.GetString("MessageFileNameBlankError", _resourceCulture);
            }
        }

        public static string MessageFileNameIllegalCharacter {
            get {
                return ResourceManager.GetString("MessageFileNameIllegalCharacter", _resourceCulture);
            }
        }

        public static string MessageFormatUnsupported {
            get {
                return ResourceManager.GetString("MessageFormatUnsupported", _resourceCulture);
            }
        }

        public static string MessageInitRevealLauncherFailed {
            get {
                return ResourceManager.GetString("MessageInitRevealLauncherFailed", _resourceCulture);
            }
        }

        public static string MessageLoadRevealFailed {
            get {
                return ResourceManager.GetString("MessageLoadRevealFailed", _resourceCulture);
            }
        }

        public static string MessageLoadVideoFailed {
            get {
                return ResourceManager.GetString("MessageLoadVideoFailed", _resourceCulture);
            }
        }

        public static string MessageTrimFailed {
            get {
                return ResourceManager.GetString("MessageTrimFailed", _resourceCulture);
            }
        }

        public static string MessageUnsupportedAudioFormat {
            get {
                return ResourceManager.GetString("MessageUnsupportedAudioFormat", _resourceCulture);
            }
        }

        public static string MessageUnsupportedVideo {
            get {
                return ResourceManager.GetString("MessageUnsupportedVideo", _resourceCulture);
            }
        }

        public static string MessageWriteProjectFileFailed {
            get {
                return ResourceManager.GetString("MessageWriteProjectFileFailed", _resourceCulture);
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

        public static string NotEnoughFreeSpaceStr {
            get {
                return ResourceManager.GetString("NotEnoughFreeSpaceStr", _resourceCulture);
            }
        }

        public static string OnlineHelpMenuText {
            get {
                return ResourceManager.GetString("OnlineHelpMenuText", _resourceCulture);
            }
        }

        public static string OutputFolderMissingMessage {
            get {
                return ResourceManager.GetString("OutputFolderMissingMessage", _resourceCulture);
            }
        }

        public static string Resize1080pText {
            get {
                return ResourceManager.GetString("Resize1080pText", _resourceCulture);
            }
        }

        public static string Resize480pText {
            get {
                return ResourceManager.GetString("Resize480pText", _resourceCulture);
            }
        }

        public static string Resize576pText {
            get {
                return ResourceManager.GetString("Resize576pText", _resourceCulture);
            }
        }

        public static string Resize720pText {
            get {
                return ResourceManager.GetString("Resize720pText", _resourceCulture);
            }
        }

        public static string ResizeVideoText {
            get {
                return ResourceManager.GetString("ResizeVideoText", _resourceCulture);
            }
        }

        public static string SourVideoMissingMessage {
            get {
                return ResourceManager.GetString("SourVideoMissingMessage", _resourceCulture);
            }
        }

        public static string TextCropWait {
            get {
                return ResourceManager.GetString("TextCropWait", _resourceCulture);
            }
        }

        public static string TextFlipWait {
            get {
                return ResourceManager.GetString("TextFlipWait", _resourceCulture);
            }
        }

        public static string TextIFrameGrabWait {
            get {
                return ResourceManager.GetString("TextIFrameGrabWait", _resourceCulture);
            }
        }

        public static string TextPleaseWait {
            get {
                return ResourceManager.GetString("TextPleaseWait", _resourceCulture);
            }
        }

        public static string TextResizeWait {
            get {
                return ResourceManager.GetString("TextResizeWait", _resourceCulture);
            }
        }

        public static string TextTrimWait {
            get {
                return ResourceManager.GetString("TextTrimWait", _resourceCulture);
            }
        }

        public static string TooltipMainUIFacebookBtn {
            get {
                return ResourceManager.GetString("TooltipMainUIFacebookBtn", _resourceCulture);
            }
        }

        public static string TooltipMainUIShwupBtn {
            get {
                return ResourceManager.GetString("TooltipMainUIShwupBtn", _resourceCulture);
            }
        }

        public static string TooltipMainUIYoutubeBtn {
            get {
                return ResourceManager.GetString("TooltipMainUIYoutubeBtn", _resourceCulture);
            }
        }

        public static string FailedCreateOutputFolderMsgFormat(object arg0) {
            return string.Format(_resourceCulture, FailedCreateOutputFolderMsg, arg0);
        }

        public static string MessageFileNameIllegalCharacterFormat(object arg0) {
            return string.Format(_resourceCulture, MessageFileNameIllegalCharacter, arg0);
        }

        public static string MessageWriteProjectFileFailedFormat(object arg0) {
            return string.Format(_resourceCulture, MessageWriteProjectFileFailed, arg0);
        }

        public static string NotEnoughFreeSpaceStrFormat(object arg0) {
            return string.Format(_resourceCulture, NotEnoughFreeSpaceStr, arg0);
        }
    }
}
