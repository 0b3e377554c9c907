/*
 * Shows a caller-supplied message and title in a dialog whose only handled action, cancel, closes
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Toolbox;

namespace ExportWebTabDll
{
    /// <summary>
    /// Interaction logic for CustMessageBox.xaml
    /// </summary>
    public partial class CustMessageBox : Dialog
    {
        public CustMessageBox(String sMessage, String sTitle)
        {
            this.InitializeComponent();
            // InitializeComponent must run first because it creates txtBlkMessage from the XAML.
            this.txtBlkMessage.Text = sMessage;
            this.Title = sTitle;
        }
        private void ButtonCancel_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
