// Stand-in for the maker's Toolbox library: a message box with an optional web link.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace Toolbox
{
    public class HyperlinkMessageBox : Dialog
    {
        public HyperlinkMessageBox(string sMessage)
            : this(sMessage, string.Empty, null, null)
        {
        }

        public HyperlinkMessageBox(string sMessage, string sTitle, Window owner)
            : this(sMessage, sTitle, null, owner)
        {
        }

        public HyperlinkMessageBox(string sMessage, string sTitle, string sUrl, Window owner)
        {
            Title = sTitle;
            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            StackPanel panel = CreateMessagePanel(sMessage);

            if (!string.IsNullOrEmpty(sUrl))
            {
                Hyperlink link = new Hyperlink(new Run(sUrl));
                link.NavigateUri = new Uri(sUrl.Contains("://") ? sUrl : "http://" + sUrl);
                link.RequestNavigate += new RequestNavigateEventHandler(link_RequestNavigate);
                TextBlock txtLink = new TextBlock(link);
                txtLink.Margin = new Thickness(0, 8, 0, 0);
                panel.Children.Add(txtLink);
            }

            Button btnOK = new Button();
            btnOK.Content = "OK";
            btnOK.IsDefault = true;
            btnOK.MinWidth = 75;
            btnOK.Margin = new Thickness(0, 12, 0, 0);
            btnOK.HorizontalAlignment = HorizontalAlignment.Right;
            btnOK.Click += new RoutedEventHandler(btnOK_Click);
            panel.Children.Add(btnOK);

            Content = panel;
        }

        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
