/*
 * Lets a user open one or more video files, mark time ranges on each one on a custom timeline bar,
 * and join every marked range into a single output file. The bar is the child list of
 * RangeSliderContainer, rebuilt as a row of plain RepeatButton spacers, green RepeatButtons for
 * trim items, and narrow Thumbs. Pixel positions and seconds are converted with x *
 * _curVideoTotalSeconds / ActualWidth. Items for the current video live in _arTrimItems and are
 * copied into that file's TrimInfo when the user switches video or starts the join. A 200 ms timer
 * moves the playhead while the video plays, and a second timer fills a thumbnail strip one image
 * per tick. SetVideoPaths must run before the window loads, because loading reads the TrimInfo at
 * m_nCurVideoIndex.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Toolbox;
using System.Collections;
using System.IO;



namespace VideoTrimWpf
{
    /// <summary>
    /// Interaction logic for PlayerWindow.xaml
    /// </summary>

    public partial class PlayerWindow : System.Windows.Window
    {
        /// <summary>
        /// Appends one TrimInfo per path and does not clear the list first, so a second call adds
        /// to the files already held; ReloadVideoFile clears the list before calling it. Previous
        /// starts disabled because browsing always begins at index 0, and Next is disabled when
        /// there is only one file to move to.
        /// </summary>
        public void SetVideoPaths(string[] videoFilePaths)
        {
            for (int i = 0; i < videoFilePaths.GetLength(0); i++)
            {
                TrimInfo info = new TrimInfo();
                info.sFilePath = videoFilePaths[i];
                _arTrimFilesInfo.Add(info);
            }
            btnPrevVideo.IsEnabled = false;
            if (_arTrimFilesInfo.Count < 2)
            {
                btnNextVideo.IsEnabled = false;
            }
        }
        /// <summary>
        /// MAX_IMAGES caps how many thumbnail slots GenerateIndexList picks; IMAGE_WIDTH and
        /// IMAGE_HEIGHT size the placeholder icons; TRIM_ITEM_SECONDS is the length, in seconds, of
        /// a new trim item, turned into pixels once the media opens.
        /// </summary>
        const int MAX_IMAGES = 8;
        const int IMAGE_WIDTH = 80;
        const int IMAGE_HEIGHT = 45;
        const double TRIM_ITEM_SECONDS = 10;

        /// <summary>
        /// Holds the thumbnail image paths used by the thumbnail strip, which is a separate list
        /// from the video paths given to SetVideoPaths.
        /// </summary>
        public void SetFilePath(string[] filePaths)
        {
            _filePaths = filePaths;
        }

        private System.Windows.Threading.DispatcherTimer _timerAddIcons;
        private System.Windows.Threading.DispatcherTimer _timerPlayer;
        /// <summary>
        /// For each thumbnail slot, the index into _filePaths of the image shown there.
        /// </summary>
        private System.Collections.ArrayList _arIconsIndex = new System.Collections.ArrayList();
        /// <summary>
        /// Slot numbers already filled by the thumbnail timer, used by IsIconDisplayed to avoid
        /// filling a slot twice.
        /// </summary>
        private System.Collections.ArrayList _arIndexDisplayed = new System.Collections.ArrayList();
        /// <summary>
        /// One TrimInfo per video, in the order given to SetVideoPaths; m_nCurVideoIndex points
        /// into it.
        /// </summary>
        private System.Collections.ArrayList _arTrimFilesInfo = new System.Collections.ArrayList();
        /// <summary>
        /// Trim items of the current video only, kept ordered by pixel start and without overlaps
        /// by AddTrimItem(TrimItem).
        /// </summary>
        private System.Collections.ArrayList _arTrimItems = new System.Collections.ArrayList();
        private bool _isSeekbarDragging = false;
        /// <summary>
        /// Number of thumbnail timer ticks handled so far, passed to GetDisplayIdx as the ordinal
        /// of the next slot to fill.
        /// </summary>
        private int _idx;
        private string[] _filePaths;
        private int m_nCurVideoIndex;
        /// <summary>
        /// Index in _arTrimItems of the item that currently carries resize thumbs; set when the bar
        /// is rebuilt in AddTrimItem.
        /// </summary>
        private int _curTrimItemIdx = -1;
        /// <summary>
        /// Child index in RangeSliderContainer of the playhead thumb; every rebuild in
        /// MoveDragThumb sets it again.
        /// </summary>
        private int _curNavigateThumbIdx = -1;
        /// <summary>
        /// Pixel width of a newly added trim item; it keeps this starting value only until
        /// MediaOpened works it out from TRIM_ITEM_SECONDS.
        /// </summary>
        private double m_nTrimItemDefaultWidth = 10.0f;
        /// <summary>
        /// Width in pixels of every thumb placed on the bar; the layout code subtracts it so thumbs
        /// and spacers add up to the bar width.
        /// </summary>
        private int m_nThumbDefaultWidth = 3;
        /// <summary>
        /// Child index of the green button of the selected item; its resize thumbs sit at ±1 and
        /// the spacers beside them at ±2, which the resize drag handlers rely on.
        /// </summary>
        private int _btnItemIdx = -1;

        public PlayerWindow()
        {
            InitializeComponent();
            // The preview slider, thumbnail grid, in/out buttons and host preview control start
            // hidden; only the bar and the media element are used on start.
            this.btnTrim.Content = "Trim & Join";
            this.gridThumbnails.Visibility = System.Windows.Visibility.Collapsed;
            this.sldrPreview.Visibility = System.Windows.Visibility.Collapsed;
            this.btnInPoint.Visibility = System.Windows.Visibility.Collapsed;
            this.btnOutPoint.Visibility = System.Windows.Visibility.Collapsed;
            this.ctrlhostHXPreview.Visibility = System.Windows.Visibility.Collapsed;

            // The video is loaded in Loaded rather than here so the window's controls have been
            // laid out before the media opens and MediaOpened reads the bar's ActualWidth.
            Loaded += PlayerWindow_Loaded;

            // Playback timer; runs only while playing and drives _timerPlayer_Tick, which syncs
            // the slider and playhead five times a second.
            _timerPlayer = new System.Windows.Threading.DispatcherTimer();
            _timerPlayer.Interval = TimeSpan.FromMilliseconds(200);
            _timerPlayer.Tick += _timerPlayer_Tick;
            m_nCurVideoIndex = 0;
            _arTrimItems.Clear();

            // The two fixed edge thumbs create new trim items when released: the left one measures
            // from the bar's left end, the right one from its right end.
            this.PART_LeftThumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(PART_LeftThumb_DragStarted);
            this.PART_LeftThumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(PART_LeftThumb_DragCompleted);
            this.PART_LeftThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(PART_LeftThumb_DragDelta);
            this.PART_RightThumb.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(PART_RightThumb_DragDelta);
            this.PART_RightThumb.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(PART_RightThumb_DragStarted);
            this.PART_RightThumb.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(PART_RightThumb_DragCompleted);

            this.PART_LeftThumb.Style = FindResource("LeftThumbStyle") as System.Windows.Style;
            this.PART_RightThumb.Style = FindResource("RightThumbStyle") as System.Windows.Style;
        }

        /// <summary>
        /// True while any thumb on the bar is being dragged; the playback tick skips rebuilding the
        /// bar while it is set so the dragged thumb is not replaced mid-drag.
        /// </summary>
        bool m_bIsThumbDragging = false;

        /// <summary>
        /// Handles release of the right edge thumb by adding a default-width item that ends where
        /// the drag stopped, then seeking the video to that item's start.
        /// </summary>
        private void PART_RightThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

            m_bIsThumbDragging = false;
            double hChange = e.HorizontalChange;


            // Dragging left gives a negative change, so it is negated into a distance from the
            // right end; a rightward or zero drag, or one as long as the whole bar, adds nothing.
            hChange *= -1;
            if(hChange > 0 && hChange < this.RangeSliderContainer.ActualWidth)
            {
                // The item ends hChange pixels before the right end. Example: bar 800, drag 200
                // left, default width 20 gives start 580 and an item from 580 to 600.
                double start = this.RangeSliderContainer.ActualWidth - hChange - m_nTrimItemDefaultWidth;
                if(start >= 0)
                {
                    AddTrimItem(start, m_nTrimItemDefaultWidth);
                }
                else
                {
                    // Near the left end the item is cut at 0 instead of sliding: bar 800, drag
                    // 790, width 20 gives start -10, so the item becomes 0 to 10.
                    double length = start + m_nTrimItemDefaultWidth;
                    if(length > 0)
                    {
                        start = 0;
                        AddTrimItem(start, length);    
                    }
                }
                // Converts the item start to seconds, e.g. 580 px on an 800 px bar of a 400 s
                // video is 290 s.
                double posSecond = start * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                // The Play, set Position, Play, Pause sequence seeks the player and leaves it
                // paused at the new position.
                mediaElementVideo.Play();
                mediaElementVideo.Position = TimeSpan.FromSeconds(posSecond);
                mediaElementVideo.Play();
                mediaElementVideo.Pause();
            }
        }

        /// <summary>
        /// Handles release of the left edge thumb: the rightward distance dragged is taken as the
        /// start pixel of a new default-width item, and the video seeks there. Example: 200 px on
        /// an 800 px bar of a 400 s video adds an item starting at 100 s.
        /// </summary>
        private void PART_LeftThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

            m_bIsThumbDragging = false;
            double hChange = e.HorizontalChange;
            if(hChange > 0 && hChange < this.RangeSliderContainer.ActualWidth)
            {
                AddTrimItem(hChange, m_nTrimItemDefaultWidth);
                double posSecond = hChange * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                mediaElementVideo.Play();
                mediaElementVideo.Position = TimeSpan.FromSeconds(posSecond);
                mediaElementVideo.Play();
                mediaElementVideo.Pause();                
            }
        }

        /// <summary>
        /// Starting any edge drag stops playback, resets the button label to Play and stops the
        /// timer, so the playhead does not move while a new item is placed.
        /// </summary>
        private void PART_RightThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_bIsThumbDragging = true;
            if (_arTrimFilesInfo.Count > 0)
            {
                mediaElementVideo.Stop();
                btnHXPlay.Content = "Play";
                _timerPlayer.Stop();
            }
        }

        private void PART_LeftThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_bIsThumbDragging = true;
            if (_arTrimFilesInfo.Count > 0)
            {
                mediaElementVideo.Stop();
                btnHXPlay.Content = "Play";
                _timerPlayer.Stop();
            }
        }

        /// <summary>
        /// The right thumb sits at the bar's right end, so adding the bar width turns its negative
        /// change into an absolute pixel: 800 + (-150) = 650.
        /// </summary>
        private void PART_RightThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double posPixel = e.HorizontalChange + this.RangeSliderContainer.ActualWidth;
            MoveDragThumb(posPixel);
        }

        /// <summary>
        /// The left thumb sits at pixel 0, so its change already is the absolute playhead position.
        /// </summary>
        private void PART_LeftThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            MoveDragThumb(e.HorizontalChange);
        }

        /// <summary>
        /// Rebuilds every child of the bar to show the playhead at posPixel, laying out trim items
        /// in order with grey spacers between them. nAccuWidth is the running right edge of what
        /// has been added; each new child's width is measured from it so the row adds up to the bar
        /// width. Positions outside the bar are ignored. The rebuild drops the resize thumbs that
        /// AddTrimItem placed.
        /// </summary>
        private void MoveDragThumb(double posPixel)
        {
            if(posPixel < 0 || posPixel > this.RangeSliderContainer.ActualWidth)
            {
                return;
            }
            RangeSliderContainer.Children.Clear();

            double nAccuWidth = 0;

            // With no items the bar is spacer, thumb, spacer. Example: width 800, pos 100, thumb 3
            // gives widths 97, 3 and 700.
            if (_arTrimItems.Count == 0)
            {
                if (posPixel > m_nThumbDefaultWidth)
                {
                    System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnPreTrim.Width = posPixel - m_nThumbDefaultWidth;
                    nAccuWidth += btnPreTrim.Width;
                    RangeSliderContainer.Children.Add(btnPreTrim);
                }
                System.Windows.Controls.Primitives.Thumb thumbNavigate = new System.Windows.Controls.Primitives.Thumb();

                thumbNavigate.Width = m_nThumbDefaultWidth;
                nAccuWidth += thumbNavigate.Width;
                thumbNavigate.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbNavigate_DragStarted);
                thumbNavigate.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbNavigate_DragDelta);
                thumbNavigate.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbNavigate_DragCompleted);

                _curNavigateThumbIdx = RangeSliderContainer.Children.Count;
                RangeSliderContainer.Children.Add(thumbNavigate);
                double nMargin = RangeSliderContainer.ActualWidth - nAccuWidth;
                if (nMargin > 0)
                {
                    System.Windows.Controls.Primitives.RepeatButton btnPostTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnPostTrim.Width = nMargin;
                    RangeSliderContainer.Children.Add(btnPostTrim);

                }
                return;
            }

            // Finds idx, the first item whose end is at or past posPixel. isInItem becomes true
            // when posPixel lies within that item's start and end; it stays false when posPixel is
            // in the gap before it, and idx equals Count when posPixel is past every item.
            int idx = 0;
            bool isInItem = false;

            while (idx < _arTrimItems.Count)
            {
                if (posPixel > (_arTrimItems[idx] as TrimItem).m_nUIEnd)
                {
                    idx++;
                    continue;
                }
                else if (posPixel == (_arTrimItems[idx] as TrimItem).m_nUIEnd)
                {
                    isInItem = true;
                    break;
                }
                else if (posPixel > (_arTrimItems[idx] as TrimItem).m_nUIStart)
                {
                    isInItem = true;
                    break;
                }
                else if (posPixel == (_arTrimItems[idx] as TrimItem).m_nUIStart)
                {
                    isInItem = true;
                    break;
                }
                break;
            }

            // Items before and after idx are drawn as spacer plus full green block; the item at
            // idx is drawn split around the playhead.
            for (int i = 0; i < _arTrimItems.Count; i++)
            {
                TrimItem item = _arTrimItems[i] as TrimItem;
                if (item == null)
                {
                    continue;
                }
                if (i == idx)
                {
                    // Playhead inside the item: the green block is split in two around the thumb.
                    // Example: earlier items end at 150, item 200 to 300, pos 250: spacer 50
                    // reaches 200, green 47 reaches 247, thumb reaches 250, right green 50 reaches
                    // 300.
                    if (isInItem)
                    {
                        System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                        double btnPreWidth = item.m_nUIStart - nAccuWidth;//5, thumb - width
                        if (btnPreWidth < 0)
                        {
                            btnPreWidth = 0;
                        }
                        btnPreTrim.Width = btnPreWidth;
                        nAccuWidth += btnPreTrim.Width;
                        RangeSliderContainer.Children.Add(btnPreTrim);

                        if (posPixel > (nAccuWidth + m_nThumbDefaultWidth))
                        {
                            System.Windows.Controls.Primitives.RepeatButton rpbtnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                            double rpbWidth = posPixel - nAccuWidth - m_nThumbDefaultWidth;
                            if (rpbWidth < 0) rpbWidth = 0;
                            rpbtnTrim.Width = rpbWidth;
                            rpbtnTrim.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                            nAccuWidth += rpbtnTrim.Width;
                            RangeSliderContainer.Children.Add(rpbtnTrim);
                        }

                        System.Windows.Controls.Primitives.Thumb thumbNavigate = new System.Windows.Controls.Primitives.Thumb();
                        thumbNavigate.Width = m_nThumbDefaultWidth;
                        nAccuWidth += thumbNavigate.Width;
                        thumbNavigate.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbNavigate_DragStarted);
                        thumbNavigate.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbNavigate_DragDelta);
                        thumbNavigate.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbNavigate_DragCompleted);
                        _curNavigateThumbIdx = RangeSliderContainer.Children.Count;
                        RangeSliderContainer.Children.Add(thumbNavigate);
                        double rightWidth = item.m_nUIEnd - nAccuWidth;
                        if (rightWidth > 0)
                        {
                            System.Windows.Controls.Primitives.RepeatButton rpbtnTrimRight = new System.Windows.Controls.Primitives.RepeatButton();
                            rpbtnTrimRight.Width = rightWidth;
                            nAccuWidth += rpbtnTrimRight.Width;
                            rpbtnTrimRight.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                            RangeSliderContainer.Children.Add(rpbtnTrimRight);
                        }
                    }
                    else
                    {
                        // Playhead in the gap before this item: spacer up to posPixel, then the
                        // thumb, then a spacer up to the item start, then the whole green item.
                        if (posPixel > (nAccuWidth + m_nThumbDefaultWidth))
                        {
                            System.Windows.Controls.Primitives.RepeatButton rpbtnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                            double rpbWidth = posPixel - nAccuWidth;
                            if (rpbWidth < 0)
                                rpbWidth = 0;
                            rpbtnTrim.Width = rpbWidth;
                            nAccuWidth += rpbtnTrim.Width;
                            RangeSliderContainer.Children.Add(rpbtnTrim);
                        }
                        System.Windows.Controls.Primitives.Thumb thumbNavigate = new System.Windows.Controls.Primitives.Thumb();
                        thumbNavigate.Width = m_nThumbDefaultWidth;
                        nAccuWidth += thumbNavigate.Width;
                        thumbNavigate.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbNavigate_DragStarted);
                        thumbNavigate.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbNavigate_DragDelta);
                        thumbNavigate.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbNavigate_DragCompleted);
                        _curNavigateThumbIdx = RangeSliderContainer.Children.Count;
                        RangeSliderContainer.Children.Add(thumbNavigate);
                        double btnPreWidth = item.m_nUIStart - nAccuWidth;//5, thumb - width
                        if (btnPreWidth > 0)
                        {
                            System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                            btnPreTrim.Width = btnPreWidth;
                            nAccuWidth += btnPreTrim.Width;
                            RangeSliderContainer.Children.Add(btnPreTrim);
                        }

                        System.Windows.Controls.Primitives.RepeatButton btnAfterTrim = new System.Windows.Controls.Primitives.RepeatButton();
                        btnAfterTrim.Width = item.m_nUIEnd - nAccuWidth;
                        btnAfterTrim.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                        nAccuWidth += btnAfterTrim.Width;
                        RangeSliderContainer.Children.Add(btnAfterTrim);
                    }
                }
                else
                {
                    // An item not touched by the playhead: spacer from the current edge to its
                    // start, clamped at 0, then a green block its full width.
                    System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    double btnPreWidth = item.m_nUIStart - nAccuWidth;//5, thumb - width
                    if (btnPreWidth < 0)
                    {
                        btnPreWidth = 0;
                    }
                    btnPreTrim.Width = btnPreWidth;
                    nAccuWidth += btnPreTrim.Width;
                    RangeSliderContainer.Children.Add(btnPreTrim);

                    System.Windows.Controls.Primitives.RepeatButton btnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnTrim.Width = item.m_nUIEnd - item.m_nUIStart;
                    btnTrim.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                    nAccuWidth += btnTrim.Width;
                    RangeSliderContainer.Children.Add(btnTrim);
                }
            }

            // Playhead past every item: spacer, thumb, and a trailing spacer for whatever width is
            // left.
            if (idx == _arTrimItems.Count)
            {
                if (posPixel > (nAccuWidth + m_nThumbDefaultWidth))
                {
                    System.Windows.Controls.Primitives.RepeatButton rpbtnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    double rpbWidth = posPixel - nAccuWidth - m_nThumbDefaultWidth;

                    if (rpbWidth < 0) rpbWidth = 0;
                    rpbtnTrim.Width = rpbWidth;
                    nAccuWidth += rpbtnTrim.Width;
                    RangeSliderContainer.Children.Add(rpbtnTrim);
                }
                System.Windows.Controls.Primitives.Thumb thumbNavigate = new System.Windows.Controls.Primitives.Thumb();
                thumbNavigate.Width = m_nThumbDefaultWidth;
                nAccuWidth += thumbNavigate.Width;
                thumbNavigate.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbNavigate_DragStarted);
                thumbNavigate.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbNavigate_DragDelta);
                thumbNavigate.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbNavigate_DragCompleted);
                _curNavigateThumbIdx = RangeSliderContainer.Children.Count;
                RangeSliderContainer.Children.Add(thumbNavigate);
                if (this.RangeSliderContainer.ActualWidth > nAccuWidth)
                {
                    System.Windows.Controls.Primitives.RepeatButton btnPostTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnPostTrim.Width = this.RangeSliderContainer.ActualWidth - nAccuWidth;
                    RangeSliderContainer.Children.Add(btnPostTrim);
                }
                return;
            }
            else
            {
                // Otherwise the playhead was drawn inside the loop and only the trailing spacer is
                // left to add.
                double postWidth = this.RangeSliderContainer.ActualWidth - nAccuWidth;//5, thumb - width
                if (postWidth > 0)
                {
                    System.Windows.Controls.Primitives.RepeatButton btnPostTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnPostTrim.Width = postWidth;
                    RangeSliderContainer.Children.Add(btnPostTrim);
                }
            }
        }

        private void thumbNavigate_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_bIsThumbDragging = true;
        }

        /// <summary>
        /// Moves the playhead by moving width between its neighbours instead of rebuilding: a left
        /// drag shrinks the child before it and grows the one after it, a right drag does the
        /// reverse. Example: spacers 97 and 700 with a drag of -10 become 87 and 710. Only
        /// RepeatButton neighbours are changed.
        /// </summary>
        private void thumbNavigate_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (e.HorizontalChange < 0)
            {
                double hChange = e.HorizontalChange * -1;
                if (_curNavigateThumbIdx > 0)
                {
                    System.Windows.Controls.Primitives.RepeatButton rpbPre = RangeSliderContainer.Children[_curNavigateThumbIdx - 1] as System.Windows.Controls.Primitives.RepeatButton;
                    if (rpbPre != null)
                    {
                        if (rpbPre.Width > hChange)
                        {
                            rpbPre.Width -= hChange;
                            if (_curNavigateThumbIdx < RangeSliderContainer.Children.Count - 1)
                            {
                                System.Windows.Controls.Primitives.RepeatButton rpbEnd = RangeSliderContainer.Children[_curNavigateThumbIdx + 1] as System.Windows.Controls.Primitives.RepeatButton;
                                if (rpbEnd != null)
                                {
                                    rpbEnd.Width += hChange;
                                }
                            }
                        }
                        else if (_curNavigateThumbIdx >= 0 && _curNavigateThumbIdx < RangeSliderContainer.Children.Count)
                        {
                            System.Windows.Controls.Primitives.Thumb thumbNavigate = RangeSliderContainer.Children[_curNavigateThumbIdx] as System.Windows.Controls.Primitives.Thumb;
                            if (thumbNavigate != null)
                            {
                                System.Windows.Media.GeneralTransform transform = thumbNavigate.TransformToVisual(RangeSliderContainer);
                                System.Windows.Point offset = transform.Transform(new System.Windows.Point(0, 0));
                                MoveDragThumb(offset.X);
                            }
                        }
                    }
                }
            }
            else if (e.HorizontalChange > 0)
            {
                double hChange = e.HorizontalChange;
                if (_curNavigateThumbIdx < RangeSliderContainer.Children.Count - 1)
                {
                    System.Windows.Controls.Primitives.RepeatButton rpbEnd = RangeSliderContainer.Children[_curNavigateThumbIdx + 1] as System.Windows.Controls.Primitives.RepeatButton;
                    if (rpbEnd != null)
                    {
                        if (rpbEnd.Width > hChange)
                        {
                            rpbEnd.Width -= hChange;
                            if (_curNavigateThumbIdx > 0)
                            {
                                System.Windows.Controls.Primitives.RepeatButton rpbPre = RangeSliderContainer.Children[_curNavigateThumbIdx - 1] as System.Windows.Controls.Primitives.RepeatButton;
                                if (rpbPre != null)
                                {
                                    rpbPre.Width += hChange;
                                }
                            }
                        }
                        else if (_curNavigateThumbIdx >= 0 && _curNavigateThumbIdx < RangeSliderContainer.Children.Count)
                        {
                            System.Windows.Controls.Primitives.Thumb thumbNavigate = RangeSliderContainer.Children[_curNavigateThumbIdx] as System.Windows.Controls.Primitives.Thumb;
                            if (thumbNavigate != null)
                            {
                                System.Windows.Media.GeneralTransform transform = thumbNavigate.TransformToVisual(RangeSliderContainer);
                                System.Windows.Point offset = transform.Transform(new System.Windows.Point(0, 0));
                                MoveDragThumb(offset.X);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeks the video to where the playhead was dropped: x 200 on an 800 px bar of a 400 s
        /// video gives 100 s.
        /// </summary>
        private void thumbNavigate_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            m_bIsThumbDragging = false;

            System.Windows.Controls.Primitives.Thumb thumbNavigate = RangeSliderContainer.Children[_curNavigateThumbIdx] as System.Windows.Controls.Primitives.Thumb;
            if (thumbNavigate != null)
            {
                System.Windows.Media.GeneralTransform transform = thumbNavigate.TransformToVisual(RangeSliderContainer);
                System.Windows.Point offset = transform.Transform(new System.Windows.Point(0, 0));
                double posSecond = offset.X * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                mediaElementVideo.Position = TimeSpan.FromSeconds(posSecond);
            }
        }

        /// <summary>
        /// Adds or extends a trim item from pixel start and length, then rebuilds the bar so the
        /// item starting at start gets a left and right resize thumb. When IsInExistingItem reports
        /// an overlap, no new item is made; after a Yes, start becomes the merged item's start,
        /// after a No it becomes 0, so only an item starting at pixel 0 gets resize thumbs.
        /// </summary>
        void AddTrimItem(double start, double length)
        {
            double newStart;
            if (IsInExistingItem(start, length, out newStart))
            {
                start = newStart;
            }
            else
            {
                TrimItem item = new TrimItem();
                item.m_nUIStart = start;

                // The end is clipped to the bar width so an item added near the right end never
                // reaches past the bar.
                double end = start + length;
                if (end > this.RangeSliderContainer.ActualWidth)
                {
                    end = this.RangeSliderContainer.ActualWidth;
                }

                item.m_nUIEnd = end;

                // The item records the path of the video shown now, so items from several files
                // can later be joined in order.
                TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
                if (info != null)
                {
                    item.m_sFilePath = info.sFilePath;
                }

                // Pixel to seconds: start 200 and end 220 on an 800 px bar of a 400 s video give
                // 100 s and 110 s.
                item.m_nStartInSeconds = start * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                item.m_nEndInSeconds = end * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;

                // A zero-length item or one that collides with a neighbour is rejected by the list
                // insert and reported to the user.
                if (!AddTrimItem(item))
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("failed to add");
                    msgBox.ShowDialog();
                }
            }

            RangeSliderContainer.Children.Clear();
            double nAccuWidth = 0;

            int i;

            for (i = 0; i < _arTrimItems.Count; i++)
            {
                TrimItem item = _arTrimItems[i] as TrimItem;
                if (item == null)
                {
                    continue;
                }
                // The selected item is matched by exact pixel start, which is the value just
                // stored or returned from the merge.
                if (item.m_nUIStart == start)
                {
                    _curTrimItemIdx = i;
                    System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    // The spacer is shortened by the thumb width so the left resize thumb ends
                    // exactly at the item start.
                    double btnPreWidth = item.m_nUIStart - nAccuWidth - m_nThumbDefaultWidth;//5, thumb - width
                    if (btnPreWidth < 0)
                    {
                        btnPreWidth = 0;
                    }
                    btnPreTrim.Width = btnPreWidth;
                    nAccuWidth += btnPreTrim.Width;
                    RangeSliderContainer.Children.Add(btnPreTrim);

                    System.Windows.Controls.Primitives.Thumb thumbLeft = new System.Windows.Controls.Primitives.Thumb();
                    thumbLeft.Width = m_nThumbDefaultWidth;
                    thumbLeft.Background = Brushes.Black;
                    thumbLeft.Cursor =Cursors.SizeWE;
                    thumbLeft.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbLeft_DragDelta);
                    thumbLeft.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbLeft_DragStarted);
                    thumbLeft.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbLeft_DragCompleted);

                    nAccuWidth += thumbLeft.Width;
                    thumbLeft.Style = this.FindResource("LeftResizeThumbStyle") as System.Windows.Style;
                    RangeSliderContainer.Children.Add(thumbLeft);

                    System.Windows.Controls.Primitives.RepeatButton btnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnTrim.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                    // The green block ends at least one thumb width before the bar's end so the
                    // right thumb still fits: end 800 on an 800 px bar with 3 px thumbs is drawn
                    // to 797.
                    double trimLength = item.m_nUIEnd;
                    if(trimLength >= this.RangeSliderContainer.ActualWidth - m_nThumbDefaultWidth )
                    {
                        trimLength = this.RangeSliderContainer.ActualWidth - m_nThumbDefaultWidth;
                    }
                    if (trimLength < item.m_nUIStart)
                    {
                        trimLength = item.m_nUIStart;
                    }
                    btnTrim.Width = trimLength - item.m_nUIStart;

                    nAccuWidth += btnTrim.Width;
                    RangeSliderContainer.Children.Add(btnTrim);
                    // Records the green block's child index; the resize handlers find the resize
                    // thumbs at ±1 and the spacers at ±2 from it.
                    _btnItemIdx = RangeSliderContainer.Children.Count - 1;

                    System.Windows.Controls.Primitives.Thumb thumbRight = new System.Windows.Controls.Primitives.Thumb();
                    thumbRight.Width = m_nThumbDefaultWidth;
                    thumbRight.Cursor =Cursors.SizeWE;
                    thumbRight.Background = Brushes.Black;
                    thumbRight.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(thumbRight_DragDelta);
                    thumbRight.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(thumbRight_DragStarted);
                    thumbRight.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(thumbRight_DragCompleted);
                    nAccuWidth += thumbRight.Width;
                    thumbRight.Style = this.FindResource("RightResizeThumbStyle") as System.Windows.Style;

                    RangeSliderContainer.Children.Add(thumbRight);

                }
                else
                {
                    System.Windows.Controls.Primitives.RepeatButton btnPreTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    double btnPreWidth = item.m_nUIStart - nAccuWidth;//5, thumb - width
                    if (btnPreWidth < 0)
                    {
                        btnPreWidth = 0;
                    }
                    btnPreTrim.Width = btnPreWidth;
                    nAccuWidth += btnPreTrim.Width;
                    RangeSliderContainer.Children.Add(btnPreTrim);

                    System.Windows.Controls.Primitives.RepeatButton btnTrim = new System.Windows.Controls.Primitives.RepeatButton();
                    btnTrim.Background = new SolidColorBrush(System.Windows.Media.Colors.Green);
                    btnTrim.Width = item.m_nUIEnd - item.m_nUIStart;
                    nAccuWidth += btnTrim.Width;
                    RangeSliderContainer.Children.Add(btnTrim);
                }
            }

            // A trailing spacer always closes the row, with width clamped at 0 if the items
            // already fill the bar.
            System.Windows.Controls.Primitives.RepeatButton btnPost = new System.Windows.Controls.Primitives.RepeatButton();
            double postWidth = this.RangeSliderContainer.ActualWidth - nAccuWidth;//5, thumb - width
            if (postWidth < 0)
            {
                postWidth = 0;
            }
            btnPost.Width = postWidth;
            RangeSliderContainer.Children.Add(btnPost);
        }

        /// <summary>
        /// Same as the edge thumbs: a resize drag stops playback and the timer so the bar is not
        /// rebuilt under the drag.
        /// </summary>
        private void thumbRight_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_bIsThumbDragging = true;
            if (_arTrimFilesInfo.Count > 0)
            {
                mediaElementVideo.Stop();
                btnHXPlay.Content = "Play";
                _timerPlayer.Stop();
            }
        }

        private void thumbLeft_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            m_bIsThumbDragging = true;
            if (_arTrimFilesInfo.Count > 0)
            {
                mediaElementVideo.Stop();
                btnHXPlay.Content = "Play";
                _timerPlayer.Stop();
            }
        }

        /// <summary>
        /// Moves the selected item's end. A left drag moves width from the green block to the
        /// spacer at +2 and pulls the end back, never below the start; a right drag moves width
        /// from that spacer into the block and pushes the end out, capped at the bar width and the
        /// full duration. Example: item 200 to 300, drag -20: block shrinks by 20, spacer grows by
        /// 20, end becomes 280, or 140 s on an 800 px bar of a 400 s video.
        /// </summary>
        private void thumbRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double change = e.HorizontalChange;

            if (change < 0)
            {
                change *= -1;

                if (_btnItemIdx < 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item not initialized");
                    msgBox.ShowDialog();
                    return;
                }

                // The spacer at _btnItemIdx + 2 must exist before it is read.
                if (_btnItemIdx + 2 >= this.RangeSliderContainer.Children.Count)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item index out of range");
                    msgBox.ShowDialog();
                    return;
                }
                System.Windows.Controls.Primitives.RepeatButton btnPost = this.RangeSliderContainer.Children[_btnItemIdx + 2] as System.Windows.Controls.Primitives.RepeatButton;

                System.Windows.Controls.Primitives.RepeatButton btnTrim = this.RangeSliderContainer.Children[_btnItemIdx] as System.Windows.Controls.Primitives.RepeatButton;
                if (btnTrim == null)
                {
                    return;
                }
                if (btnPost == null)
                {
                    return;
                }

                    
                // The step is applied only while the block is wider than it, so the block cannot
                // reach zero or negative width.
                if (btnTrim.Width > change)
                {
                    btnTrim.Width -= change;
                    if (btnPost != null)
                    {
                        btnPost.Width += change;
                    }
                    if (_curTrimItemIdx < _arTrimItems.Count)
                    {
                        TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                        if (item != null)
                        {
                            if (item.m_nUIEnd - change > item.m_nUIStart)
                            {
                                item.m_nUIEnd -= change;
                                item.m_nEndInSeconds = item.m_nUIEnd * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                            }
                            else
                            {
                                item.m_nUIEnd = item.m_nUIStart;
                                item.m_nEndInSeconds = item.m_nStartInSeconds;
                            }
                        }
                    }
                }
            }
            else
            {
                if (_btnItemIdx < 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item not initialized");
                    msgBox.ShowDialog();
                    return;
                }

                if (_btnItemIdx + 2 >= this.RangeSliderContainer.Children.Count)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item index out of range");
                    msgBox.ShowDialog();
                    return;
                }
                System.Windows.Controls.Primitives.RepeatButton btnPost = this.RangeSliderContainer.Children[_btnItemIdx + 2] as System.Windows.Controls.Primitives.RepeatButton;
                System.Windows.Controls.Primitives.RepeatButton btnTrim = this.RangeSliderContainer.Children[_btnItemIdx] as System.Windows.Controls.Primitives.RepeatButton;
                if (btnTrim == null)
                {
                    return;
                }
                if (btnPost == null)
                {
                    return;
                }
                // Growing is allowed only while the spacer to the right still has more width than
                // the step.
                if (btnPost.Width > change)
                {
                    btnTrim.Width += change;
                    btnPost.Width -= change;
                    if (_curTrimItemIdx < _arTrimItems.Count)
                    {
                        TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                        if (item != null)
                        {
                            if (item.m_nUIEnd + change < this.RangeSliderContainer.ActualWidth)
                            {
                                item.m_nUIEnd += change;
                                item.m_nEndInSeconds = item.m_nUIEnd * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                            }
                            else
                            {
                                item.m_nUIEnd = this.RangeSliderContainer.ActualWidth;
                                item.m_nEndInSeconds = this._curVideoTotalSeconds;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selected item's start. A left drag moves width from the spacer at -2 into the
        /// green block and moves the start left, not below 0; a right drag moves width from the
        /// block to that spacer and moves the start right, not past the end. Example: item 200 to
        /// 300, drag +30 gives start 230, or 115 s on an 800 px bar of a 400 s video.
        /// </summary>
        private void thumbLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            double change = e.HorizontalChange;

            if (change < 0)
            {
                change *= -1;

                if (_btnItemIdx < 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item not initialized");
                    msgBox.ShowDialog();
                    return;
                }

                if (_btnItemIdx >= this.RangeSliderContainer.Children.Count)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item index out of range");
                    msgBox.ShowDialog();
                    return;
                }

                System.Windows.Controls.Primitives.RepeatButton btnPre = this.RangeSliderContainer.Children[_btnItemIdx - 2] as System.Windows.Controls.Primitives.RepeatButton;
                System.Windows.Controls.Primitives.RepeatButton btnTrim = this.RangeSliderContainer.Children[_btnItemIdx] as System.Windows.Controls.Primitives.RepeatButton;

                if (btnTrim == null)
                {
                    return;
                }
                if (btnPre == null)
                {
                    return;
                }
                // The step is taken only while the spacer before the item is wider than it, so the
                // item cannot grow past the previous child.
                if (btnPre.Width > change)
                {
                    btnPre.Width -= change;
                    btnTrim.Width += change;
                    if (_curTrimItemIdx < _arTrimItems.Count)
                    {
                        TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                        if (item != null)
                        {
                            if (item.m_nUIStart > change)
                            {
                                item.m_nUIStart -= change;
                                item.m_nStartInSeconds = item.m_nUIStart * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                            }
                            else
                            {
                                item.m_nUIStart = 0;
                                item.m_nStartInSeconds = 0;
                            }
                        }
                    }
                }
            }
            else
            {
                if (_btnItemIdx < 0)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item not initialized");
                    msgBox.ShowDialog();
                    return;
                }

                if (_btnItemIdx >= this.RangeSliderContainer.Children.Count - 2)
                {
                    HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Error. Trim item index out of range");
                    msgBox.ShowDialog();
                    return;
                }
                System.Windows.Controls.Primitives.RepeatButton btnPre = this.RangeSliderContainer.Children[_btnItemIdx - 2] as System.Windows.Controls.Primitives.RepeatButton;
                if (btnPre == null)
                {
                    return;
                }

                System.Windows.Controls.Primitives.RepeatButton btnTrim = this.RangeSliderContainer.Children[_btnItemIdx] as System.Windows.Controls.Primitives.RepeatButton;

                if (btnTrim == null)
                {
                    return;
                }
                if (btnTrim.Width > change)
                {
                    btnPre.Width += change;
                    btnTrim.Width -= change;
                    if (_curTrimItemIdx < _arTrimItems.Count)
                    {
                        TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                        if (item != null)
                        {
                            if (item.m_nUIEnd > item.m_nUIStart + change)
                            {
                                item.m_nUIStart += change;
                                item.m_nStartInSeconds = item.m_nUIStart * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;

                            }
                            else
                            {
                                item.m_nUIStart = item.m_nUIEnd;
                                item.m_nStartInSeconds = item.m_nEndInSeconds;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the range start to start + length touches an existing item, walking the
        /// ordered list. It returns false once the range ends before an item's start, since later
        /// items start later still, and skips items ending before the range starts. On overlap it
        /// asks the user and returns true whatever the answer, so the caller adds nothing new.
        /// </summary>
        private bool IsInExistingItem(double start, double length, out double newStart)
        {
            newStart = 0.0;
            if (_arTrimItems.Count == 0)
            {
                return false;
            }
            int idx = 0;

            for (idx = 0; idx < _arTrimItems.Count; idx++)
            {
                TrimItem item = _arTrimItems[idx] as TrimItem;
                if (item == null)
                {
                    continue;
                }
                if (start + length < item.m_nUIStart)
                {
                    return false;
                }
                else if (start > item.m_nUIEnd)
                {
                    continue;
                }
                else
                {
                    MessageBoxResult result = System.Windows.MessageBox.Show("Trim in or out point overlaps with existing trim point, do you want to extend existing trim point?", "talmedor Trimmer", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // On Yes the existing item becomes the union of both ranges: existing 200
                        // to 300 and new 280 with length 40 give 200 to 320, and its seconds are
                        // worked out again.
                        item.m_nUIStart = start < item.m_nUIStart ? start : item.m_nUIStart;
                        double end = start + length;
                        item.m_nUIEnd = end > item.m_nUIEnd ? end : item.m_nUIEnd;
                        item.m_nStartInSeconds = item.m_nUIStart * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                        item.m_nEndInSeconds = item.m_nUIEnd * _curVideoTotalSeconds / this.RangeSliderContainer.ActualWidth;
                        newStart = item.m_nUIStart;
                    }
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Inserts an item into _arTrimItems so the list stays ordered by pixel and free of
        /// overlaps, returning false when it cannot. Example with items 100–150 and 400–450: a new
        /// 200–250 passes the first item, finds 250 &lt; 400 at the second, sees the previous end
        /// 150 is before 200, and is inserted at index 1.
        /// </summary>
        private bool AddTrimItem(TrimItem item)
        {
            // Items of zero or negative width are refused before any position check.
            if (item.m_nUIEnd <= item.m_nUIStart)
            {
                return false;
            }

            if (this._arTrimItems.Count == 0)
            {
                this._arTrimItems.Add(item);
                return true;
            }

            int idx = 0;
            for (idx = 0; idx < _arTrimItems.Count; idx++)
            {
                TrimItem trimItem = _arTrimItems[idx] as TrimItem;
                if (trimItem == null)
                {
                    continue;
                }
                // The first item that starts after the new end is the insertion point; the new
                // item must also start strictly after the previous item's end, so an item that
                // only touches it is refused.
                if (item.m_nUIEnd < trimItem.m_nUIStart)
                {
                    if (idx > 0)
                    {
                        TrimItem preItem = _arTrimItems[idx - 1] as TrimItem;
                        if (preItem != null)
                        {
                            if (item.m_nUIStart <= preItem.m_nUIEnd)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    this._arTrimItems.Insert(idx, item);
                    return true;
                }
                else if (item.m_nUIEnd >= trimItem.m_nUIStart && item.m_nUIEnd <= trimItem.m_nUIEnd)
                {
                    return false;
                }
                else
                {
                    continue;
                }

            }

            // The loop has no break, so reaching here means no item starts after the new end; the
            // new item is appended only if it starts after the last item's end.
            if (idx == _arTrimItems.Count)
            {
                TrimItem trimItem = _arTrimItems[idx - 1] as TrimItem;
                if (trimItem == null)
                {
                    return false;
                }
                if (item.m_nUIStart > trimItem.m_nUIEnd)
                {
                    this._arTrimItems.Add(item);
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// After resizing, the video seeks to the edge that moved, the end here and the start in
        /// thumbLeft_DragCompleted, so the user sees the frame at the new cut.
        /// </summary>
        private void thumbRight_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            m_bIsThumbDragging = false;
            // The bounds check guards against _curTrimItemIdx pointing past the list after items
            // were swapped out when changing video.
            if (_curTrimItemIdx < _arTrimItems.Count)
            {
                double posSecond;
                TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                if (item != null)
                {
                    posSecond = item.m_nEndInSeconds;
                    mediaElementVideo.Play();
                    mediaElementVideo.Position = TimeSpan.FromSeconds(posSecond);
                    mediaElementVideo.Play();

                    mediaElementVideo.Pause();
                }
            }
        }

        private void thumbLeft_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            m_bIsThumbDragging = false;
            if (_curTrimItemIdx < _arTrimItems.Count)
            {
                double posSecond;
                TrimItem item = _arTrimItems[_curTrimItemIdx] as TrimItem;
                if (item != null)
                {
                    posSecond = item.m_nStartInSeconds;
                    mediaElementVideo.Play();
                    mediaElementVideo.Position = TimeSpan.FromSeconds(posSecond);
                    mediaElementVideo.Play();
                    mediaElementVideo.Pause();
                }
            }
        }

        /// <summary>
        /// Handlers for the preview slider's own thumb: while it is dragged the playback tick
        /// leaves the slider value alone, and on release the video seeks to the slider value, which
        /// is in seconds since its Maximum is the duration.
        /// </summary>
        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            _isSeekbarDragging = false;
            mediaElementVideo.Position = TimeSpan.FromSeconds(sldrPreview.Value);
        }

        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            _isSeekbarDragging = true;
        }

        void PlayerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadVideoPlayer();
        }

        /// <summary>
        /// Opens the current video paused. The MediaOpened handler is removed before being added so
        /// repeated calls, one per video switch, keep exactly one subscription. The TrimInfo
        /// indexer needs at least one video already set, or the ArrayList indexer throws.
        /// </summary>
        void LoadVideoPlayer()
        {
            // Scrubbing lets the paused player show the frame at each new Position, which the
            // seek-then-pause sequences depend on.
            this.mediaElementVideo.ScrubbingEnabled = true;
            mediaElementVideo.MediaOpened -= new RoutedEventHandler(mediaElementVideo_MediaOpened);
            mediaElementVideo.MediaOpened += new RoutedEventHandler(mediaElementVideo_MediaOpened);
            this.mediaElementVideo.Visibility = System.Windows.Visibility.Visible;
            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                Uri uri = new Uri(info.sFilePath);
                this.mediaElementVideo.Source = uri;
            }
            // Play then Pause makes the element open the source, which raises MediaOpened with the
            // duration, and leaves it paused.
            this.mediaElementVideo.Play();
            this.mediaElementVideo.Pause();
        }
        /// <summary>
        /// Duration of the current video in seconds; every pixel and second conversion divides or
        /// multiplies by it, and it stays 0 until the first MediaOpened.
        /// </summary>
        double _curVideoTotalSeconds;
        void mediaElementVideo_MediaOpened(object sender, RoutedEventArgs e)
        {
            System.TimeSpan videoDuration = new System.TimeSpan();
            // Streams without a known length leave the duration, default item width and slider
            // range as they were.
            if (mediaElementVideo.NaturalDuration.HasTimeSpan)
            {
                videoDuration = mediaElementVideo.NaturalDuration.TimeSpan;
                _curVideoTotalSeconds = videoDuration.TotalSeconds;
                // Default item width in pixels for TRIM_ITEM_SECONDS: an 800 px bar and a 400 s
                // video give 800 * 10 / 400 = 20 px.
                m_nTrimItemDefaultWidth = this.RangeSliderContainer.ActualWidth * TRIM_ITEM_SECONDS / _curVideoTotalSeconds;

                sldrPreview.Maximum = _curVideoTotalSeconds;
                sldrPreview.SmallChange = 1;
                // A large slider step is a tenth of the video but no more than 10 s: 400 s gives
                // 10, 50 s gives 5.
                sldrPreview.LargeChange = Math.Min(10, videoDuration.TotalSeconds / 10);
            }
        }

        /// <summary>
        /// Starts the thumbnail strip: picks which images go into which slots, fills every slot
        /// with a placeholder, then lets the timer swap in one real image per tick.
        /// </summary>
        void LoadThumbnails()
        {
            addonScrollViewer.Visibility = System.Windows.Visibility.Visible;
            _idx = 0;
            _arIndexDisplayed.Clear();
            GenerateIndexList();
            AddFakeIconitems();
            RunAddIconsTimer();
        }

        /// <summary>
        /// Creates the thumbnail timer once with a 100 ms interval; later calls stop and restart it
        /// so a new run begins from a fresh tick.
        /// </summary>
        public void RunAddIconsTimer()
        {
            if (_timerAddIcons == null)
            {
                _timerAddIcons = new System.Windows.Threading.DispatcherTimer();
                _timerAddIcons.Tick -= new EventHandler(_timerAddIcons_Tick);
                _timerAddIcons.Tick += new EventHandler(_timerAddIcons_Tick);
                _timerAddIcons.Interval = new TimeSpan(0, 0, 0, 0, 100);
            }
            else
            {
                _timerAddIcons.Stop();
            }

            _timerAddIcons.Start();
        }

        /// <summary>
        /// Each tick fills one slot in the order given by GetDisplayIdx and stops once as many
        /// ticks as there are slots have run.
        /// </summary>
        private void _timerAddIcons_Tick(object sender, EventArgs e)
        {
            if (_idx >= _arIconsIndex.Count)
            {
                _timerAddIcons.Stop();
                return;
            }
            else
            {
                int displayIdx = GetDisplayIdx(_idx);  
                _arIndexDisplayed.Add(displayIdx);
                int iconIdx = System.Convert.ToInt32(_arIconsIndex[displayIdx]);
                string sThumbPath = _filePaths[iconIdx];
                InsertImageForMVAddOnIconItem(sThumbPath, IMAGE_WIDTH, IMAGE_HEIGHT, displayIdx);
                _idx++;
            }
        }

        /// <summary>
        /// Swaps the placeholder at panel position idx for the real image; panel positions match
        /// slot numbers because AddFakeIconitems added one child per slot in order. IconIndex keeps
        /// the slot number for the click handler.
        /// </summary>
        private void InsertImageForMVAddOnIconItem(string sPath, double dImgWidth, double dImgHeight, int idx)
        {
            talmedorIcon icon = WrpPnlAddonList.Children[idx] as talmedorIcon;
            if (icon == null)
            {
                return;
            }
            BitmapImage iconSrc = new BitmapImage();
            iconSrc.BeginInit();
            iconSrc.UriSource = new System.Uri(sPath);
            icon.IconIndex = idx;
            icon.Source = iconSrc;

            iconSrc.EndInit();
            icon.MouseLeftButtonDown += new MouseButtonEventHandler(AddOnIconItem_MouseLeftButtonDown);
        }

        /// <summary>
        /// Returns the slot to fill on tick idx so the strip fills coarse to fine: first, last,
        /// middle, then quarter points, eighths and so on. For idx of 3 or more it finds the
        /// smallest power of two at least idx and takes the next odd fraction of the slot count.
        /// With 8 slots the order is 0, 7, 4, 2, 6, 1, 3, 5.
        /// </summary>
        private int GetDisplayIdx(int idx)
        {
            int displayIdx = 0;

            if (idx == 0)
            {
                //always 0
                return 0;
            }
            else if (idx == 1)
            {
                //always last one
                return _arIconsIndex.Count - 1;
            }
            else if (idx == 2)
            {
                return _arIconsIndex.Count / 2;
            }
            else
            {
                double exp = 1;
                int distance = Convert.ToInt32(Math.Pow(2, exp));
                while (distance < idx)
                {
                    exp++;
                    distance = Convert.ToInt32(Math.Pow(2, exp));
                }

                int halfDistance = Convert.ToInt32(Math.Pow(2, (exp - 1)));
                // Example with 8 slots and idx 5: distance 8, half 4, numerator 1, slot 1 * 8 / 8
                // = 1; idx 7 gives numerator 5 and slot 5.
                int numerator = (idx - halfDistance) * 2 - 1;
                displayIdx = numerator * _arIconsIndex.Count / distance;

                // When integer division lands on a slot already filled, the next free slot to the
                // right is taken; running off the end throws.
                while (IsIconDisplayed(displayIdx))
                {
                    displayIdx++;
                    if (displayIdx >= _arIconsIndex.Count)
                    {
                        throw new Exception();
                    }
                }

            }

            return displayIdx;
        }

        /// <summary>
        /// Negative slot numbers count as displayed; otherwise the filled list is searched one
        /// entry at a time.
        /// </summary>
        private bool IsIconDisplayed(int iconIdx)
        {
            if (iconIdx < 0)
            {
                return true;
            }
            for (int i = 0; i < _arIndexDisplayed.Count; i++)
            {
                if (Convert.ToInt32(_arIndexDisplayed[i]) == iconIdx)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses the image shown in each slot: with MAX_IMAGES or fewer images each gets its own
        /// slot, else images are spread evenly and the last slot always shows the last image.
        /// Example with 20 images: 0, 2, 5, 7, 10, 12, 15 and 19.
        /// </summary>
        private void GenerateIndexList()
        {
            _arIconsIndex.Clear();
            if (_filePaths == null)
            {
                return;
            }

            int nCount = _filePaths.GetLength(0);
            if (nCount <= MAX_IMAGES)
            {
                for (int i = 0; i < nCount; i++)
                {
                    _arIconsIndex.Add(i);
                }
                return;
            }

            for (int i = 0; i < MAX_IMAGES; i++)
            {
                if (i == MAX_IMAGES - 1)
                {
                    _arIconsIndex.Add(nCount - 1);
                }
                else
                {
                    int idx = i * nCount / MAX_IMAGES;
                    _arIconsIndex.Add(idx);
                }
            }
        }

        /// <summary>
        /// Adds one fixed placeholder icon per slot at full thumbnail size so the strip has its
        /// final layout before the timer loads the real images.
        /// </summary>
        private void AddFakeIconitems()
        {
            for (int i = 0; i < _arIconsIndex.Count; i++)
            {
                string file = "C:\\z-workspace\\VideoTrimWpf\\VideoTrimWpf\\thumb.jpg";
                talmedorIcon icon = new talmedorIcon();
                BitmapImage iconSrc = new BitmapImage();
                iconSrc.BeginInit();
                iconSrc.UriSource = new System.Uri(file);
                icon.Source = iconSrc;
                iconSrc.EndInit();

                icon.Height = IMAGE_HEIGHT;
                icon.Width = IMAGE_WIDTH;
                icon.Stretch = System.Windows.Media.Stretch.Fill;
                icon.Margin = new Thickness(5);
                WrpPnlAddonList.Children.Add(icon);
            }
        }

        /// <summary>
        /// Clicking a thumbnail shows more images from the gaps beside it, using the file indices
        /// in _arIconsIndex of the clicked slot and its neighbours. Images go into the panel only;
        /// _arIconsIndex and the IconIndex values already set stay as they were.
        /// </summary>
        private void AddOnIconItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            talmedorIcon selectedIcon = sender as talmedorIcon;
            if (selectedIcon == null)
            {
                return;
            }

            if (_arIconsIndex.Count <= 1)
            {
                //one item, no need to deal with
                return;
            }

            int idx = selectedIcon.IconIndex;

            int nEndDis;

            //add new icons
            if (idx == 0)
            {
                //first item. add after next
                int nextIdx = Convert.ToInt32(_arIconsIndex[idx + 1]);
                nEndDis = nextIdx - Convert.ToInt32(_arIconsIndex[idx]);
                if (nEndDis == 2)
                {
                    //only one empty space between last two items, add the unshown one
                    int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) + 1;
                    InsertNewIconToList((idx + 1), _filePaths[idxToAdd]);
                    return;
                }
                else if (nEndDis > 1)
                {
                    int nCount = nEndDis / 2;
                    if ((nEndDis % 2) != 0)
                    {
                        nCount++;
                    }
                    for (int i = 0; i < nCount; i++)
                    {
                        int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) + i + 1;
                        InsertNewIconToList((idx + 1 + i), _filePaths[idxToAdd]);
                    }

                    return;
                }
            }
            else if (idx == _arIconsIndex.Count - 1)
            {
                //last item. add before
                int beforeIdx = Convert.ToInt32(_arIconsIndex[idx - 1]);
                int nStartDis = Convert.ToInt32(_arIconsIndex[idx]) - beforeIdx;
                if (nStartDis == 2)
                {
                    //only one empty space between last two items, add the unshown one
                    int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) - 1;
                    InsertNewIconToList((idx), _filePaths[idxToAdd]);
                    return;
                }
                else if (nStartDis > 1)
                {
                    int nCount = nStartDis / 2;
                    if ((nStartDis % 2) != 0)
                    {
                        nCount++;
                    }
                    for (int i = 0; i < nCount; i++)
                    {
                        int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) - i - 1;
                        InsertNewIconToList(idx, _filePaths[idxToAdd]);
                    }

                    return;
                }
            }
            else
            {
                //in middle. add before and after
                int beforeIdx = Convert.ToInt32(_arIconsIndex[idx - 1]);
                int nStartDis = Convert.ToInt32(_arIconsIndex[idx]) - beforeIdx;
                int nBeforeNewCount = 0;
                if (nStartDis > 1)
                {
                    nBeforeNewCount = nStartDis / 2;
                    for (int i = 0; i < nBeforeNewCount; i++)
                    {
                        int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) - i - 1;
                        InsertNewIconToList(idx, _filePaths[idxToAdd]);
                    }
                }

                int afterIdx = Convert.ToInt32(_arIconsIndex[idx + 1]);
                nEndDis = afterIdx - Convert.ToInt32(_arIconsIndex[idx]);
                if (nEndDis == 2)
                {
                    //only one empty space between last two items, add the unshown one
                    int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) + 1;
                    InsertNewIconToList((idx + nBeforeNewCount + 1), _filePaths[idxToAdd]);
                    return;
                }
                else if (nEndDis > 1)
                {
                    int nCount = nEndDis / 2;
                    if ((nEndDis % 2) != 0)
                    {
                        nCount++;
                    }
                    for (int i = 0; i < nCount; i++)
                    {
                        int idxToAdd = Convert.ToInt32(_arIconsIndex[idx]) + i + 1;
                        InsertNewIconToList((idx + 1 + nBeforeNewCount + i), _filePaths[idxToAdd]);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Inserted thumbnails are 64 by 36, smaller than the placeholders.
        /// </summary>
        private void InsertNewIconToList(int idxToInsert, string sPath)
        {
            talmedorIcon newIcon = new talmedorIcon(sPath);

            BitmapImage iconSrc = new BitmapImage();
            iconSrc.BeginInit();
            iconSrc.UriSource = new System.Uri(sPath);
            newIcon.Source = iconSrc;
            iconSrc.EndInit();

            newIcon.Height = 36;
            newIcon.Width = 64;
            newIcon.Stretch = System.Windows.Media.Stretch.Fill;
            newIcon.Margin = new Thickness(5);
            WrpPnlAddonList.Children.Insert(idxToInsert, newIcon);
        }

        private void ctrlhostHXPreview_Paint(object sender, RoutedEventArgs e)
        {
            ctrlhostHXPreview.PaintBlackScreen(this);
        }

        private void sldrPreview_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

        }

        private void sldrPreview_ThumbLostCaptured(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Stores the current items in this video's TrimInfo, steps back one video, loads that
        /// video's stored items, reopens the player and rebuilds the bar with the playhead at 0.
        /// The same item objects are held in both lists, not copies.
        /// </summary>
        private void btnPrevVideo_Click(object sender, RoutedEventArgs e)
        {
            if (!this.btnNextVideo.IsEnabled)
            {
                this.btnNextVideo.IsEnabled = true;
            }

            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                info._arTrimItems.Clear();
                for (int i = 0; i < this._arTrimItems.Count; i++)
                {
                    info._arTrimItems.Add(_arTrimItems[i]);
                }
            }
            m_nCurVideoIndex--;
            if (m_nCurVideoIndex == 0)
            {
                btnPrevVideo.IsEnabled = false;
            }
            RangeSliderContainer.Children.Clear();
            _arTrimItems.Clear();
            info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                for (int i = 0; i < info._arTrimItems.Count; i++)
                {
                    _arTrimItems.Add(info._arTrimItems[i]);
                }
            }
            LoadVideoPlayer();
            MoveDragThumb(0);
        }

        /// <summary>
        /// Same as the previous-video handler but moves forward, disabling Next on reaching the
        /// last file.
        /// </summary>
        private void btnNextVideo_Click(object sender, RoutedEventArgs e)
        {
            if (!this.btnPrevVideo.IsEnabled)
            {
                this.btnPrevVideo.IsEnabled = true;
            }

            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                info._arTrimItems.Clear();
                for (int i = 0; i < this._arTrimItems.Count; i++)
                {
                    info._arTrimItems.Add(_arTrimItems[i]);
                }
            }
            m_nCurVideoIndex++;
            if (m_nCurVideoIndex == this._arTrimFilesInfo.Count - 1)
            {
                btnNextVideo.IsEnabled = false;
            }
            RangeSliderContainer.Children.Clear();
            _arTrimItems.Clear();
            info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                for (int i = 0; i < info._arTrimItems.Count; i++)
                {
                    _arTrimItems.Add(info._arTrimItems[i]);
                }
            }
            LoadVideoPlayer();
            MoveDragThumb(0);
        }

        /// <summary>
        /// Stores the whole-file in point in units of 100 ns, ten million per second, the unit
        /// TimeSpan ticks use: 12.5 s becomes 125,000,000. TrimMethod1 reads these values.
        /// </summary>
        private void btnInPoint_Click(object sender, RoutedEventArgs e)
        {
            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                info.m_uStart = (ulong)(10000000 * this.mediaElementVideo.Position.TotalSeconds);
            }
        }

        private void btnHXPlay_Click(object sender, RoutedEventArgs e)
        {
            PlayMedia();
        }

        /// <summary>
        /// The play state is read from the button's label, so every place that stops playback also
        /// sets the label back to Play; the timer runs only while playing.
        /// </summary>
        private void PlayMedia()
        {
            if (_arTrimFilesInfo.Count > 0)
            {
                if (btnHXPlay.Content.ToString() == "Play")
                {
                    btnHXPlay.Content = "Pause";
                    this.mediaElementVideo.Play();
                    _timerPlayer.Start();
                }
                else
                {
                    btnHXPlay.Content = "Play";
                    this.mediaElementVideo.Pause();
                    _timerPlayer.Stop();
                }
            }
        }

        private void btnHXStop_Click(object sender, RoutedEventArgs e)
        {
            if (_arTrimFilesInfo.Count > 0)
            {
                mediaElementVideo.Stop();
                btnHXPlay.Content = "Play";
                _timerPlayer.Stop();
            }
        }

        private void btnOutPoint_Click(object sender, RoutedEventArgs e)
        {
            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                info.m_uEnd = (ulong)(10000000 * this.mediaElementVideo.Position.TotalSeconds);
            }
        }

        private void btnTrim_Click(object sender, RoutedEventArgs e)
        {
            TrimMethod2();
        }

        /// <summary>
        /// Joins the marked ranges of every file in file order and item order. It first stores the
        /// current video's items so the list being edited is included, asks for an output path
        /// starting in the folder of the first item's file, and adds each valid item to the engine
        /// in 100 ns units. Invalid items are reported and skipped while the rest are still joined.
        /// The output file is then reopened as the only video.
        /// </summary>
        private void TrimMethod2()
        {
            if (_arTrimItems.Count <= 0)
            {
                return;
            }

            TrimInfo info = _arTrimFilesInfo[m_nCurVideoIndex] as TrimInfo;
            if (info != null)
            {
                info._arTrimItems.Clear();
                for (int i = 0; i < this._arTrimItems.Count; i++)
                {
                    info._arTrimItems.Add(_arTrimItems[i]);
                }
            }

            string sOutputPath;
            TrimItem item0 = _arTrimItems[0] as TrimItem;
            if (item0 == null)
            {
                return;
            }
            string sInitDirectory = item0.m_sFilePath;
            // Keeps the text up to and including the last backslash; with no backslash LastIndexOf
            // gives -1 and the result is an empty string.
            sInitDirectory = sInitDirectory.Substring(0, sInitDirectory.LastIndexOf("\\") + 1);
            if (!GetOutputFilePath(sInitDirectory, out sOutputPath))
            {
                return;
            }

            MVRTL.m_trimerEngine.Init();
            for (int i = 0; i < _arTrimFilesInfo.Count; i++)
            {
                TrimInfo fileInfo = _arTrimFilesInfo[i] as TrimInfo;
                if (fileInfo != null)
                {
                    for (int j = 0; j < fileInfo._arTrimItems.Count; j++)
                    {
                        TrimItem trimItem = fileInfo._arTrimItems[j] as TrimItem;
                        if (trimItem != null)
                        {
                            if (trimItem.m_nEndInSeconds <= trimItem.m_nStartInSeconds)
                            {
                                HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Invalid end and start point for video " + trimItem.m_sFilePath);
                                msgBox.ShowDialog();
                            }
                            else
                            {
                                MVRTL.m_trimerEngine.AddVideoSource(trimItem.m_sFilePath, (ulong)(trimItem.m_nStartInSeconds * 10000000), (ulong)(trimItem.m_nEndInSeconds * 10000000));
                            }
                        }
                    }
                }
            }
            // Only the Join call is timed; the reported seconds leave out the setup and the
            // release calls.
            DateTime before = DateTime.Now;
            MVRTL.m_trimerEngine.Join(sOutputPath);
            TimeSpan diff = DateTime.Now - before;
            MVRTL.m_trimerEngine.CloseJoiner();
            MVRTL.m_trimerEngine.ReleaseJoiner();
            HyperlinkMessageBox msgBox1 = new HyperlinkMessageBox("Trim completed in " + diff.TotalSeconds.ToString() + "seconds");
            msgBox1.ShowDialog();
            ReloadVideoFile(sOutputPath);
        }

        /// <summary>
        /// Replaces the video list with the joined file. The list is cleared first because
        /// SetVideoPaths appends, and with one file it also disables Next.
        /// </summary>
        private void ReloadVideoFile(string sFile)
        {
            _arTrimFilesInfo.Clear();
            string[] sFiles = new string[1];
            sFiles[0] = sFile;
            this.SetVideoPaths(sFiles);
            this.m_nCurVideoIndex = 0;
            _arTrimItems.Clear();
            this.LoadVideoPlayer();
            this.RangeSliderContainer.Children.Clear();
        }

        /// <summary>
        /// Joins whole files between the in and out points set with the in and out buttons,
        /// checking every file first and stopping at the first bad pair instead of skipping it.
        /// </summary>
        private void TrimMethod1()
        {
            if (!CheckTrimInfo())
            {
                return;
            }
            string sOutputPath;
            TrimInfo info0 = _arTrimFilesInfo[0] as TrimInfo;
            if (info0 == null)
            {
                return;
            }
            string sInitDirectory = info0.sFilePath;
            sInitDirectory = sInitDirectory.Substring(0, sInitDirectory.LastIndexOf("\\") + 1);
            if (!GetOutputFilePath(sInitDirectory, out sOutputPath))
            {
                return;
            }

            MVRTL.m_trimerEngine.Init();
            for (int i = 0; i < _arTrimFilesInfo.Count; i++)
            {
                TrimInfo info = _arTrimFilesInfo[i] as TrimInfo;
                if (info != null)
                {
                    MVRTL.m_trimerEngine.AddVideoSource(info.sFilePath, info.m_uStart, info.m_uEnd);
                }
            }
            MVRTL.m_trimerEngine.Join(sOutputPath);
            MVRTL.m_trimerEngine.CloseJoiner();
            MVRTL.m_trimerEngine.ReleaseJoiner();
            HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Trim completed successfully!");
            msgBox.ShowDialog();
        }

        /// <summary>
        /// Asks for an .mp4 output path with a Windows Forms save dialog; on cancel it returns
        /// false and leaves sOutputPath empty.
        /// </summary>
        private bool GetOutputFilePath(string sInitDirectory, out string sOutputPath)
        {
            sOutputPath = "";
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "Video File|*.mp4";
            dlg.FilterIndex = 1;
            dlg.Title = "Trim Video As....";
            dlg.InitialDirectory = sInitDirectory;
            dlg.FileName = "";
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                sOutputPath = dlg.FileName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports the first file whose out point is not after its in point; a file with neither
        /// point set has both at 0 and counts as invalid.
        /// </summary>
        private bool CheckTrimInfo()
        {
            for (int i = 0; i < _arTrimFilesInfo.Count; i++)
            {
                TrimInfo info = _arTrimFilesInfo[i] as TrimInfo;
                if (info != null)
                {
                    if (info.m_uEnd <= info.m_uStart)
                    {
                        HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Invalid end and start point for video " + info.sFilePath);
                        msgBox.ShowDialog();
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same check for the items of the current video, comparing their second values.
        /// </summary>
        private bool CheckTrimInfo2()
        {
            for (int i = 0; i < _arTrimItems.Count; i++)
            {
                TrimItem item = _arTrimItems[i] as TrimItem;
                if (item != null)
                {
                    if (item.m_nEndInSeconds <= item.m_nStartInSeconds)
                    {
                        HyperlinkMessageBox msgBox = new HyperlinkMessageBox("Invalid end and start point for video " + item.m_sFilePath);
                        msgBox.ShowDialog();
                        return false;
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Runs every 200 ms while playing: moves the slider to the playback position unless the
        /// user holds it, and rebuilds the bar with the playhead at the matching pixel unless a
        /// thumb is being dragged. Example: 100 s of a 400 s video on an 800 px bar puts the
        /// playhead at 200.
        /// </summary>
        private void _timerPlayer_Tick(object sender, EventArgs e)
        {
            if (!_isSeekbarDragging)
            {
                sldrPreview.Value = mediaElementVideo.Position.TotalSeconds;
            }
            if (m_bIsThumbDragging == false)
            {
                double pixelWidth = 0.0;
                pixelWidth = (this.RangeSliderContainer.ActualWidth * mediaElementVideo.Position.TotalSeconds) / _curVideoTotalSeconds;
                MoveDragThumb(pixelWidth);
            }
        }
        
    }
}
