/*
 * Resolves, once per process, the absolute folder paths the app uses: a shared folder under the
 * machine-wide application data directory, a folder under the 32-bit Program Files directory, a
 * per-user subfolder of the shared folder, a per-user local app data folder, a temp folder and the
 * executable's base directory. Each path sits behind its own Lazy<string> whose factory catches
 * every exception, logs it and yields null. Callers must therefore handle a null path, and that
 * null stays cached for the rest of the process. Nothing here creates directories;
 * PluginAndConfigFileHelper creates the temp and shared folders.
 */
using Serilog;
using System;
using System.IO;
using System.Security.Principal;

namespace DisplayWidgetCenter
{
    public class CommonPathProvider
    {
        /// <summary>
        /// PluginAndConfigFileHelper.CreateProgramDataFolderAndSetPermissions builds this same path
        /// on its own, so a change to the segments here must be matched there.
        /// </summary>
        private static readonly Lazy<string> _dwcInProgramDataFolderPathLazy = new(() =>
        {
            try
            {
                string CommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                return Path.Combine(CommonApplicationData, "BRIVERIA", "DisplayWidgetCenter");
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::ProgramDataFolderPath] Error during lazy initialization: {ex}");
                return null;
            }
        });
        private static readonly Lazy<string> _briveriaInProgramFilesFolderPathLazy = new(() =>
        {
            try
            {
                // On 64-bit Windows this resolves to the 32-bit Program Files folder; on 32-bit
                // Windows it resolves to the only Program Files folder.
                string CommonProgramFilesX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                return Path.Combine(CommonProgramFilesX86, "BRIVERIA");
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::ProgramFilesFolderPath] Error during lazy initialization: {ex}");
                return null;
            }
        });
        private static readonly Lazy<string> _userConfigPathInProgramDataLazy = new(() =>
        {
            try
            {
                // Reading the other Lazy makes this path depend on it. If that one cached null,
                // Path.Combine throws ArgumentNullException, and the catch below turns that into
                // null as well.
                string CommonDWCFolderPath = DWCInProgramDataFolderPath;
                string CurrentUser = WindowsIdentity.GetCurrent().Name;
                return Path.Combine(CommonDWCFolderPath, CurrentUser);
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(UserConfigPathInProgramData)}] Error during lazy initialization: {ex}");
                return null;
            }
        });
        private static readonly Lazy<string> _userConfigFolderPathLazy = new(() =>
        {
            try
            {
                // The path is composed from the profile folder plus fixed AppData\Local segments,
                // rather than by asking for the local application data folder directly.
                string userProfileFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return Path.Combine(
                    userProfileFolder,
                    "AppData",
                    "Local",
                        "BRIVERIA",
                        "DisplayWidgetCenter"
                    );
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(UserConfigFolderPath)}] Error during lazy initialization: {ex}");
                return null;
            }
        });
        // 用於儲存暫存資料夾路徑的私有靜態 Lazy 變數
        private static readonly Lazy<string> _tempFolderPathLazy = new(() =>
        {
            try
            {
                // Path.GetTempPath follows the current user's TMP/TEMP environment, so this folder
                // is per user even though its name is fixed.
                return Path.Combine(Path.GetTempPath(), "DisplayWidgetCenter");
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(TempFolderPath)}] Error during lazy initialization: {ex}");
                return null;
            }
        });

        private static readonly Lazy<string> _appFolderPath = new(() =>
        {
            try
            {
                // BaseDirectory is the folder the assemblies were loaded from, not the working
                // directory, so it stays the same if the working directory changes.
                return AppDomain.CurrentDomain.BaseDirectory;
            }
            catch (Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(AppFolderPath)}] Error during lazy initialization: {ex}");
                return null;
            }
        });

        /// <summary>
        /// Each getter runs its factory on first read. Reading UserConfigPathInProgramData also
        /// forces DWCInProgramDataFolderPath.
        /// </summary>
        public static string DWCInProgramDataFolderPath => _dwcInProgramDataFolderPathLazy.Value;
        public static string BRIVERIAInProgramFilesFolderPath => _briveriaInProgramFilesFolderPathLazy.Value;
        public static string UserConfigPathInProgramData => _userConfigPathInProgramDataLazy.Value;
        public static string UserConfigFolderPath => _userConfigFolderPathLazy.Value;
        public static string TempFolderPath => _tempFolderPathLazy.Value;

        public static string AppFolderPath => _appFolderPath.Value;
    }
}
