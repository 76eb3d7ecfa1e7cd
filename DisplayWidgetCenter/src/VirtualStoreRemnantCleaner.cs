using System;
using System.IO;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// A process without rights that writes under Program Files is redirected by UAC to
    /// %LOCALAPPDATA%\VirtualStore. A mirror of the VirtualScreen install folder left there shadows
    /// the installed files for this user, so it is removed before the Virtual Screen page starts.
    /// </summary>
    internal static class VirtualStoreRemnantCleaner
    {
        internal const string VirtualScreenInstallFolderName = "VirtualScreenWithXRealSDK";

        public static void RemoveVirtualScreenMirrorIfPresent()
        {
            try
            {
                var mirror = GetVirtualScreenMirrorPath();
                if (mirror != null && Directory.Exists(mirror))
                {
                    Directory.Delete(mirror, true);
                    Log.Information("[VirtualStoreRemnantCleaner] Removed VirtualStore mirror: " + mirror);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("[VirtualStoreRemnantCleaner] Failed to remove the VirtualStore mirror: " + ex);
            }
        }

        /// <summary>
        /// %LOCALAPPDATA%\VirtualStore\&lt;install folder without its drive&gt;\VirtualScreenWithXRealSDK,
        /// or null when the install folder is unknown.
        /// </summary>
        internal static string GetVirtualScreenMirrorPath()
        {
            var installRoot = CommonPathProvider.BRIVERIAInProgramFilesFolderPath;
            if (string.IsNullOrWhiteSpace(installRoot))
            {
                return null;
            }

            var fullRoot = Path.GetFullPath(installRoot);
            var relative = fullRoot.Substring(Path.GetPathRoot(fullRoot).Length);
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "VirtualStore",
                relative,
                VirtualScreenInstallFolderName);
        }
    }
}
