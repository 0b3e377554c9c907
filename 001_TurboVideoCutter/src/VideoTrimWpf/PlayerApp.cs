/*
 * Starts the Trim & Join player with the videos named on the command line. With no arguments, it
 * asks for mp4 or mov files instead. Every path is made absolute before it is handed to the player
 * window.
 */
using System;
using System.IO;
using System.Windows;
using WinForms = System.Windows.Forms;

namespace VideoTrimWpf
{
    // The start of Trim & Join: the videos given on the command line, or else chosen by the user.
    public class PlayerApp
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string[] sPaths = args;
            // With no arguments a multi-select file dialog is shown.
            if (sPaths.Length == 0)
            {
                WinForms.OpenFileDialog openFileDlg = new WinForms.OpenFileDialog();
                openFileDlg.Multiselect = true;
                openFileDlg.Title = "Trim & Join";
                openFileDlg.Filter = "Video Files (*.mp4;*.mov)|*.mp4;*.mov";
                if (openFileDlg.ShowDialog() != WinForms.DialogResult.OK)
                {
                    // Cancelling ends the program before any window is created.
                    return;
                }
                sPaths = openFileDlg.FileNames;
            }
            for (int i = 0; i < sPaths.Length; i++)
            {
                // Relative paths are resolved against the current directory. The array, which may
                // be args itself, is changed in place.
                sPaths[i] = Path.GetFullPath(sPaths[i]);
            }

            Application app = new Application();
            PlayerWindow playerWindow = new PlayerWindow();
            playerWindow.SetVideoPaths(sPaths);
            app.Run(playerWindow);
        }
    }
}
