// Stand-in for the maker's Toolbox library: a question with Yes and No buttons.
using System.Windows;
using System.Windows.Controls;

namespace Toolbox
{
    public class YesNoMessageWindow : Dialog
    {
        public const int NO = 0;
        public const int YES = 1;

        public int closedState = NO;

        public YesNoMessageWindow(string sMessage)
        {
            StackPanel panel = CreateMessagePanel(sMessage);

            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            buttons.Margin = new Thickness(0, 12, 0, 0);

            Button btnYes = new Button();
            btnYes.Content = "Yes";
            btnYes.IsDefault = true;
            btnYes.MinWidth = 75;
            btnYes.Margin = new Thickness(0, 0, 8, 0);
            btnYes.Click += new RoutedEventHandler(btnYes_Click);
            buttons.Children.Add(btnYes);

            Button btnNo = new Button();
            btnNo.Content = "No";
            btnNo.MinWidth = 75;
            btnNo.Click += new RoutedEventHandler(btnNo_Click);
            buttons.Children.Add(btnNo);

            panel.Children.Add(buttons);
            Content = panel;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            closedState = YES;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            closedState = NO;
            Close();
        }
    }
}
