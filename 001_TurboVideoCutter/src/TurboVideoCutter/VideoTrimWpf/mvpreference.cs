/*
 * Edits the folder where clips are saved. Setting OutputFolder also fills the text box, and Browse
 * changes only the text box. OK is the only step that copies the text back into OutputFolder.
 */
using System.Windows;
using Toolbox;
using WinForms = System.Windows.Forms;

namespace VideoTrimWpf
{
    // The options: the folder where the clips are saved.
    public partial class MVPreference : Dialog
    {
        private string m_sOutputFolder = "";

        public MVPreference()
        {
            InitializeComponent();
        }

        public string OutputFolder
        {
            get { return m_sOutputFolder; }
            set
            {
                m_sOutputFolder = value;
                tbxOutputFolder.Text = value;
            }
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            WinForms.FolderBrowserDialog dlg = new WinForms.FolderBrowserDialog();
            // The folder dialog opens at whatever the box holds now.
            dlg.SelectedPath = tbxOutputFolder.Text;
            if (dlg.ShowDialog() == WinForms.DialogResult.OK)
            {
                tbxOutputFolder.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Closing the window any other way leaves OutputFolder at the value it had when the
            // dialog opened.
            m_sOutputFolder = tbxOutputFolder.Text;
            Close();
        }
    }
}
