/*
 * Lets the user choose a crop rectangle, kept in video pixels, over a scaled thumbnail of the
 * video. The video size is derived from the centre point it is given, and the preview is scaled
 * down to at most 640 pixels wide. The two size lists set the rectangle's size around its current
 * centre, and dragging moves it. PlaceCrop keeps the rectangle inside the frame and redraws it
 * each time. The result is passed back through static MainWindow fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Toolbox;

namespace VideoTrimWpf
{
    // Shows a frame of the video; the user picks the output size and places the crop rectangle on it.
    public partial class CropSelectionWindow : Dialog
    {
        private const double PREVIEW_MAX_WIDTH = 640;

        private double m_dVideoWidth;
        private double m_dVideoHeight;
        private double m_dScale;
        private Rect m_rCrop;   // in video pixels
        private Point m_ptDrag;

        public CropSelectionWindow(string sThumbPath, List<double> widthValues, List<double> heightValues, double dCenterX, double dCenterY)
        {
            InitializeComponent();

            // For example, a centre of (960, 540) means a 1920×1080 video.
            m_dVideoWidth = dCenterX * 2;
            m_dVideoHeight = dCenterY * 2;
            // For a 1920-wide video the scale is 640/1920 = 1/3, so the canvas is 640×360. Videos
            // 640 pixels wide or narrower stay at scale 1.
            m_dScale = Math.Min(1.0, PREVIEW_MAX_WIDTH / m_dVideoWidth);
            canvasPreview.Width = m_dVideoWidth * m_dScale;
            canvasPreview.Height = m_dVideoHeight * m_dScale;
            imgThumb.Width = canvasPreview.Width;
            imgThumb.Height = canvasPreview.Height;
            if (File.Exists(sThumbPath))
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole image during EndInit, so the thumbnail file is not held
                // open afterwards.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(sThumbPath);
                bitmap.EndInit();
                imgThumb.Source = bitmap;
            }

            // The rectangle starts with zero size at the centre, so the first size choice centres
            // it in the frame.
            m_rCrop = new Rect(dCenterX, dCenterY, 0, 0);
            cmbWidth.ItemsSource = widthValues;
            cmbHeight.ItemsSource = heightValues;
            cmbWidth.SelectedIndex = 0;
            cmbHeight.SelectedIndex = 0;
        }

        private void cmbSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If one box has no selection yet, nothing changes. This can happen, for example, when
            // the width box is filled before the height box.
            if (cmbWidth.SelectedItem == null || cmbHeight.SelectedItem == null)
            {
                return;
            }
            // keep the centre of the rectangle
            double dWidth = Math.Min((double)cmbWidth.SelectedItem, m_dVideoWidth);
            double dHeight = Math.Min((double)cmbHeight.SelectedItem, m_dVideoHeight);
            double dCenterX = m_rCrop.X + m_rCrop.Width / 2;
            double dCenterY = m_rCrop.Y + m_rCrop.Height / 2;
            m_rCrop.Width = dWidth;
            m_rCrop.Height = dHeight;
            PlaceCrop(dCenterX - dWidth / 2, dCenterY - dHeight / 2);
        }

        // Moves the crop rectangle, kept inside the video.
        private void PlaceCrop(double dX, double dY)
        {
            // Min keeps the right and bottom edges inside the video, then Max keeps the left and
            // top edges at 0 or more. A 1280-wide rectangle in a 1920 frame can have X only from 0
            // to 640.
            m_rCrop.X = Math.Max(0, Math.Min(dX, m_dVideoWidth - m_rCrop.Width));
            m_rCrop.Y = Math.Max(0, Math.Min(dY, m_dVideoHeight - m_rCrop.Height));
            Canvas.SetLeft(rectCrop, m_rCrop.X * m_dScale);
            Canvas.SetTop(rectCrop, m_rCrop.Y * m_dScale);
            rectCrop.Width = m_rCrop.Width * m_dScale;
            rectCrop.Height = m_rCrop.Height * m_dScale;
        }

        private void rectCrop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_ptDrag = e.GetPosition(canvasPreview);
            // Capturing the mouse keeps move events coming to the rectangle even when the cursor
            // leaves it during a fast drag.
            rectCrop.CaptureMouse();
        }

        private void rectCrop_MouseMove(object sender, MouseEventArgs e)
        {
            if (!rectCrop.IsMouseCaptured)
            {
                return;
            }
            Point pt = e.GetPosition(canvasPreview);
            // Dividing by the scale turns canvas pixels into video pixels; at scale 1/3, a
            // 10-pixel mouse move shifts the crop 30 pixels. Updating m_ptDrag means each event
            // adds only the movement since the last one.
            Vector move = (pt - m_ptDrag) / m_dScale;
            m_ptDrag = pt;
            PlaceCrop(m_rCrop.X + move.X, m_rCrop.Y + move.Y);
        }

        private void rectCrop_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            rectCrop.ReleaseMouseCapture();
        }

        private void btnCrop_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.rCropOutput = m_rCrop;
            // Only this flag tells the caller that Crop was pressed and not Cancel, since
            // bCropWinClosed is set on every close.
            MainWindow.bCropClicked = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CropSelectionWindow_Closed(object sender, EventArgs e)
        {
            MainWindow.bCropWinClosed = true;
        }
    }
}
