/*
 * Locates the virtual screen settings folder and wires the mode profile repository to its settings
 * file, its wallpaper library and a Serilog warning adapter. Each call builds a fresh repository.
 * The game mode ratio helpers catch every exception and log it instead of throwing: loading falls
 * back to "32:9", and saving only logs.
 */
using System;
using System.IO;
using Serilog;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    public static class VirtualScreenUserSettingsStore
    {
        private const string UserSettingsFolderName = "VirtualScreenSettings";
        private const string UserSettingsFileName = "UserSettings.json";

        internal static ModeProfileRepository CreateModeProfileRepository()
        {
            var wallpaperLibrary = CreateWallpaperLibrary();
            return new ModeProfileRepository(
                new PhysicalModeProfileStorage(GetUserSettingsFilePath()),
                new SerilogModeProfileLog(),
                wallpaperLibrary);
        }

        internal static WallpaperLibrary CreateWallpaperLibrary()
        {
            // The library lives in a WallpaperLibrary subfolder of the same settings folder that
            // holds the settings file.
            return new WallpaperLibrary(
                Path.Combine(GetVirtualScreenSettingsFolderPath(), "WallpaperLibrary"));
        }


        internal static string LoadGameModeRatio()
        {
            try
            {
                return CreateModeProfileRepository().GetGameModeRatio();
            }
            catch (Exception ex)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(VirtualScreenUserSettingsStore)}] Failed to load Game mode ratio. Falling back to 32:9. Error: {ex}");
            }

            return "32:9";
        }

        internal static void SaveGameModeRatio(string ratio)
        {
            try
            {
                CreateModeProfileRepository().SaveGameModeRatio(ratio);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::{nameof(VirtualScreenUserSettingsStore)}] Failed to save Game mode ratio: {ex}");
            }
        }

        private static string GetUserSettingsFilePath()
        {
            return Path.Combine(GetVirtualScreenSettingsFolderPath(), UserSettingsFileName);
        }

        private static string GetVirtualScreenSettingsFolderPath()
        {
            // Uses the provider's root when it is non-blank; otherwise it falls back to a fixed
            // folder under the machine-wide application data folder. Either way the settings
            // subfolder is appended.
            var commonRoot = CommonPathProvider.DWCInProgramDataFolderPath;
            if (string.IsNullOrWhiteSpace(commonRoot))
            {
                commonRoot = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "BRIVERIA",
                    "DisplayWidgetCenter");
            }

            return Path.Combine(commonRoot, UserSettingsFolderName);
        }

        /// <summary>
        /// Adapts the repository's log interface to Serilog, tagging each warning with the
        /// repository name and appending the exception.
        /// </summary>
        private sealed class SerilogModeProfileLog : IModeProfileLog
        {
            public void Warning(string message, Exception exception)
            {
                Log.Warning($"[DisplayWidgetCenter::{nameof(ModeProfileRepository)}] {message} Error: {exception}");
            }
        }
    }
}
