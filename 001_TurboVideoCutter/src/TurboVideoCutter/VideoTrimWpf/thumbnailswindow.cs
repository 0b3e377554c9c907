/*
 * Shows a strip of frame thumbnails from a list of image paths. It first fills at most 72 slots
 * spread over the files with a default image, then swaps in the real images on a timer, in
 * coarse-to-fine order. Clicking a thumbnail inserts more images from the gaps between it and its
 * neighbours, so the strip gets finer around the click. _arIconsIndex maps each slot to an index
 * in _filePaths and stays in the same order as the panel's children. Each icon's IconIndex equals
 * its slot position. SetFilePath must be called before the window loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;

namespace VideoTrimWpf
{
    public partial class ThumbnailsWindow : Window
    {
        /// <summary>
        /// Upper bound on the number of initially sampled slots.
        /// </summary>
        const int MAX_IMAGES = 72;
        const int IMAGE_WIDTH = 80;
        const int IMAGE_HEIGHT = 45;

        /// <summary>
        /// Maps each slot to a file index and is parallel to WrpPnlAddonList.Children; clicks
        /// insert into both at the same position.
        /// </summary>
        private System.Collections.ArrayList _arIconsIndex = new System.Collections.ArrayList();
        private string[] _filePaths;
        private int _idx = 0;	// for add items of _timerAddIcons
        private DispatcherTimer _timerAddIcons = null;
        /// <summary>
        /// Slots already filled by the timer, so that GetDisplayIdx can skip them.
        /// </summary>
        private System.Collections.ArrayList _arIndexDisplayed = new System.Collections.ArrayList();

        public ThumbnailsWindow()
        {
            InitializeComponent();
            this.Loaded += new System.Windows.RoutedEventHandler(ThumbnailsWindow_Loaded);
            addonScrollViewer.Visibility = Visibility.Hidden;
        }

        private void ThumbnailsWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadThumbnails();
        }

        public void SetFilePath(string[] filePaths)
        {
            _filePaths = filePaths;
        }

        /// <summary>
        /// Creates a 100 ms timer once and restarts it on later calls; each tick fills one slot.
        /// </summary>
        public void RunAddIconsTimer()
        {
            if (_timerAddIcons == null)
            {
                _timerAddIcons = new DispatcherTimer();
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
        /// Fills the _idx-th slot in display order and stops the timer once every slot has been
        /// visited.
        /// </summary>
        private void _timerAddIcons_Tick(object sender, EventArgs e)
        {
            if (_idx >= _arIconsIndex.Count)
            {
                _timerAddIcons.Stop();
                return;
            }

            int idxDisplayed = GetDisplayIdx(_idx);
            _arIndexDisplayed.Add(idxDisplayed);
            int idxSortedList = (int)_arIconsIndex[idxDisplayed];
            string strFile = _filePaths[idxSortedList];
            InsertImageForMVAddOnIconItem(strFile, IMAGE_WIDTH, IMAGE_HEIGHT, idxDisplayed);
            _idx++;
        }

        /// <summary>
        /// A negative index counts as displayed, so it is never chosen.
        /// </summary>
        private bool IsIconDisplayed(int iconIdx)
        {
            if (iconIdx < 0)
                return true;
            for (int i = 0; i < _arIndexDisplayed.Count; i++)
            {
                if ((int)_arIndexDisplayed[i] == iconIdx)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Order is first, last and middle, then the midpoints of ever finer halves. With 72 slots:
        /// idx 3 gives p=4, t=2, N=1, slot 18; idx 4 gives N=3, slot 54; idx 5 gives p=8, t=4, N=1,
        /// slot 9; idx 6 gives slot 27. An already filled slot moves to the next free one, and
        /// running past the last slot throws.
        /// </summary>
        private int GetDisplayIdx(int idx)
        {
            int ret = 0;
            if (idx == 0)
                return 0;
            if (idx == 1)
                return _arIconsIndex.Count - 1;
            if (idx == 2)
                return _arIconsIndex.Count / 2;

            double r = 1;
            int p = (int)Math.Pow(2, r);
            while (p < idx)
            {
                r = r + 1;
                p = (int)Math.Pow(2, r);
            }

            int t = (int)Math.Pow(2, (r - 1));
            int N = (idx - t) * 2 - 1;

            ret = N * _arIconsIndex.Count / p;

            while (IsIconDisplayed(ret))
            {
                ret = ret + 1;
                if (ret >= _arIconsIndex.Count)
                    throw new Exception();
            }

            return ret;
        }

        /// <summary>
        /// Resets the display state and rebuilds the slot map and default icons before the timer
        /// starts filling them.
        /// </summary>
        private void LoadThumbnails()
        {
            addonScrollViewer.Visibility = Visibility.Visible;

            _idx = 0;
            _arIndexDisplayed.Clear();
            GenerateIndexList(_filePaths.GetLength(0));
            AddFakeIconitems();
            RunAddIconsTimer();
        }

        /// <summary>
        /// Up to 72 files map one per slot. Above that, slot i gets file i*n/72, and the last slot
        /// is forced to n-1 so the final file always appears. With n=144 the slots hold 0, 2, …,
        /// 140 and then 143.
        /// </summary>
        private void GenerateIndexList(int nTotalFiles)
        {
            _arIconsIndex.Clear();
            int n = _filePaths.GetLength(0);

            if (n <= MAX_IMAGES)
            {
                for (int i = 0; i < n; i++)
                    _arIconsIndex.Add(i);
            }
            else
            {
                for (int i = 0; i < MAX_IMAGES; i++)
                {
                    if (i == MAX_IMAGES - 1)
                    {
                        _arIconsIndex.Add(n - 1);
                    }
                    else
                    {
                        int j = i * n / MAX_IMAGES;
                        _arIconsIndex.Add(j);
                    }

                }
            }
        }

        /// <summary>
        /// Adds one icon per slot, each showing the bundled thumb.jpg, so that later ticks can
        /// replace them by position.
        /// </summary>
        private void AddFakeIconitems()
        {
            for (int idx = 0; idx < _arIconsIndex.Count; idx++)
            {
                string sThumbPath = "pack://application:,,,/Images/thumb.jpg";
                talmedorIcon icon = new talmedorIcon();
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new System.Uri(sThumbPath);
                icon.Source = bitmap;
                bitmap.EndInit();
                icon.Height = IMAGE_HEIGHT;
                icon.Width = IMAGE_WIDTH;
                icon.Stretch = Stretch.Fill;
                icon.Margin = new System.Windows.Thickness(5);
                WrpPnlAddonList.Children.Add(icon);
            }
        }

        /// <summary>
        /// Gives the icon at slot idx its real image and makes it clickable; any other kind of
        /// child at that slot is left unchanged.
        /// </summary>
        private void InsertImageForMVAddOnIconItem(string sPath,
        double dImgWidth, double dImgHeight, int idx)
        {
            talmedorIcon icon = WrpPnlAddonList.Children[idx] as talmedorIcon;
            if (icon == null)
                return;

            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new System.Uri(sPath);
            icon.IconIndex = idx;
            icon.Source = bitmap;
            bitmap.EndInit();
            icon.MouseLeftButtonDown += new MouseButtonEventHandler(AddOnIconItem_MouseLeftButtonDown);
        }

        private void AddOnIconItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            talmedorIcon icon = sender as talmedorIcon;
            if (icon == null)
                return;

            // With a single slot there are no neighbours to refine between.
            if (_arIconsIndex.Count <= 1)
                return;

            // load the remaining sampled icons first: the timer counts on their places
            while (_timerAddIcons.IsEnabled)
            {
                _timerAddIcons_Tick(_timerAddIcons, EventArgs.Empty);
            }

            // First slot: the gap after it is filled. With files 0 and 5 in the first two slots,
            // the offset 5 gives 5/2 = 2, rounded up to 3, so files 1, 2 and 3 are inserted at
            // slots 1, 2 and 3. An offset of 2 inserts just the one file between them.
            int idx = icon.IconIndex;
            if (idx == 0)
            {
                int nextIdx = (int)_arIconsIndex[idx + 1];
                int nOffset = nextIdx - (int)_arIconsIndex[idx];
                if (nOffset == 2)
                {
                    int i = (int)_arIconsIndex[idx] + 1;
                    InsertNewIconToList(idx + 1, _filePaths[i]);
                }
                else if (nOffset > 1)
                {
                    int nNewCount = nOffset / 2;
                    // round up for odd offsets
                    if (nOffset % 2 != 0)
                        nNewCount = nNewCount + 1;

                    for (int i = 0; i < nNewCount; i++)
                    {
                        int j = (int)_arIconsIndex[idx] + i + 1;
                        InsertNewIconToList(idx + 1 + i, _filePaths[j]);
                    }
                }


            }
            else if (idx == _arIconsIndex.Count - 1)
            {
                // Last slot: the gap before it is filled. Each insert goes at idx, and the next
                // file index is taken from the newly inserted entry minus one. With files 140 and
                // 143, file 142 is inserted and then 141, leaving 140, 141, 142, 143.
                int preIdx = (int)_arIconsIndex[idx - 1];
                int nOffset = (int)_arIconsIndex[idx] - preIdx;
                if (nOffset == 2)
                {
                    int i = (int)_arIconsIndex[idx] - 1;
                    InsertNewIconToList(idx, _filePaths[i]);
                }
                else if (nOffset > 1)
                {
                    int nNewCount = nOffset / 2;
                    // round up for odd offsets
                    if (nOffset % 2 != 0)
                        nNewCount = nNewCount + 1;

                    for (int i = 0; i < nNewCount; i++)
                    {
                        int j = (int)_arIconsIndex[idx] - 1;
                        InsertNewIconToList(idx, _filePaths[j]);
                    }
                }
            }
            else
            {
                // Middle slot: half the gap before it, rounded down, is filled the same way as for
                // the last slot. idx then moves by that count so it points back at the clicked
                // icon.
                int preIdx = (int)_arIconsIndex[idx - 1];
                int nOffset = (int)_arIconsIndex[idx] - preIdx;
                int nNewCount = 0;
                if (nOffset > 1)
                {
                    nNewCount = nOffset / 2;

                    for (int i = 0; i < nNewCount; i++)
                    {
                        int j = (int)_arIconsIndex[idx] - 1;
                        InsertNewIconToList(idx, _filePaths[j]);
                    }
                }
                idx = idx + nNewCount;

                // After the clicked icon, the gap is filled the same way as for the first slot.
                // With files 10, 14 and 20 and 14 clicked, 12 and 13 go before it and 15, 16 and
                // 17 after it.
                int nextIdx = (int)_arIconsIndex[idx + 1];
                nOffset = nextIdx - (int)_arIconsIndex[idx];
                if (nOffset == 2)
                {
                    int i = (int)_arIconsIndex[idx] + 1;
                    InsertNewIconToList(idx + 1, _filePaths[i]);
                }
                else if (nOffset > 1)
                {
                    int nNewCount2 = nOffset / 2;
                    // round up for odd offsets
                    if (nOffset % 2 != 0)
                        nNewCount2 = nNewCount2 + 1;

                    for (int i = 0; i < nNewCount2; i++)
                    {
                        int j = (int)_arIconsIndex[idx] + i + 1;
                        InsertNewIconToList(idx + 1 + i, _filePaths[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Inserted icons are 64×36, smaller than the sampled ones. The file index is found again
        /// with Array.IndexOf, so duplicate paths map to their first occurrence. Every IconIndex
        /// from the insert point onward is renumbered so that it still equals the slot position.
        /// </summary>
        private void InsertNewIconToList(int idxToInsert, string sPath)
        {
            talmedorIcon icon = new talmedorIcon(sPath);
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = new System.Uri(sPath);
            icon.Source = bitmap;
            bitmap.EndInit();
            icon.Height = 36;
            icon.Width = 64;
            icon.Stretch = Stretch.Fill;
            icon.Margin = new System.Windows.Thickness(5);
            WrpPnlAddonList.Children.Insert(idxToInsert, icon);
            _arIconsIndex.Insert(idxToInsert, Array.IndexOf(_filePaths, sPath));
            for (int i = idxToInsert; i < WrpPnlAddonList.Children.Count; i++)
            {
                (WrpPnlAddonList.Children[i] as talmedorIcon).IconIndex = i;
            }
        }
    }
}
