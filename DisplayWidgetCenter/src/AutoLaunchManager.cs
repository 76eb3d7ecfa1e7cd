using System;
using System.Diagnostics;
using Microsoft.Win32;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Starts the program with Windows: writes or removes its entry under the current user's Run
    /// key. The entry passes "hide", which MainWindow.GetStartupCommand reads to start in the tray.
    /// </summary>
    public class AutoLaunchManager
    {
        public const string RunKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string EntryName = "DisplayWidgetCenter";

        public void SetMeAutoStart(bool isEnable)
        {
            try
            {
                using (RegistryKey runKey = Registry.CurrentUser.CreateSubKey(RunKeyPath))
                {
                    if (isEnable)
                    {
                        string exePath = Process.GetCurrentProcess().MainModule.FileName;
                        runKey.SetValue(EntryName, "\"" + exePath + "\" hide");
                    }
                    else
                    {
                        runKey.DeleteValue(EntryName, false);
                    }
                }
                Log.Information("[AutoLaunchManager::SetMeAutoStart] " + isEnable);
            }
            catch (Exception ex)
            {
                Log.Error("[AutoLaunchManager::SetMeAutoStart] Error: " + ex.ToString());
            }
        }
    }
}
