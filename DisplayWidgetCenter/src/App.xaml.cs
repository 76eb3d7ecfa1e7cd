using System;
using System.IO;
using System.Windows;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The start: files are found through the working folder, so it is set to the program's
    /// folder first; then MainWindow is created before any other window (pages cast
    /// Application.Current.MainWindow to it) and shown. MainWindow reads the command line itself
    /// (GetStartupCommand: "hide" starts it in the tray).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            base.OnStartup(e);
            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();
        }
    }
}
