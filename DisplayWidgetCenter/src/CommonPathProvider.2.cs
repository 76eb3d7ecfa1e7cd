/*
 * Works out each of the app's standard folder paths once and caches it: a shared folder under the
 * machine-wide application data root, a per-user subfolder of it named after the Windows account,
 * a folder under the user profile's local app data, a temp subfolder and the app's base directory.
 * Each path is built on first read through a Lazy<string>, and later reads return the same value.
 * If building a path throws, the error is logged and null is cached for good, so callers must
 * handle a null path. Nothing here creates folders on disk.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace DisplayWidgetCenter
{
    public class CommonPathProvider
    {
        /// <summary>
        /// The Lazy is built with its default thread-safe mode, so concurrent first reads run the
        /// factory only once.
        /// </summary>
        private static readonly Lazy<string> _dwcInProgramDataFolderPathLazy = new Lazy<string>(() =>
        {
            try
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BRIVERIA", @"DisplayWidgetCenter");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::ProgramDataFolderPath] Error during lazy initialization: {ex.ToString()}");
                return null;
            }
        });
        public static string DWCInProgramDataFolderPath
        {
            get {
                return _dwcInProgramDataFolderPathLazy.Value;
            }
        }

        private static readonly Lazy<string> _userConfigPathInProgramDataLazy = new Lazy<string>(() =>
        {
            try
            {
                // This read forces the shared folder's Lazy first; if that cached null,
                // Path.Combine throws, and this path is logged and cached as null too.
                string programDataFolderPath = DWCInProgramDataFolderPath;
                string currentUserAccount = WindowsIdentity.GetCurrent().Name;

                return Path.Combine(programDataFolderPath, currentUserAccount);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::UserConfigPathInProgramData] Error during lazy initialization: {ex.ToString()}");
                return null;
            }
        });
        public static string UserConfigPathInProgramData
        {
            get {
                return _userConfigPathInProgramDataLazy.Value;
            }
        }

        private static readonly Lazy<string> _userConfigFolderPathLazy = new Lazy<string>(() =>
        {
            try
            {
                var basePath = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

                // The relative part is written with backslashes, so the result sits three folders
                // below the profile's AppData\Local.
                return Path.Combine(basePath, @"AppData\Local\BRIVERIA\DisplayWidgetCenter");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::UserConfigFolderPath] Error during lazy initialization: {ex.ToString()}");
                return null;
            }
        });
        public static string UserConfigFolderPath
        {
            get
            {
                return _userConfigFolderPathLazy.Value;
            }
        }

        private static readonly Lazy<string> _tempFolderPathLazy = new Lazy<string>(() =>
        {
            try
            {
                return Path.Combine(Path.GetTempPath(), @"DisplayWidgetCenter");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::TempFolderPath] Error during lazy initialization: {ex.ToString()}");
                return null;
            }
        });
        public static string TempFolderPath
        {
            get
            {
                return _tempFolderPathLazy.Value;
            }
        }
        private static readonly Lazy<string> _appFolderPath = new Lazy<string>(() =>
        {
            try
            {
                // This is the folder the app domain loads from, usually the executable's folder,
                // and it normally ends with a directory separator.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::AppFolderPath] Error during lazy initialization: {ex.ToString()}");
                return null;
            }
        });
        public static string AppFolderPath
        {
            get
            {
                return _appFolderPath.Value;
            }
        }

    }

}
