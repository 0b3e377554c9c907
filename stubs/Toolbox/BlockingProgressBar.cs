// Stand-in for the maker's Toolbox library: a progress panel with a label, a bar and a Cancel button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Toolbox
{
    public class BlockingProgressBar : UserControl
    {
        private Border m_border;
        private Label m_lblProgress;
        private ProgressBar m_prgbar;
        private bool m_bIsCancelled = false;

        public BlockingProgressBar()
        {
            m_lblProgress = new Label();

            m_prgbar = new ProgressBar();
            m_prgbar.Minimum = 0;
            m_prgbar.Maximum = 1;
            m_prgbar.Width = 320;
            m_prgbar.Height = 20;

            Button btnCancel = new Button();
            btnCancel.Content = "Cancel";
            btnCancel.MinWidth = 75;
            btnCancel.Margin = new Thickness(0, 10, 0, 0);
            btnCancel.HorizontalAlignment = HorizontalAlignment.Right;
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

            StackPanel panel = new StackPanel();
            panel.Children.Add(m_lblProgress);
            panel.Children.Add(m_prgbar);
            panel.Children.Add(btnCancel);

            m_border = new Border();
            m_border.Background = SystemColors.ControlBrush;
            m_border.BorderBrush = Brushes.Gray;
            m_border.BorderThickness = new Thickness(1);
            m_border.Padding = new Thickness(12);
            m_border.Child = panel;
            Content = m_border;
        }

        public bool IsCancelled
        {
            get { return m_bIsCancelled; }
            set { m_bIsCancelled = value; }
        }

        public Thickness DialogMargin
        {
            get { return m_border.Margin; }
            set { m_border.Margin = value; }
        }

        public void SetProgressLabel(string sLabel)
        {
            m_lblProgress.Content = sLabel;
        }

        // dValue from 0 to 1
        public void SetProgressBarValue(double dValue)
        {
            m_prgbar.Value = dValue;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_bIsCancelled = true;
        }
    }
}
