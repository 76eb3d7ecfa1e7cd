/*
 * Stores per-monitor app slot lists in a shared JSON file, keeps a separate flat list for the
 * light bar, and builds the list of launchable apps the user can pick from. Display settings flow
 * through GetAppSyncFilePath, LoadAllProfiles and SaveAllProfiles: every load reads the whole file
 * and upgrades or rebuilds it when needed, and every save rewrites the profiles of all devices,
 * which are matched by model name and serial number. Light bar settings use the parallel LB
 * methods, and the static IsFirstTimeCreateDisplayAppSyncJsonFile flag reports whether the last
 * LBLoadAppSync created that file. The app picker walks Start Menu shortcuts and installed
 * packages, sharing one processedItems list so that the same app is not listed twice, then sorts
 * the result, prepends a placeholder and numbers it. A game list is fetched over HTTP into the
 * static GameList, which stays empty until that fetch completes.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Management.Deployment;
using Windows.Storage;
using WPFLocalizeExtension.Engine;


namespace DisplayWidgetCenter;

public class AppSyncHelper
{
    /// <summary>
    /// Slot number of this row. Default display profiles hold slots 0 to 10, and light bar lists
    /// hold slots 1 to 10.
    /// </summary>
    public int AppSetID { get; set; }
    public string AppName { get; set; }
    /// <summary>
    /// Group chosen for this slot. Default rows use SplendidGroup.None.
    /// </summary>
    public SplendidGroup ModeName { get; set; }
    public string AppExeName { get; set; }
    public string AppExePath { get; set; }

    /// <summary>
    /// Parameterless constructor, which JsonSerializer uses when it reads lists of this type back
    /// from JSON before filling the property setters.
    /// </summary>
    public AppSyncHelper()
    {
    }

    public AppSyncHelper(int appSetID, string appName, SplendidGroup modeName, string appExeName, string appExePath)
    {
        AppSetID = appSetID;
        AppName = appName;
        ModeName = modeName;
        AppExeName = appExeName;
        AppExePath = appExePath;
    }

    // --- Self-contained JSON Helper Functions ---

    private static string GetAppSyncFilePath()
    {
        // Legacy location under the process working directory. It is used only as a source for a
        // one-time copy.
        string currentDirectory = Directory.GetCurrentDirectory();
        string exeConfigFilePath = Path.Combine(currentDirectory, "UserConfig");
        string appSyncFilePath = Path.Combine(exeConfigFilePath, "DisplayAppSync.json");

        // Preferred location under the folder given by CommonPathProvider. This is the path that
        // is always returned.
        string dWCInProgramDataFolderPath = CommonPathProvider.DWCInProgramDataFolderPath;
        string dWCConfigFilePath = Path.Combine(dWCInProgramDataFolderPath, "UserConfig");
        string jsonFile = Path.Combine(dWCConfigFilePath, "DisplayAppSync.json");

        if (!Directory.Exists(dWCConfigFilePath)) //取得 DWC 設定檔路徑失敗
        {
            try
            {
                // The directory is created here so that the copy below and later writes have a
                // target folder. If creation fails, the error is logged and the path is still
                // returned.
                Directory.CreateDirectory(dWCConfigFilePath);
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::GetAppSyncFilePath] CreateDirectory Error: {e.ToString()}");
            }
        }

        // The existing ProgramData file wins, and the legacy file is ignored once a copy exists.
        if (File.Exists(jsonFile))
        {
            return jsonFile;
        }
        else if (File.Exists(appSyncFilePath))
        {
            try
            {
                // Overwrite is set to true, but this branch runs only when jsonFile is missing.
                File.Copy(appSyncFilePath, jsonFile, true);
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::GetAppSyncFilePath] Copy Error: {e.ToString()}");
            }
        }
        // The same path is returned whether the copy failed or neither file exists. Callers test
        // File.Exists themselves: LoadAllProfiles creates a default file when the file is missing.
        return jsonFile;
    }

    /// <summary>
    /// Returns only the calling device's slot list. Through GetProfileForDevice this may first
    /// create, upgrade or extend the settings file on disk.
    /// </summary>
    public static List<AppSyncHelper> LoadAppSync(string currentModelName, string currentSN)
    {
        var allProfiles = GetProfileForDevice(currentModelName, currentSN);
        return allProfiles.AppList;
    }

    public static void SaveAppSyncSettings(List<AppSyncHelper> appList, string modelName, string sn)
    {
        // The full file is reloaded before saving so that profiles of other monitors survive the
        // rewrite. This call may itself write the file if it was missing, empty or in the old
        // format.
        var allProfiles = LoadAllProfiles(modelName, sn); // This ensures file exists and is V3 format

        // Find the profile for the current device
        var profileToUpdate = allProfiles.FirstOrDefault(p =>
            p.ModelName.Equals(modelName, StringComparison.OrdinalIgnoreCase) &&
            p.SN.Equals(sn, StringComparison.OrdinalIgnoreCase)
        );

        // Model and serial are compared ordinal and case-insensitive, so "ab1" and "AB1" refer to
        // the same profile.
        if (profileToUpdate != null)
        {
            // The caller's list is stored as given, with no padding to the 11 default slots.
            profileToUpdate.AppList = appList;
        }
        else
        {
            // No profile for this device yet: add one.
            var newProfile = new MonitorProfile { ModelName = modelName, SN = sn, AppList = appList };
            allProfiles.Add(newProfile);
        }
        // Every profile is written back, not just the changed one.
        SaveAllProfiles(allProfiles);
    }

    /// <summary>
    /// Loads ALL user profiles from the JSON file.
    /// CRITICAL: Also handles migration from the old V1/V2 format (List<AppSyncHelper>) to the
    /// new user profile format (List<MonitorProfile>).
    /// </summary>
    private static List<MonitorProfile> LoadAllProfiles(string currentModelName, string currentSN)
    {
        // Each call to GetAppSyncFilePath re-checks the folder and may copy the legacy file. It
        // runs again inside every SaveAllProfiles.
        string appSyncFilePath = GetAppSyncFilePath();

        if (!File.Exists(appSyncFilePath))
        {
            Log.Information($"[DisplayWidgetCenter::LoadAllProfiles] Settings file not found. Creating a new file with a default profile.");
            var defaultProfile = CreateDefaultProfile(currentModelName, currentSN);
            var profileList = new List<MonitorProfile> { defaultProfile };
            SaveAllProfiles(profileList);
            return profileList;
        }

        try
        {
            // Trim lets whitespace-only content and a padded "null" hit the empty-file branch
            // below.
            var jsonString = File.ReadAllText(appSyncFilePath).Trim();

            // JsonSerializer writes the literal null when a null list is serialized. That content,
            // or a blank file, is replaced with a one-device default file.
            if (string.IsNullOrWhiteSpace(jsonString) || jsonString.Equals("null", StringComparison.OrdinalIgnoreCase))
            {
                Log.Information($"[DisplayWidgetCenter::LoadAllProfiles] Settings file is empty. Creating a new default profile.");
                var defaultProfile = CreateDefaultProfile(currentModelName, currentSN);
                var profileList = new List<MonitorProfile> { defaultProfile };
                SaveAllProfiles(profileList);
                return profileList;
            }

            // --- Logic to determine file format ---
            if (jsonString.StartsWith("["))
            {
                // Format detection is textual. A profile list contains the quoted keys "ModelName"
                // and "SN". An old slot list only has "ModeName" and the other AppSyncHelper keys,
                // so it fails this test. An empty array "[]" also fails it and is migrated below,
                // which yields one profile holding only slot 0.
                if (jsonString.Contains("\"ModelName\"") && jsonString.Contains("\"SN\""))
                {
                    // It's already the new V3 format
                    Log.Information("[SettingsService] V3 format detected. Loading profiles.");
                    // A JSON null body here gives an empty profile list rather than null.
                    // GetProfileForDevice will then add a default profile for the device.
                    return JsonSerializer.Deserialize<List<MonitorProfile>>(jsonString) ?? new List<MonitorProfile>();
                }
                else
                {
                    // It's the OLD V1 format (List<AppSyncHelper>). Perform migration.
                    Log.Information("[DisplayWidgetCenter::LoadAllProfiles] V1 format (List<AppSyncHelper>) detected. Claiming and upgrading for the current device.");
                    // The old flat list is assigned to whichever device is loading at the moment
                    // of upgrade. Other monitors get defaults later through GetProfileForDevice.
                    var oldAppList = JsonSerializer.Deserialize<List<AppSyncHelper>>(jsonString) ?? new List<AppSyncHelper>();

                    // Slot 0 exists in every default profile. An old list lacking it gets an empty
                    // slot 0 at the front, so a list with slots 1 to 10 becomes 0 to 10.
                    if (!oldAppList.Any(a => a.AppSetID == 0))
                    {
                        oldAppList.Insert(0, new AppSyncHelper(0, "", SplendidGroup.None, "", ""));
                        Log.Information("[DisplayWidgetCenter::LoadAllProfiles] Added AppSetID: 0 entry during V1 to V3 upgrade.");
                    }

                    var newProfile = new MonitorProfile
                    {
                        ModelName = currentModelName,
                        SN = currentSN,
                        AppList = oldAppList
                    };

                    var upgradedProfileList = new List<MonitorProfile> { newProfile };
                    // The upgraded file is written immediately, so later loads take the V3 path.
                    SaveAllProfiles(upgradedProfileList);
                    return upgradedProfileList;
                }
            }
            else
            {
                // Content that is not a JSON array, for example an object starting with "{", is
                // routed to the recovery path in the catch block.
                throw new JsonException("Unknown or corrupt JSON format (not an array).");
            }
        }
        catch (Exception e)
        {
            // Any read, parse or migration failure ends here. The existing file is deleted and
            // replaced with a single default profile for the current device, and profiles stored
            // for other devices are lost.
            Log.Error($"[SettingsService::LoadAllProfiles] Error loading/converting settings. Creating a new default file. Error: {e.ToString()}");
            // A failed delete is only logged. SaveAllProfiles then tries to overwrite the file
            // anyway.
            try { File.Delete(appSyncFilePath); }
            catch (Exception deleteEx) { Log.Warning($"Failed to delete corrupted settings file: {deleteEx.Message}"); }

            var defaultProfile = CreateDefaultProfile(currentModelName, currentSN);
            var profileList = new List<MonitorProfile> { defaultProfile };
            SaveAllProfiles(profileList);
            return profileList;
        }
    }

    /// <summary>
    /// Finds and returns the profile for a specific device.
    /// If the device doesn't exist in the settings file, it creates a new default config for it.
    /// </summary>
    private static MonitorProfile GetProfileForDevice(string currentModelName, string currentSN)
    {
        // The returned list is the same instance that is saved below, so adding the new profile to
        // it keeps all existing profiles in the file.
        var allProfiles = LoadAllProfiles(currentModelName, currentSN);

        var deviceProfile = allProfiles.FirstOrDefault(p =>
            p.ModelName.Equals(currentModelName, StringComparison.OrdinalIgnoreCase) &&
            p.SN.Equals(currentSN, StringComparison.OrdinalIgnoreCase)
        );

        if (deviceProfile != null)
        {
            // Found an existing profile for this device
            return deviceProfile;
        }
        else
        {
            // No profile for this device yet, create a new one, add it, and save.
            Log.Information($"[DisplayWidgetCenter::GetProfileForDevice] No profile found for ModelName: {currentModelName} SN: {currentSN}. Creating a new default profile for this device.");
            // An unknown model and serial pair gets 11 empty slots, which are persisted right away
            // so that the next load finds them.
            var newProfile = CreateDefaultProfile(currentModelName, currentSN);
            allProfiles.Add(newProfile);
            SaveAllProfiles(allProfiles);
            return newProfile;
        }
    }

    /// <summary>
    /// Creates a default MonitorProfile for a device (11 rows, AppSetID 0 to 10).
    /// </summary>
    private static MonitorProfile CreateDefaultProfile(string modelName, string sn)
    {
        // Slot 0 is added separately and slots 1 to 10 come from the loop, giving 11 rows in
        // AppSetID order with empty names and paths.
        var appList = new List<AppSyncHelper>();
        appList.Add(new AppSyncHelper(0, "", SplendidGroup.None, "", ""));
        for (int i = 1; i <= 10; i++)
        {
            appList.Add(new AppSyncHelper(i, "", SplendidGroup.None, "", ""));
        }
        return new MonitorProfile { ModelName = modelName, SN = sn, AppList = appList };
    }

    /// <summary>
    /// Serializes the full list of profiles (V3 format) back to the shared JSON file.
    /// </summary>
    private static void SaveAllProfiles(List<MonitorProfile> profiles)
    {
        string appSyncFilePath = GetAppSyncFilePath();
        try
        {
            var options = new JsonSerializerOptions
            {
                WriteIndented = true,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            var jsonString = JsonSerializer.Serialize(profiles, options);
            // The whole file is replaced. Errors are only logged, so a failed save leaves the
            // previous content and callers are not told.
            File.WriteAllText(appSyncFilePath, jsonString);
        }
        catch (Exception e)
        {
            Log.Error($"[SettingsService::SaveAllProfiles] Error saving settings: {e.ToString()}");
        }
    }

    /// <summary>
    /// Same lookup and one-time legacy copy as GetAppSyncFilePath, but for the light bar file name.
    /// </summary>
    private static string LBGetAppSyncFilePath()
    {
        string currentDirectory = Directory.GetCurrentDirectory();
        string exeConfigFilePath = Path.Combine(currentDirectory, "UserConfig");
        string appSyncFilePath = Path.Combine(exeConfigFilePath, "LightBarAppSync.json");

        string dWCInProgramDataFolderPath = CommonPathProvider.DWCInProgramDataFolderPath;
        string dWCConfigFilePath = Path.Combine(dWCInProgramDataFolderPath, "UserConfig");
        string jsonFile = Path.Combine(dWCConfigFilePath, "LightBarAppSync.json");

        if (!Directory.Exists(dWCConfigFilePath)) //取得 DWC 設定檔路徑失敗
        {
            try
            {
                Directory.CreateDirectory(dWCConfigFilePath);
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::LBGetAppSyncFilePath] CreateDirectory Error: {e.ToString()}");
            }
        }

        if (File.Exists(jsonFile))
        {
            return jsonFile;
        }
        else if (File.Exists(appSyncFilePath))
        {
            try
            {
                File.Copy(appSyncFilePath, jsonFile, true);
            }
            catch (Exception e)
            {
                Log.Error($"[DisplayWidgetCenter::LBGetAppSyncFilePath] Copy Error: {e.ToString()}");
            }
        }

        return jsonFile;
    }

    /// <summary>
    /// Builds ten empty light bar slots numbered 1 to 10, with no slot 0, and writes them to disk
    /// immediately.
    /// </summary>
    private static List<AppSyncHelper> LBCreateAppSyncFile()
    {
        var newAppSyncSettings = new List<AppSyncHelper>
        {
            new AppSyncHelper(1, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(2, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(3, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(4, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(5, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(6, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(7, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(8, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(9, "", SplendidGroup.None, "", ""),
            new AppSyncHelper(10, "", SplendidGroup.None, "", "")
        };
        // Raising the flag here lets callers of LBLoadAppSync see that this call produced a new
        // file.
        IsFirstTimeCreateDisplayAppSyncJsonFile = true;
        LBSaveAppSyncSettings(newAppSyncSettings);
        return newAppSyncSettings;
    }

    /// <summary>
    /// Returns an empty list if any step throws, and otherwise whatever the file deserializes to.
    /// </summary>
    public static List<AppSyncHelper> LBLoadAppSync()
    {
        List<AppSyncHelper> appSyncList = new();
        try
        {
            string jsonFilePath = LBGetAppSyncFilePath();
            // The flag is cleared at the start of every load, so afterwards it is true only if
            // this load created the file.
            IsFirstTimeCreateDisplayAppSyncJsonFile = false;
            if (!File.Exists(jsonFilePath))
            {
                LBCreateAppSyncFile();
            }

            // The path was fetched before LBCreateAppSyncFile ran, so this read sees the freshly
            // written file when there was none before.
            var jsonString = File.ReadAllText(jsonFilePath);
            // Only the exact text null counts as an empty file. Unlike the display path, there is
            // no trimming and no blank-file check.
            if (jsonString == "null")
            {
                if (File.Exists(jsonFilePath)) // if file exist
                {
                    File.Delete(jsonFilePath); // delete json file
                }
                LBCreateAppSyncFile();
                // The file is re-read after recreation so that the deserialized list comes from
                // the new ten-slot content.
                jsonString = File.ReadAllText(jsonFilePath);
            }
            appSyncList = JsonSerializer.Deserialize<List<AppSyncHelper>>(jsonString);
        }
        catch (Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::LBLoadAppSync] Error: {e.ToString()}");
        }

        return appSyncList;
    }

    public static void LBSaveAppSyncSettings(List<AppSyncHelper> appsyncList)
    {
        string jsonFilePath = LBGetAppSyncFilePath();
        try
        {
            // Serialized compactly with default escaping, with no indenting and no relaxed
            // encoder.
            var jsonString = JsonSerializer.Serialize(appsyncList);
            File.WriteAllText(jsonFilePath, jsonString);
        }
        catch (Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::LBSaveAppSyncSettings] Error: {e.ToString()}");
        }
    }

    /// <summary>
    /// Fire-and-forget: GameList stays as it was, initially an empty list, until the download
    /// finishes, and it becomes an empty list if the fetch fails.
    /// </summary>
    public static async void LoadGameListFromCDN()
    {
        GameList = await FetchAndDeserializeJson("https://cdn.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/GameList.json");
    }

    private static async Task<List<AppSyncHelper>> FetchAndDeserializeJson(string url)
    {
        // Without any available network interface the request is skipped and an empty list is
        // returned.
        if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
        {
            return new List<AppSyncHelper>();
        }

        // A new HttpClient is created and disposed for each fetch.
        using (HttpClient client = new HttpClient())
        {
            try
            {
                string responseContent = await client.GetStringAsync(url);

                if (responseContent != null)
                {
                    // The response is parsed as the same slot type used for settings, so the game
                    // list reuses the AppSyncHelper fields.
                    return JsonSerializer.Deserialize<List<AppSyncHelper>>(responseContent);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::FetchAndDeserializeJson] Error: {ex.ToString()}");
            }
            // Reached after a logged failure. Network errors, HTTP errors and bad JSON all yield
            // an empty list rather than an exception.
            return new List<AppSyncHelper>();
        }
    }

    /// <summary>
    /// One selectable app in the picker list, built from a Start Menu shortcut, a package, or the
    /// placeholder row.
    /// </summary>
    public class AppItem
    {
        /// <summary>
        /// Text shown to the user. It can gain an exe suffix, for example "Foo (foo64)", when two
        /// apps share a name.
        /// </summary>
        public string Description { get; set; }
        public BitmapSource IconImage { get; set; }
        /// <summary>
        /// Unmodified name kept alongside Description. It is used with TargetExeName for duplicate
        /// detection.
        /// </summary>
        public string OriginDescription { get; set; }
        public string ShortcutFileName { get; set; }
        public string TargetExeName { get; set; }
        public string TargetExePath { get; set; }
        public string TargetIconPath { get; set; }
        /// <summary>
        /// Position in the final list, with 0 for the placeholder. It is set by AssignIndexToList.
        /// </summary>
        public int AppIndex { get; set; }
    }

    /// <summary>
    /// Written by LBCreateAppSyncFile and LBLoadAppSync. It is static, so it reflects the last
    /// light bar load in the process.
    /// </summary>
    public static bool IsFirstTimeCreateDisplayAppSyncJsonFile = false;
    public static List<AppSyncHelper> GameList = new();

    /// <summary>
    /// Returns the picker list, or null if any step outside the per-item handlers throws.
    /// </summary>
    public List<AppItem> GetAllAppShortcutData()
    {
        try
        {
            // This list is shared by all three sources. Items found earlier block later exact
            // duplicates, so the all-users folder takes precedence over the per-user folder.
            var processedItems = new List<AppItem>();
            string commonStartMenuPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs";
            string userStartMenuPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\Programs");
            Log.Information($"[DisplayWidgetCenter::GetAllAppShortcutData] GetAppShortcuts Start");
            var commonApps = GetAppShortcutsFromDirectory(commonStartMenuPath, processedItems);
            var userApps = GetAppShortcutsFromDirectory(userStartMenuPath, processedItems);

            var combinedApps = commonApps.Concat(userApps).ToList();
            // A null result means the package enumeration failed as a whole. The shortcut apps are
            // still returned.
            var uwpApps = this.GetUwpApps(processedItems);
            if (uwpApps != null)
            {
                combinedApps.AddRange(uwpApps);
            }
            // Sorting by the possibly renamed Description under the current culture happens before
            // the placeholder is inserted, so the placeholder stays first.
            combinedApps.Sort((x, y) => String.Compare(x.Description, y.Description, StringComparison.CurrentCulture));

            // The localized text is used when the dictionary value is a string. Otherwise the
            // English fallback is used.
            string chooseAppST = DeviceStatus.DeviceLanguageDictionary["ChooseApp_String"] as string ?? "Choose an app...";
            AppItem defaultItem = new AppItem
            {
                Description = chooseAppST,
                OriginDescription = chooseAppST,
                ShortcutFileName = "none",
                TargetExeName = "none",
                TargetExePath = "none",
                TargetIconPath = "none",
            };

            // Placeholder at the top with "none" in every path field. Only this row uses that
            // value.
            combinedApps.Insert(0, defaultItem);
            Log.Information($"[DisplayWidgetCenter::GetAllAppShortcutData] GetAppShortcuts End");

            // Numbering happens last. For sorted apps A and B, the result is placeholder 0, A 1, B
            // 2.
            return AssignIndexToList(combinedApps);
        }
        catch (Exception e)
        {
            Log.Error($"[DisplayWidgetCenter::GetAllAppShortcutData] Error: {e.ToString()}");
            return null;
        }
    }

    /// <summary>
    /// Depth-first walk: shortcuts in a folder are handled before its subfolders. The result holds
    /// only the items added from this folder and below, while processedItems grows across all
    /// calls.
    /// </summary>
    private List<AppItem> GetAppShortcutsFromDirectory(string directory, List<AppItem> processedItems)
    {
        var appList = new List<AppItem>();

        if (!Directory.Exists(directory)) return appList;

        // 1. Process .lnk files within the current directory.
        IEnumerable<string> shortcutFiles = new List<string>();
        try
        {
            // Only .lnk files directly in this folder are taken here. Subfolders are reached by
            // the recursion below.
            shortcutFiles = Directory.GetFiles(directory, "*.lnk");
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error getting files in '{directory}': {ex.Message}");
        }

        foreach (string shortcutPath in shortcutFiles)
        {
            try
            {
                // Resolve the shortcut's target path.
                string targetExePath = TryGetShortcutTargetPath(shortcutPath);

                // If we couldn't resolve to a valid, filterable .exe path, skip it.
                if (string.IsNullOrEmpty(targetExePath))
                {
                    Log.Debug($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Could not resolve target path for shortcut '{shortcutPath}'. Skipping.");
                    continue;
                }

                // The display name comes from the target executable's version resource, with the
                // shortcut's file name as the fallback.
                string baseFileDisplayName = FileVersionInfo.GetVersionInfo(targetExePath).FileDescription;
                if (string.IsNullOrWhiteSpace(baseFileDisplayName))
                {
                    baseFileDisplayName = Path.GetFileNameWithoutExtension(shortcutPath);
                }

                // --- Determine TargetExeName and Icon ---
                string iconSourcePath = targetExePath;
                string baseTargetExeName = Path.GetFileNameWithoutExtension(targetExePath);

                // The entry for this app itself is pointed at DisplayWidgetCenter.exe in the
                // working directory, for both its icon and its launch path.
                if (baseFileDisplayName.ToLower().Contains("displaywidget center"))
                {
                    iconSourcePath = Path.Combine(Directory.GetCurrentDirectory(), "DisplayWidgetCenter.exe");
                    baseTargetExeName = "DisplayWidgetCenter";
                }
                if (baseFileDisplayName.ToLower().Contains("microsoft teams classic"))
                {
                    // Only the exe name is changed for this entry. Its path and icon still come
                    // from the resolved target.
                    baseTargetExeName = "ms-teams";
                }
                // Skip apps with blacklisted descriptions like "Uninstall", "Installer", etc.
                if (IsFilteredOut(baseFileDisplayName, baseTargetExeName))
                {
                    continue;
                }

                // Shortcuts whose target yields no icon are dropped, so every listed app has an
                // image.
                BitmapSource iconImage = GetIconFromPath(iconSourcePath);

                if (iconImage == null)
                {
                    Log.Debug($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] No Icon for {iconSourcePath}. Skipping.");
                    continue;
                }
                AppItem currentItem = new AppItem
                {
                    Description = baseFileDisplayName,
                    IconImage = iconImage,
                    OriginDescription = baseFileDisplayName,
                    ShortcutFileName = Path.GetFileNameWithoutExtension(shortcutPath),
                    TargetExeName = baseTargetExeName,
                    TargetExePath = iconSourcePath,
                    TargetIconPath = iconSourcePath
                };

                // The scan does not stop at a name clash. Each earlier item with the same
                // OriginDescription and a different exe gets suffixed, and only an item matching
                // both name and exe makes this one a duplicate.
                bool alreadyExists = false;
                foreach (var processedItem in processedItems)
                {
                    if (currentItem.OriginDescription.Equals(processedItem.OriginDescription, StringComparison.OrdinalIgnoreCase) &&
                        currentItem.TargetExeName.Equals(processedItem.TargetExeName, StringComparison.OrdinalIgnoreCase))
                    {
                        alreadyExists = true;
                        break;
                    }
                    else if (currentItem.OriginDescription.Equals(processedItem.OriginDescription, StringComparison.OrdinalIgnoreCase) &&
                        !currentItem.TargetExeName.Equals(processedItem.TargetExeName, StringComparison.OrdinalIgnoreCase))
                    {
                        // A suffix is added only while Description still equals the origin, so a
                        // name is never suffixed twice. For example, "Foo" with exe foo64 meeting
                        // an earlier "Foo" with exe foo gives "Foo (foo64)" and "Foo (foo)".
                        if (currentItem.Description.Equals(currentItem.OriginDescription, StringComparison.OrdinalIgnoreCase))
                        {
                            currentItem.Description = $"{currentItem.OriginDescription} ({currentItem.TargetExeName})";
                        }
                        if (processedItem.Description.Equals(processedItem.OriginDescription, StringComparison.OrdinalIgnoreCase))
                        {
                            // This changes an item that may already sit in a list returned by an
                            // earlier call, since the same object is shared.
                            processedItem.Description = $"{processedItem.OriginDescription} ({processedItem.TargetExeName})";
                        }
                    }
                }

                if (!alreadyExists)
                {
                    appList.Add(currentItem);
                    processedItems.Add(currentItem); // Keep track of all added items across all folders
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error processing shortcut '{shortcutPath}' in '{directory}': {ex.Message}");
            }
        }

        // 2. Recursively process subdirectories.
        IEnumerable<string> subdirectories = new List<string>();
        try
        {
            subdirectories = Directory.GetDirectories(directory);
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error getting subdirectories in '{directory}': {ex.Message}");
        }

        foreach (var subDir in subdirectories)
        {
            // The shared processedItems is passed down so that duplicates across sibling folders
            // are also caught.
            appList.AddRange(GetAppShortcutsFromDirectory(subDir, processedItems));
        }

        return appList;
    }

    /// <summary>
    /// Case-insensitive substring test on both the name and the exe name. For example, "Foo
    /// Uninstaller" matches "uninstall", and so does an exe named setup_installer.
    /// </summary>
    private bool IsFilteredOut(string description, string exeName)
    {
        string[] forbiddenKeywords =
        {
            "uninstall",
            "powershell", // Generic PowerShell app files
            "installer"   // Generic installer files
        };

        string lowerDescription = description.ToLower();
        string lowerExeName = exeName.ToLower();

        foreach (var keyword in forbiddenKeywords)
        {
            if (lowerDescription.Contains(keyword) || lowerExeName.Contains(keyword))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tries to get the target path from a shortcut.
    /// </summary>
    private string TryGetShortcutTargetPath(string shortcutPath)
    {
        // These are declared outside the try so that finally can release whichever COM objects
        // were created, even after an early return.
        IWshRuntimeLibrary.IWshShell shell = null;
        IWshRuntimeLibrary.IWshShortcut shortcut = null;
        try
        {
            // Create the WshShell COM object.
            shell = (IWshRuntimeLibrary.IWshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
            shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);
            string targetPath = shortcut.TargetPath;

            if (string.IsNullOrWhiteSpace(targetPath))
            {
                return null;
            }

            // Resolve the target path
            targetPath = Environment.ExpandEnvironmentVariables(targetPath);
            if (!File.Exists(targetPath))
            {
                string alternativePath = null;
                // The "(x86)" form is tested first because "Program Files" is a substring of it.
                // Testing the shorter form first would turn an x86 path into "Program Files (x86)
                // (x86)". For example, a missing C:\Program Files (x86)\App\a.exe is retried as
                // C:\Program Files\App\a.exe.
                if (targetPath.Contains("Program Files (x86)"))
                {
                    alternativePath = targetPath.Replace("Program Files (x86)", "Program Files");
                }
                else if (targetPath.Contains("Program Files"))
                {
                    alternativePath = targetPath.Replace("Program Files", "Program Files (x86)");
                }

                if (alternativePath != null && File.Exists(alternativePath))
                {
                    targetPath = alternativePath;
                }
                else
                {
                    return null;
                }
            }

            // Only real .exe targets are kept. Targets such as .url, .bat or documents are
            // dropped, and so is cmd.exe in the system directory.
            if (!Path.GetExtension(targetPath).Equals(".exe", StringComparison.OrdinalIgnoreCase) ||
                targetPath.Equals(Path.Combine(Environment.SystemDirectory, "cmd.exe"), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            return targetPath;
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::TryGetShortcutTargetPath] Error for '{shortcutPath}': {ex.Message}");
            return null;
        }
        finally
        {
            // Release the COM objects.
            if (shortcut != null) Marshal.ReleaseComObject(shortcut);
            // The shortcut is released before the shell that created it.
            if (shell != null) Marshal.ReleaseComObject(shell);
        }
    }

    private BitmapSource GetIconFromPath(string exePath)
    {
        // Returns null for a missing path, for no associated icon, or on any conversion error.
        if (string.IsNullOrEmpty(exePath) || !File.Exists(exePath)) return null;
        try
        {
            using (System.Drawing.Icon appIcon = System.Drawing.Icon.ExtractAssociatedIcon(exePath))
            {
                if (appIcon != null)
                {
                    using (var bitmap = appIcon.ToBitmap())
                    using (var memory = new MemoryStream())
                    {
                        bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                        // Saving left the stream position at the end. It must be rewound, or the
                        // decoder reads nothing.
                        memory.Seek(0, SeekOrigin.Begin);
                        var image = new BitmapImage();
                        image.BeginInit();
                        // OnLoad decodes the whole stream during EndInit, so the image remains
                        // valid after the using blocks dispose the stream.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.StreamSource = memory;
                        image.EndInit();
                        // Freezing makes the image read-only and usable from threads other than
                        // the one that created it.
                        image.Freeze();
                        return image;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::GetIconFromPath] Error for '{exePath}': {ex.Message}");
        }
        return null;
    }

    /// <summary>
    /// Changes the items in place and returns the same list. The index equals the list position.
    /// </summary>
    private List<AppItem> AssignIndexToList(List<AppItem> appList)
    {
        for (int i = 0; i < appList.Count; i++)
        {
            appList[i].AppIndex = i;
        }
        return appList;
    }
    private List<AppItem> GetUwpApps(List<AppItem> processedItems)
    {
        var uwpApps = new List<AppItem>();

        try
        {
            var packageManager = new PackageManager();
            // Enumerates the packages registered for the current Windows user, identified by that
            // user's security identifier.
            var packages = packageManager.FindPackagesForUser(WindowsIdentity.GetCurrent().User.Value);
            foreach (var package in packages)
            {
                try
                {
                    string manifestPath = Path.Combine(package.InstalledLocation.Path, "AppxManifest.xml");
                    if (!File.Exists(manifestPath))
                        continue;

                    var doc = new System.Xml.XmlDocument();
                    // With no resolver, loading the manifest does not fetch external DTDs or
                    // entities.
                    doc.XmlResolver = null;
                    doc.Load(manifestPath);

                    var nsManager = new System.Xml.XmlNamespaceManager(doc.NameTable);
                    nsManager.AddNamespace("appx", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
                    nsManager.AddNamespace("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10");

                    // 取得第一個 <Application> 節點
                    var appNode = doc.SelectSingleNode("/appx:Package/appx:Applications/appx:Application", nsManager);
                    if (appNode == null)
                        continue;

                    var exeAttr = appNode.Attributes["Executable"];
                    string executable = exeAttr?.Value;

                    string displayName = package.DisplayName;
                    string description = package.Description;

                    if (string.IsNullOrWhiteSpace(displayName))
                        continue;

                    // With no Executable attribute, the item has no exe path and is named after
                    // the package identity instead.
                    string targetExePath = string.IsNullOrEmpty(executable)
                        ? null
                        : Path.Combine(package.InstalledLocation.Path, executable);

                    string targetExeName = string.IsNullOrEmpty(executable)
                        ? package.Id.Name
                        : Path.GetFileNameWithoutExtension(executable);

                    AppItem item = new AppItem()
                    {
                        Description = displayName,
                        OriginDescription = string.IsNullOrWhiteSpace(description) ? displayName : description,
                        ShortcutFileName = displayName,
                        TargetExeName = targetExeName,
                        TargetExePath = targetExePath,
                    };

                    // For this one package, the icon comes from its 150x150 tile image, and the
                    // launch target becomes ApplicationFrameHost.exe.
                    if (manifestPath.ToLower().Contains("armourycrate"))
                    {
                        // 找出 Square150x150Logo 的相對圖片路徑
                        var logoAttr = doc.SelectSingleNode("//uap:VisualElements/@Square150x150Logo", nsManager);
                        if (logoAttr != null)
                        {
                            string relativeLogoPath = logoAttr.Value; // ex: "Images\\Square150x150Logo.png"
                            string logoFullPath = Path.Combine(package.InstalledLocation.Path, relativeLogoPath);
                            // The logo path is relative to the install folder. A missing file
                            // yields no image, and the exe icon fallback below applies.
                            item.IconImage = LoadBitmap(logoFullPath);
                        }

                        item.TargetExeName = "ApplicationFrameHost";
                        item.TargetExePath = @"C:\Windows\System32\ApplicationFrameHost.exe";
                    }

                    // The exe icon is used when no tile image was loaded.
                    if (item.IconImage == null && !string.IsNullOrEmpty(targetExePath))
                        item.IconImage = GetIconFromPath(targetExePath);

                    if (item.IconImage == null)
                        continue;

                    // Unlike shortcuts, packages are checked only for exact name and exe matches.
                    // Name clashes are not suffixed here.
                    if (!processedItems.Any(p => p.OriginDescription.Equals(item.OriginDescription, StringComparison.OrdinalIgnoreCase) &&
                        p.TargetExeName.Equals(item.TargetExeName, StringComparison.OrdinalIgnoreCase)))
                    {
                        uwpApps.Add(item);
                        processedItems.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // A failure in one package is logged and skipped, and the rest are still
                    // processed.
                    Log.Error($"[DisplayWidgetCenter::GetUwpApps] Failed to process package '{package.Id.Name}': {ex.Message}");
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::GetUwpApps] Error: {ex.ToString()}");
            // Null signals that the enumeration itself failed. GetAllAppShortcutData then
            // continues without packages.
            return null;
        }

        return uwpApps;
    }
    private BitmapSource LoadBitmap(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return null;

        try
        {
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // The file path becomes an absolute file URI.
            bitmap.UriSource = new Uri(path);
            // OnLoad reads the file fully during EndInit, so the file is not kept open afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze(); // 可選：若跨執行緒使用
            return bitmap;
        }
        catch (Exception ex)
        {
            Log.Error($"[DisplayWidgetCenter::LoadBitmap] Error loading image: {ex.ToString()}");
            return null;
        }
    }
}
