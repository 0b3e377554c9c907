/*
 * Shows the about dialog: its title and product name come from the resource strings, its version
 * from the running assembly, and btnOK_Click closes it.
 */
using System.Reflection;
using System.Windows;
using Toolbox;

namespace VideoTrimWpf
{
    // The about box: the product's name and version.
    public partial class MVAbout : Dialog
    {
        public MVAbout()
        {
            InitializeComponent();
            Title = VideoTrimWpf.Properties.Resources.AboutBoxText;
            tbkProductName.Text = VideoTrimWpf.Properties.Resources.MVAppTitle;
            tbkVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
