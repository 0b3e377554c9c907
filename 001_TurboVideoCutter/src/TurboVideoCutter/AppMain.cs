/*
 * Starts the WPF program: a splash image is shown first, then the App resources are loaded and the
 * main window is built. A first command-line argument is turned into a full path and handed to
 * that window before the message loop starts. Other code calls CloseSplashScreen to remove the
 * splash.
 */
using System;
using System.Windows;

namespace VideoTrimWpf
{
    // The entry of Turbo Video Cutter: shows the splash screen while the main window loads.
    public class AppMain
    {
        private static SplashScreen _splashScreen;

        [STAThread]
        public static void Main(string[] args)
        {
            _splashScreen = new SplashScreen("Images/splash.png");
            // With false the splash does not close by itself, so it stays up until
            // CloseSplashScreen is called.
            _splashScreen.Show(false);

            App app = new App();
            app.InitializeComponent();

            MainWindow mainWindow = new MainWindow();
            if (args.Length > 0)
            {
                mainWindow._ExternalMediaFile = System.IO.Path.GetFullPath(args[0]);
            }
            app.Run(mainWindow);
        }

        public static void CloseSplashScreen()
        {
            if (_splashScreen != null)
            {
                _splashScreen.Close(TimeSpan.Zero);
                // Clearing the field makes any later call do nothing.
                _splashScreen = null;
            }
        }
    }
}
