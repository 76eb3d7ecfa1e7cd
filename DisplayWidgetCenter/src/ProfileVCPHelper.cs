using System;
using System.IO;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Writes a saved display profile back to a monitor. A profile is an export file
    /// ({"ModelName":..., "vcp":{...}}, written with the profile code list) kept in the model's
    /// profile folder (ProfileNamesHelper); AppSyncChecker applies it when its app comes to the
    /// foreground.
    /// </summary>
    public class ProfileVCPHelper
    {
        private readonly ImportExportManager importExportManager;
        private readonly VCPAPI vcpAPI = new VCPAPI();
        private readonly string profileFolderPath;

        /// <summary>
        /// A null manager gets its own; a null folder means each model's folder under ProgramData
        /// (ProfileNamesHelper.GetDisplayProfileFolderPath).
        /// </summary>
        public ProfileVCPHelper(ImportExportManager importExportManager, string profileFolderPath)
        {
            this.importExportManager = importExportManager ?? new ImportExportManager();
            this.profileFolderPath = profileFolderPath;
        }

        /// <summary>
        /// False when the profile file is missing, is not an export, holds none of the line's codes
        /// or a write fails; true once every value is written. As import does, the file's picture
        /// mode goes on first and is given 3 s to settle, so the values land in that mode; that
        /// leaves most of AppSyncChecker's 20 s apply timeout to the values. A file without a mode
        /// leaves the monitor's.
        /// </summary>
        public async Task<bool> ApplyProfileFromDiskAsync(IntPtr hMonitor, string profileName, string modelName, ProductLine productLine)
        {
            try
            {
                string folderPath = profileFolderPath ?? ProfileNamesHelper.GetDisplayProfileFolderPath(modelName);
                if (!ProfileNamesHelper.ProfileFileExists(folderPath, profileName))
                {
                    Log.Warning($"[ProfileVCPHelper::ApplyProfileFromDiskAsync] Profile '{profileName}' not found in {folderPath}");
                    return false;
                }

                string json = File.ReadAllText(ProfileNamesHelper.ResolveProfileFilePath(folderPath, profileName));
                if (!ImportExportDataHelper.IsExportFile(json))
                {
                    return false;
                }

                var values = importExportManager.ParseJsonAndGetValues(json, productLine, true);
                if (values == null || values.Count == 0)
                {
                    return false;
                }

                // The import below skips the mode code (0xDC, 0xE3 on ProArt), so the file's mode,
                // which the profile code list keeps, is written here first.
                if (values.TryGetValue(productLine == ProductLine.ProArt ? "E3" : "DC", out string mode))
                {
                    if (!vcpAPI.SetDisplayMode(hMonitor, Convert.ToUInt32(mode), productLine, DisplayVariables.IsSRGBCalibration))
                    {
                        return false;
                    }
                    await Task.Delay(3000);
                }
                return await importExportManager.ImportVCPSettingsFromDictionary(hMonitor, values, productLine);
            }
            catch (Exception ex)
            {
                Log.Error("[ProfileVCPHelper::ApplyProfileFromDiskAsync] Error: " + ex.ToString());
                return false;
            }
        }
    }
}
