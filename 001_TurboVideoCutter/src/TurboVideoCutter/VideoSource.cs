/*
 * Holds one queued clip: the source video, an output path, a thumbnail, a title and the in and out
 * points in seconds. Only Title and ThumbPath raise PropertyChanged, so a bound list refreshes
 * just those two. VideoDuration derives its text from the in and out points through
 * MainWindow.ConvertDurationToText.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace VideoTrimWpf
{
    public enum MV_PREVIEW_STATE
    {
        NULL = 0,
        STOPPED,
        PAUSED,
        PLAYING
    }

    // A video and the clip marked in it (in and out points in seconds), as the queue shows it.
    public class VideoSource : INotifyPropertyChanged
    {
        private string m_sTitle;
        private string m_sThumbPath = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public VideoSource(string sVideoFilePath)
        {
            VideoFilePath = sVideoFilePath;
            // The output path stays empty until something sets it.
            OutputFilePath = "";
            // For example, "C:\clips\holiday.mp4" gives the title "holiday".
            m_sTitle = Path.GetFileNameWithoutExtension(sVideoFilePath);
        }

        public VideoSource(VideoSource vs)
        {
            // The copy assigns the backing fields directly, so building it raises no
            // PropertyChanged events.
            VideoFilePath = vs.VideoFilePath;
            OutputFilePath = vs.OutputFilePath;
            m_sThumbPath = vs.ThumbPath;
            m_sTitle = vs.Title;
            InPointSeconds = vs.InPointSeconds;
            OutPointSeconds = vs.OutPointSeconds;
            TsTotalSourceSeconds = vs.TsTotalSourceSeconds;
        }

        public string VideoFilePath { get; set; }
        public string OutputFilePath { get; set; }
        public double InPointSeconds { get; set; }
        public double OutPointSeconds { get; set; }
        public double TsTotalSourceSeconds { get; set; }

        public string Title
        {
            get { return m_sTitle; }
            set
            {
                m_sTitle = value;
                OnPropertyChanged("Title");
            }
        }

        public string ThumbPath
        {
            get { return m_sThumbPath; }
            set
            {
                m_sThumbPath = value;
                OnPropertyChanged("ThumbPath");
            }
        }

        // The length of the clip as text
        public string VideoDuration
        {
            // Computed on each read, so it follows the current in and out points.
            get { return MainWindow.ConvertDurationToText(GetOutputLength()); }
        }

        // The length of the clip in seconds
        public double GetOutputLength()
        {
            // No clamping is done here. For example, in 12.5 and out 40 give 27.5, and an out
            // point before the in point gives a negative length.
            return OutPointSeconds - InPointSeconds;
        }

        protected void OnPropertyChanged(string sName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(sName));
            }
        }
    }

    // The queue of saved clips
    public class videoSourceList : ObservableCollection<VideoSource>
    {
    }
}
