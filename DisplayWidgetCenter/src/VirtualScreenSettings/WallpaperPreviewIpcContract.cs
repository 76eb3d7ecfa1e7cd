/*
 * Builds the wallpaper preview command by reusing the camera background payload and only renaming
 * the method.
 */
using DisplayIpc;
using System;

namespace DisplayWidgetCenter.VirtualScreenSettings
{
    /// <summary>
    /// Builds the wallpaper preview command; only the preset and custom
    /// skybox modes are accepted.
    /// </summary>
    internal static class WallpaperPreviewIpcContract
    {
        public const string MethodName = "PreviewWallpaper";
        public const string PresetMode = "PresetSkybox";
        public const string CustomMode = "CustomSkybox";

        public static AirVisionCommand CreateCommand(string mode, string fileName)
        {
            // These ordinal checks reject "Off" and every other mode, so the shared builder always
            // takes its branch that requires a file name.
            if (!string.Equals(mode, PresetMode, StringComparison.Ordinal) &&
                !string.Equals(mode, CustomMode, StringComparison.Ordinal))
            {
                throw new ArgumentException(
                    "Wallpaper preview mode must be PresetSkybox or CustomSkybox.",
                    nameof(mode));
            }

            var command = SetCameraBackgroundIpcContract.CreateCommand(mode, fileName);
            command.Method = MethodName;
            return command;
        }
    }
}
