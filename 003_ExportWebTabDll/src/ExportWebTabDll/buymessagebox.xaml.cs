/*
 * Handles a purchase-prompt dialog whose title comes from the caller; the learn-more link and the
 * renew button both open the same web page, and only renew and cancel close the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using Toolbox;

namespace ExportWebTabDll
{
    /// <summary>
    /// Interaction logic for BuyMessageBox.xaml
    /// </summary>
    public partial class BuyMessageBox : Dialog
    {
        public BuyMessageBox(string sTitle)
        {
            InitializeComponent();
            this.Title = sTitle;
        }
        private void hypLinkLearnMore_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://cloud.vendor.example/account/premium");
        }
        private void ButtonRenew_Clicked(object sender, RoutedEventArgs e)
        {
            Process.Start("http://cloud.vendor.example/account/premium");
            // This runs after the page is launched, so if Process.Start throws, the dialog stays
            // open.
            Close();
        }


        private void ButtonCancel_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
