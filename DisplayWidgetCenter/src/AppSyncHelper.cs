/*
 * Keeps per-device maps from app to slot in one JSON file under the program-data config folder,
 * and rewrites that file whenever a read creates, upgrades or repairs its content. Every display
 * read and save goes through LoadAllProfiles. It turns the file into a list of MonitorProfile
 * entries, each with exactly 11 slots (0..10), before any lookup by model and serial number. The
 * light bar uses a separate flat slot list with lighter handling. The game list is kept in a local
 * cache and downloaded again only when a version string stored inside the list is older than the
 * remote one. The result lands in the static GameList. The instance methods build an indexed,
 * sorted list of launchable apps from Start Menu shortcuts and packaged apps, with icons ready for
 * WPF.
 */
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace DisplayWidgetCenter
{    
    /// <summary>
    /// One slot entry, used three ways: in display profiles, in the light-bar list, and as a
    /// game-list row. In the game-list row, AppExeName of the entry named by
    /// ListVersionSentinelAppName carries the list version.
    /// </summary>
    public class AppSyncHelper
    {
        /// <summary>
        /// Slot number. In display profiles, normalization keeps only values
        /// 0..DisplayAppSyncMaxSlot, and the list position is rebuilt to equal this value.
        /// </summary>
        public int AppSetID { get; set; }
        public string AppName { get; set; }
        /// <summary>
        /// Newly created or padded slots always get SplendidGroup.None.
        /// </summary>
        public SplendidGroup ModeName { get; set; }

        /// <summary>
        /// Nullable, so older files that lack the property still load. Reading and writing go
        /// through the converter named on the attribute.
        /// </summary>
        [JsonPropertyName("eSportModeName")]
        [JsonConverter(typeof(FlexibleNullableSplendidGroupConverter))]
        public SplendidGroup? ESportModeName { get; set; }
        /// <summary>
        /// Normalization turns null in this field and the two exe fields into empty strings, so
        /// loaded display entries never carry null there.
        /// </summary>
        public string SavedProfileName { get; set; }
        public string AppExeName { get; set; }
        public string AppExePath { get; set; }

        /// <summary>
        /// Needed by JsonSerializer, which builds entries through the public parameterless
        /// constructor when a type has several.
        /// </summary>
        public AppSyncHelper() { }

        /// <summary>
        /// savedProfileName defaults to empty so the light-bar defaults can omit it.
        /// </summary>
        public AppSyncHelper(int appSetID, string appName, SplendidGroup modeName, string appExeName, string appExePath, string savedProfileName = "")
        {
            AppSetID = appSetID;
            AppName = appName;
            ModeName = modeName;
            SavedProfileName = savedProfileName;
            AppExeName = appExeName;
            AppExePath = appExePath;
        }

        /// <summary>
        /// Highest slot index. Display lists therefore hold 11 entries (0..10), while the light-bar
        /// default holds 10 (1..10).
        /// </summary>
        private const int DisplayAppSyncMaxSlot = 10;
        /// <summary>
        /// Matched after ToLower, so "ListVersion" or "LISTVERSION" in the game list also marks the
        /// version entry.
        /// </summary>
        private const string ListVersionSentinelAppName = "listversion";

        /// <summary>
        /// Always returns the program-data path, even when that file doesn't exist yet or the copy
        /// failed. A copy in the working directory is used only to seed a missing program-data
        /// file, once.
        /// </summary>
        private static string GetAppSyncFilePath()
        {
            string pathFromMonitor = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "DisplayAppSync.json");
            string userConfigDir = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string newAppSyncPath = Path.Combine(userConfigDir, "DisplayAppSync.json");

            // A failed directory creation is only logged. The later write then fails and is logged
            // by the saver, so callers get in-memory data only.
            if (!Directory.Exists(userConfigDir))
            {
                try { Directory.CreateDirectory(userConfigDir); }
                catch (Exception ex) { Log.Error($"[DisplayWidgetCenter::GetAppSyncFilePath] CreateDirectory Error: {ex}"); }
            }

            // Once the program-data file exists, the working-directory copy is never consulted
            // again, even if it is newer.
            if (File.Exists(newAppSyncPath))
                return newAppSyncPath;

            if (File.Exists(pathFromMonitor))
            {
                // Overwrite is allowed in case the target appears between the existence check and
                // the copy.
                try { File.Copy(pathFromMonitor, newAppSyncPath, true); }
                catch (Exception ex) { Log.Error($"[DisplayWidgetCenter::GetAppSyncFilePath] Copy Error: {ex}"); }
            }

            return newAppSyncPath;
        }

        /// <summary>
        /// Reading can write: it may create the file, upgrade a legacy layout, or append a profile
        /// for an unknown device before it returns that device's slot list.
        /// </summary>
        public static List<AppSyncHelper> LoadAppSync(string currentModelName, string currentSN)
        {
            var profile = GetProfileForDevice(currentModelName, currentSN);
            return profile.AppList;
        }

        /// <summary>
        /// Saves the AppList into the MonitorProfile of this device
        /// </summary>
        public static void SaveAppSyncSettings(List<AppSyncHelper> appList, string modelName, string sn)
        {
            // Everything is loaded first so profiles of other devices survive the full-file
            // rewrite. This load can itself rewrite the file before the save below.
            var allProfiles = LoadAllProfiles(modelName, sn);

            // Find existing profile for this device
            var existingProfile = allProfiles.FirstOrDefault(p =>
                p.ModelName.Equals(modelName, StringComparison.OrdinalIgnoreCase) &&
                p.SN.Equals(sn, StringComparison.OrdinalIgnoreCase));

            if (existingProfile != null)
            {
                // Update existing profile's AppList
                existingProfile.AppList = appList;
            }
            else
            {
                // Create new profile for this device
                var newProfile = new MonitorProfile
                {
                    ModelName = modelName,
                    SN = sn,
                    AppList = appList
                };
                allProfiles.Add(newProfile);
            }

            // Rewrites the whole file. Errors are logged inside and not surfaced here.
            SaveAllProfiles(allProfiles);
        }

        /// <summary>
        /// Always returns at least one profile. Missing, empty or "null" files and corrupt files
        /// become a single default profile for the current device. A legacy array of slot entries
        /// is claimed by the current device. A profile array is normalized and saved back only if
        /// normalization changed something.
        /// </summary>
        private static List<MonitorProfile> LoadAllProfiles(string currentModelName, string currentSN)
        {
            string settingsFilePath = GetAppSyncFilePath();

            // Scenario A: File does not exist.
            if (!File.Exists(settingsFilePath))
            {
                Log.Information("[DisplayWidgetCenter::LoadAllProfiles] Settings file not found. Creating a new file with a default profile.");
                var defaultProfile = CreateDefaultProfile(currentModelName, currentSN);
                var newProfilesList = new List<MonitorProfile> { defaultProfile };
                SaveAllProfiles(newProfilesList);
                return newProfilesList;
            }

            try
            {
                // Trimming lets leading whitespace pass the '[' test and lets " null " match the
                // empty case.
                string json = File.ReadAllText(settingsFilePath).Trim();

                // Scenario B: File exists but is empty or "null".
                if (string.IsNullOrWhiteSpace(json) || json.Equals("null", StringComparison.OrdinalIgnoreCase))
                {
                    Log.Information("[DisplayWidgetCenter::LoadAllProfiles] Settings file is empty. Creating a new default profile.");
                    var newProfile = CreateDefaultProfile(currentModelName, currentSN);
                    var newProfilesList = new List<MonitorProfile> { newProfile };
                    SaveAllProfiles(newProfilesList);
                    return newProfilesList;
                }

                // Check if it's a JSON array (starts with '[')
                if (json.StartsWith("["))
                {
                    // Try deserializing as List<MonitorProfile> (V2 format)
                    List<MonitorProfile> loadedProfiles = null;
                    try
                    {
                        // With default options, unknown properties are ignored. An array of slot
                        // entries can therefore deserialize here without error, giving profiles
                        // whose ModelName, SN and AppList are all unset, which is why the content
                        // check follows.
                        loadedProfiles = System.Text.Json.JsonSerializer.Deserialize<List<MonitorProfile>>(json);
                    }
                    catch
                    {
                        loadedProfiles = null;
                    }

                    // Check if it's V2 format (list with properties) or V1 format (list of app items)
                    if (loadedProfiles != null && loadedProfiles.Any())
                    {
                        // Check if any item looks like a valid profile (has properties that aren't empty strings)
                        var hasValidProfile = loadedProfiles.Any(p =>
                            p != null && (!string.IsNullOrWhiteSpace(p.ModelName) ||
                                          !string.IsNullOrWhiteSpace(p.SN) ||
                                          p.AppList != null));

                        if (hasValidProfile)
                        {
                            bool changed = false;
                            // Blank model or serial values are filled with the current device's,
                            // and every slot list is rebuilt to 0..10. Saving only on change
                            // avoids a rewrite on every load of an up-to-date file.
                            var normalizedProfiles = NormalizeProfilesToCurrentSchema(loadedProfiles, currentModelName, currentSN, out changed);
                            if (changed)
                            {
                                SaveAllProfiles(normalizedProfiles);
                                Log.Information("[DisplayWidgetCenter::LoadAllProfiles] Legacy monitor profile data upgraded to current schema.");
                            }
                            return normalizedProfiles;
                        }
                    }

                    // V1 format: JSON array of AppSyncHelper objects
                    Log.Information("[DisplayWidgetCenter::LoadAllProfiles] V1 format (List<AppSyncHelper>) detected. Claiming and upgrading for the current device.");

                    // Claim this V1 file for the current device.
                    var oldAppList = JsonSerializer.Deserialize<List<AppSyncHelper>>(json) ?? new List<AppSyncHelper>();
                    bool changedV1;
                    // Legacy lists are reshaped like any other: nulls, out-of-range and duplicate
                    // slots are dropped, and missing slots 0..10 are padded.
                    var normalizedAppList = NormalizeAppListToCurrentSchema(oldAppList, out changedV1);

                    var upgradedProfile = new MonitorProfile
                    {
                        ModelName = currentModelName,
                        SN = currentSN,
                        AppList = normalizedAppList
                    };
                    var upgradedList = new List<MonitorProfile> { upgradedProfile };

                    // Save immediately to perform the upgrade and prevent re-triggering.
                    SaveAllProfiles(upgradedList);
                    return upgradedList;
                }
                else
                {
                    // Unknown format that's not an array
                    throw new JsonException("Unknown or corrupt JSON format (not an array).");
                }
            }
            catch (Exception ex)
            {
                // Scenario D: Unexpected format or corrupt file.
                Log.Error($"[SettingsService::LoadAllProfiles] Error loading/converting settings. Creating a new default file. Error: {ex}");
                // Deleting first means a file that can't be parsed doesn't linger. If deletion
                // fails, the save below still overwrites it. Profiles of every other device in
                // that file are dropped in this path.
                try
                {
                    File.Delete(settingsFilePath);
                }
                catch (Exception deleteEx)
                {
                    Log.Warning($"Failed to delete corrupted settings file: {deleteEx.Message}");
                }
                var defaultProfile = CreateDefaultProfile(currentModelName, currentSN);
                var newProfilesList = new List<MonitorProfile> { defaultProfile };
                SaveAllProfiles(newProfilesList);
                return newProfilesList;
            }
        }

        /// <summary>
        /// Loads, then looks up the device. Any returned profile object belongs to a list that has
        /// just been written or matches the file.
        /// </summary>
        private static MonitorProfile GetProfileForDevice(string currentModelName, string currentSN)
        {
            var allProfiles = LoadAllProfiles(currentModelName, currentSN);
            // The first match wins, so a later duplicate profile for the same device is never
            // returned.
            var currentProfile = allProfiles.FirstOrDefault(p =>
                p.ModelName.Equals(currentModelName, StringComparison.OrdinalIgnoreCase) &&
                p.SN.Equals(currentSN, StringComparison.OrdinalIgnoreCase));

            if (currentProfile != null)
            {
                return currentProfile;
            }

            // Scenario C: File exists, but no profile for this device. Create and save one.
            Log.Information($"[DisplayWidgetCenter::GetProfileForDevice] No profile found for ModelName: {currentModelName} SN: {currentSN}. Creating a new default profile for this device.");
            // The new profile is appended and everything is saved, so the next call finds it
            // instead of creating another.
            var newDevice = CreateDefaultProfile(currentModelName, currentSN);
            allProfiles.Add(newDevice);
            SaveAllProfiles(allProfiles);
            return newDevice;
        }

        /// <summary>
        /// Builds 11 empty entries, slots 0..10, all with empty names and paths and
        /// SplendidGroup.None. This already matches what normalization produces, so a fresh default
        /// never counts as changed.
        /// </summary>
        private static MonitorProfile CreateDefaultProfile(string modelName, string sn)
        {
            // Slot 0 is kept as a placeholder entry ahead of the ten real slots.
            var defaultAppList = new List<AppSyncHelper>();
            // No "None" select from drop-down list, get data fail
            defaultAppList.Add(new AppSyncHelper(0, "", SplendidGroup.None, "", "", ""));
            // Add slot 1-10
            for (int i = 1; i <= DisplayAppSyncMaxSlot; i++)
            {
                defaultAppList.Add(new AppSyncHelper(i, "", SplendidGroup.None, "", "", ""));
            }

            return new MonitorProfile
            {
                ModelName = modelName,
                SN = sn,
                AppList = defaultAppList
            };
        }

        private static void SaveAllProfiles(List<MonitorProfile> profiles)
        {
            string settingsFilePath = GetAppSyncFilePath();
            try
            {
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
                };
                string json = System.Text.Json.JsonSerializer.Serialize(profiles, options);
                File.WriteAllText(settingsFilePath, json);
            }
            catch (Exception ex)
            {
                Log.Error($"[SettingsService::SaveAllProfiles] Error saving settings: {ex}");
            }
        }

        /// <summary>
        /// Builds new MonitorProfile objects rather than editing the inputs. Null profiles are
        /// dropped. Blank identity fields are replaced by the current device's. Any difference sets
        /// changed. Example: {ModelName:"", SN:"X1"} with current model "M" becomes {M, X1} and
        /// changed is true. Several blank profiles would all take the current identity, and lookups
        /// then return the first.
        /// </summary>
        private static List<MonitorProfile> NormalizeProfilesToCurrentSchema(
            List<MonitorProfile> profiles,
            string currentModelName,
            string currentSN,
            out bool changed)
        {
            changed = false;
            var normalizedProfiles = new List<MonitorProfile>();

            foreach (var profile in profiles)
            {
                if (profile == null)
                {
                    changed = true;
                    continue;
                }

                string normalizedModelName = string.IsNullOrWhiteSpace(profile.ModelName)
                    ? currentModelName
                    : profile.ModelName;
                string normalizedSN = string.IsNullOrWhiteSpace(profile.SN)
                    ? currentSN
                    : profile.SN;

                // Ordinal comparison against the value before replacement. A null or
                // whitespace-only field that was replaced therefore always counts as a change.
                if (!string.Equals(normalizedModelName, profile.ModelName, StringComparison.Ordinal) ||
                    !string.Equals(normalizedSN, profile.SN, StringComparison.Ordinal))
                {
                    changed = true;
                }

                var normalizedAppList = NormalizeAppListToCurrentSchema(profile.AppList, out bool appListChanged);
                if (appListChanged)
                {
                    changed = true;
                }

                normalizedProfiles.Add(new MonitorProfile
                {
                    ModelName = normalizedModelName,
                    SN = normalizedSN,
                    AppList = normalizedAppList
                });
            }

            // A list made only of null entries still yields one usable profile.
            if (!normalizedProfiles.Any())
            {
                normalizedProfiles.Add(CreateDefaultProfile(currentModelName, currentSN));
                changed = true;
            }

            return normalizedProfiles;
        }

        /// <summary>
        /// Returns exactly 11 entries ordered by slot 0..10. It drops nulls and slots outside
        /// 0..10, and keeps the first of any duplicate slot. Null strings become empty, and missing
        /// slots are padded. Example: entries for slots 3, 3 and 12 give changed = true, the first
        /// slot-3 entry at index 3, and ten padded entries.
        /// </summary>
        private static List<AppSyncHelper> NormalizeAppListToCurrentSchema(
            List<AppSyncHelper> appList,
            out bool changed)
        {
            changed = false;
            // Keyed by AppSetID, which is what enforces one entry per slot.
            var normalizedSlots = new Dictionary<int, AppSyncHelper>();

            if (appList != null)
            {
                foreach (var app in appList)
                {
                    if (app == null)
                    {
                        changed = true;
                        continue;
                    }

                    if (app.AppSetID < 0 || app.AppSetID > DisplayAppSyncMaxSlot)
                    {
                        changed = true;
                        continue;
                    }

                    if (!normalizedSlots.ContainsKey(app.AppSetID))
                    {
                        // Values are captured before coalescing so a null that was replaced can be
                        // detected. An entry whose strings were already non-null leaves changed
                        // untouched.
                        string originalAppName = app.AppName;
                        string originalAppExeName = app.AppExeName;
                        string originalAppExePath = app.AppExePath;
                        string originalSavedProfileName = app.SavedProfileName;

                        // Coalescing edits the entry objects in place, so the caller's list sees
                        // the empty strings too.
                        app.AppName = app.AppName ?? string.Empty;
                        app.AppExeName = app.AppExeName ?? string.Empty;
                        app.AppExePath = app.AppExePath ?? string.Empty;
                        app.SavedProfileName = app.SavedProfileName ?? string.Empty;

                        if (!string.Equals(originalAppName, app.AppName, StringComparison.Ordinal) ||
                            !string.Equals(originalAppExeName, app.AppExeName, StringComparison.Ordinal) ||
                            !string.Equals(originalAppExePath, app.AppExePath, StringComparison.Ordinal) ||
                            !string.Equals(originalSavedProfileName, app.SavedProfileName, StringComparison.Ordinal))
                        {
                            changed = true;
                        }

                        normalizedSlots[app.AppSetID] = app;
                    }
                    else
                    {
                        changed = true; // Duplicate slot entry. Keep first one.
                    }
                }
            }
            else
            {
                // A missing slot list counts as a change. The loop below then fills all 11 slots.
                changed = true;
            }

            // AI GameVisual keeps slot IDs 0..10 as fixed-size rack slots.
            var normalizedList = new List<AppSyncHelper>();
            // Output position always equals the slot number, whatever the input order. Reordering
            // alone doesn't set changed if every slot 0..10 was present.
            for (int slot = 0; slot <= DisplayAppSyncMaxSlot; slot++)
            {
                if (normalizedSlots.TryGetValue(slot, out var existingApp))
                {
                    normalizedList.Add(existingApp);
                }
                else
                {
                    normalizedList.Add(new AppSyncHelper(slot, string.Empty, SplendidGroup.None, string.Empty, string.Empty, string.Empty));
                    // Each padded slot is a change. A list with slots 1..10 only, for example,
                    // gains slot 0 and is saved back.
                    changed = true;
                }
            }

            return normalizedList;
        }

        /// <summary>
        /// Same lookup and one-time seeding from the working directory as the display path, but for
        /// the light-bar file.
        /// </summary>
        private static string LBGetAppSyncFilePath()
        {
            string pathFromMonitor = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "LightBarAppSync.json");
            string userConfigDir = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string newAppSyncPath = Path.Combine(userConfigDir, "LightBarAppSync.json");

            if (!Directory.Exists(userConfigDir))
            {
                try { Directory.CreateDirectory(userConfigDir); }
                catch (Exception ex) { Log.Error($"[DisplayWidgetCenter::LBGetAppSyncFilePath] CreateDirectory Error: {ex}"); }
            }

            if (File.Exists(newAppSyncPath))
                return newAppSyncPath;

            if (File.Exists(pathFromMonitor))
            {
                try { File.Copy(pathFromMonitor, newAppSyncPath, true); }
                catch (Exception ex) { Log.Error($"[DisplayWidgetCenter::LBGetAppSyncFilePath] Copy Error: {ex}"); }
            }

            return newAppSyncPath;
        }

        /// <summary>
        /// Ten empty slots 1..10 with no slot 0, unlike the display default. LBLoadAppSync ignores
        /// the returned list and reads the file it just wrote.
        /// </summary>
        private static List<AppSyncHelper> LBCreateAppSyncFile()
        {
            var items = new List<AppSyncHelper>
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
            // Set before saving, so it reads true even if the write below fails.
            IsFirstTimeCreateDisplayAppSyncJsonFile = true;
            LBSaveAppSyncSettings(items);
            return items;
        }

        /// <summary>
        /// Read with no per-device profiles and no slot normalization. The first-time flag is
        /// cleared at the start, so after a call it is true only if this call created the file. Any
        /// error returns an empty list and leaves the file as it is.
        /// </summary>
        public static List<AppSyncHelper> LBLoadAppSync()
        {
            List<AppSyncHelper> _AppSyncList = new List<AppSyncHelper>();
            string? json;
            try
            {
                string jsonFilePath = LBGetAppSyncFilePath();

                // The reset comes before the existence check so a true value from an earlier run
                // doesn't carry over.
                IsFirstTimeCreateDisplayAppSyncJsonFile = false;

                if (!File.Exists(jsonFilePath))
                {
                    LBCreateAppSyncFile();
                }
                json = File.ReadAllText(jsonFilePath);
                // Only the exact text "null" is treated as empty. Whitespace or any other
                // unparsable content reaches the deserializer, whose exception is logged and
                // returns the empty list.
                if (json == "null")
                {
                    if (File.Exists(jsonFilePath))
                    {
                        // The file is removed and recreated with defaults, then read again, so the
                        // result matches what is on disk.
                        File.Delete(jsonFilePath);
                    }
                    LBCreateAppSyncFile();
                    json = File.ReadAllText(jsonFilePath);
                }
                _AppSyncList = JsonSerializer.Deserialize<List<AppSyncHelper>>(json);

            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LBLoadAppSync] Error: {ex}");
            }

            return _AppSyncList;
        }

        /// <summary>
        /// Writes compact JSON with default escaping, unlike the indented display file. The list is
        /// saved as passed, and errors are logged only.
        /// </summary>
        public static void LBSaveAppSyncSettings(List<AppSyncHelper> appsyncList)
        {
            string jsonFilePath = LBGetAppSyncFilePath();
            try
            {
                var updatedJson = System.Text.Json.JsonSerializer.Serialize(appsyncList);
                File.WriteAllText(jsonFilePath, updatedJson);

            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LBSaveAppSyncSettings] Error: {ex}");
            }
        }

        #region GameList.json

        /// <summary>
        /// GameList.json's local file path
        /// </summary>
        /// <returns></returns>
        private static string GetGameListLocalFilePath()
        {
            // Only builds the path. The folder is created by DownloadAndCacheGameList when it
            // caches a download.
            var path = Path.Combine(
                Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig"),
                "GameList.json");

            return path;
        }

        /// <summary>
        /// Load from CDN.
        /// If download fails or JSON is invalid or empty, then local copy of GameList.json is used.
        /// </summary>
        public static async void LoadGameListFromCDN()
        {
            string jsonUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/GameList.json";
            string versionXmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/GameList_Version.xml";
            string gameListSaveLocalPath = GetGameListLocalFilePath();

            // The caller of this async void method can't await it, so GameList changes later, when
            // the fetch completes.
            var list = await FetchAndDeserializeJson(jsonUrl, versionXmlUrl, gameListSaveLocalPath);

            // An empty or null result leaves the previous GameList in place, so a failed refresh
            // never clears a list that is already loaded.
            if (list != null && list.Count > 0)
                GameList = list;
        }

        /// <summary>
        /// Check GameList.json version with CDN XML and use cache when same.
        /// If local cache is missing, download directly to local first.
        /// If local exists, compare GameList_Version.xml before deciding to re-download.
        /// If network/version check fails, continue using local cache.
        /// </summary>
        /// <param name="url">Source URL to fetch the JSON file from.</param>
        private static async Task<List<AppSyncHelper>> FetchAndDeserializeJson(string url, string versionXmlUrl, string localFilePath)
        {
            // With no cache, there is nothing to compare against, so it downloads directly without
            // a version check. When offline, it returns an empty list.
            if (!File.Exists(localFilePath))
            {
                // This only reports whether some network interface is up. Unreachable hosts are
                // caught below and end in the cached or empty result.
                if (!NetworkInterface.GetIsNetworkAvailable())
                    return new List<AppSyncHelper>();

                try
                {
                    using var client = new HttpClient();
                    return await DownloadAndCacheGameList(client, url, localFilePath);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::FetchAndDeserializeJson] Error downloading GameList: {ex}");
                    return new List<AppSyncHelper>();
                }
            }

            // The cache is read before anything else so it can serve as the fallback for the
            // offline path, the up-to-date path and the error path below.
            var localList = LoadGameListFromLocalFile(localFilePath);
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                Log.Information("[DisplayWidgetCenter::FetchAndDeserializeJson] No network. Loading GameList from local cache.");
                return localList;
            }

            try
            {
                // Taken from the sentinel entry's AppExeName. It is null when the cache is empty,
                // unreadable or has no sentinel.
                string localVersion = ExtractLocalListVersion(localList);

                // The updater is used here only to read the remote version document. The second
                // element of the returned tuple is taken as the remote version string.
                var updater = new GenericFileUpdater(
                    "GameList.json",
                    "AiGameVisual",
                    "GameList.json",
                    versionXmlUrl,
                    url,
                    GenericFileUpdater.InstallationMode.DirectExtract);

                string remoteVersion = (await updater.CheckRemoteVersionAsync()).Item2;

                bool shouldRefresh;
                // When both strings parse, the cache is refreshed only if the remote version is
                // higher. Example: local "1.2", remote "1.10" compares as 10 > 2, so it refreshes.
                // If the comparison fails and the remote is blank, the cache is kept. Any other
                // failed comparison forces a download, including an unparsable remote string.
                bool comparedSuccessfully = TryIsRemoteVersionNewer(localVersion, remoteVersion, out shouldRefresh);
                if (!comparedSuccessfully)
                {
                    // If we cannot compare versions reliably, prefer refreshing only when we could not determine local/remote versions.
                    if (string.IsNullOrWhiteSpace(remoteVersion))
                    {
                        Log.Information("[DisplayWidgetCenter::FetchAndDeserializeJson] Could not determine remote GameList version. Using local cache.");
                        return localList;
                    }
                    Log.Information($"[DisplayWidgetCenter::FetchAndDeserializeJson] Local GameList version missing/invalid ('{localVersion}'). Refreshing from CDN.");
                    shouldRefresh = true;
                }

                if (!shouldRefresh)
                {
                    Log.Information($"[DisplayWidgetCenter::FetchAndDeserializeJson] Local GameList is up-to-date (local={localVersion}, remote={remoteVersion}). Using cache.");
                    return localList;
                }

                Log.Information($"[DisplayWidgetCenter::FetchAndDeserializeJson] Newer GameList version available (local={localVersion}, remote={remoteVersion}). Downloading update.");

                // Remove the stale cache and download the new one.
                try
                {
                    // The cache is removed before downloading. If the download then fails, an
                    // empty list is returned, and the next run finds no cache and takes the
                    // direct-download path.
                    if (File.Exists(localFilePath))
                        File.Delete(localFilePath);
                }
                catch (Exception deleteEx)
                {
                    Log.Error($"[DisplayWidgetCenter::FetchAndDeserializeJson] Failed to delete stale GameList cache: {deleteEx}");
                }

                // A fresh client per refresh. It is disposed when this scope ends, after the
                // awaited download.
                using var client = new HttpClient();
                return await DownloadAndCacheGameList(client, url, localFilePath);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::FetchAndDeserializeJson] Error checking remote GameList version, falling back to local cache: {ex}");
                return localList;
            }
        }

        /// <summary>
        /// The version is the AppExeName of the first non-null entry whose lowercased AppName
        /// equals the sentinel. Example: an entry {AppName:"ListVersion", AppExeName:"2.3"} gives
        /// "2.3". If no such entry exists, the result is null.
        /// </summary>
        private static string ExtractLocalListVersion(List<AppSyncHelper> localList)
        {
            if (localList == null)
                return null;

            return localList.FirstOrDefault(g =>
                g != null &&
                !string.IsNullOrEmpty(g.AppName) &&
                g.AppName.ToLower() == ListVersionSentinelAppName)?.AppExeName;
        }

        /// <summary>
        /// The return value says whether a comparison was made, and isNewer is meaningful only
        /// then. The Version constructor needs two to four numeric parts, so "5" throws and returns
        /// false, while "1.0" vs "1.0" returns true with isNewer false.
        /// </summary>
        private static bool TryIsRemoteVersionNewer(string localVersionStr, string remoteVersionStr, out bool isNewer)
        {
            isNewer = false;
            if (string.IsNullOrWhiteSpace(localVersionStr) || string.IsNullOrWhiteSpace(remoteVersionStr))
                return false;

            try
            {
                var localVersion = new Version(localVersionStr);
                var remoteVersion = new Version(remoteVersionStr);
                isNewer = remoteVersion > localVersion;
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::TryIsRemoteVersionNewer] Failed to parse version(s). local='{localVersionStr}' remote='{remoteVersionStr}': {ex}");
                return false;
            }
        }

        /// <summary>
        /// Downloads、save and load GameList.json by HttpClient.
        /// </summary>
        /// <param name="client">for reusing HttpClient. Simple usage: var client = new HttpClient()</param>
        /// <param name="url">Source URL to fetch the JSON file from.</param>
        /// <param name="localFilePath">where save local copy of GameList.json</param>
        /// <returns></returns>
        private static async Task<List<AppSyncHelper>> DownloadAndCacheGameList(HttpClient client, string url, string localFilePath)
        {
            // Parses before caching, so content that fails to parse throws into the outer catch
            // and never replaces the cache. A blank response returns empty without writing. A JSON
            // "null" also returns empty without writing.
            try
            {
                string jsonContent = await client.GetStringAsync(url);
                if (string.IsNullOrWhiteSpace(jsonContent))
                    return new List<AppSyncHelper>();

                var list = JsonSerializer.Deserialize<List<AppSyncHelper>>(jsonContent);
                if (list == null)
                    return new List<AppSyncHelper>();

                // Save the downloaded JSON locally as a cache so future runs can fall back to it if CDN is unavailable.
                try
                {
                    // The config folder may not exist yet, because GetGameListLocalFilePath only
                    // builds the path.
                    var dir = Path.GetDirectoryName(localFilePath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    // The downloaded text is written unchanged rather than re-serialized, so the
                    // sentinel entry and any fields the model doesn't know about are kept. A
                    // failed save still returns the parsed list.
                    File.WriteAllText(localFilePath, jsonContent, Encoding.UTF8);
                    Log.Information($"[DisplayWidgetCenter::DownloadAndCacheGameList] GameList downloaded and cached to: {localFilePath}");
                }
                catch (Exception saveEx)
                {
                    Log.Error($"[DisplayWidgetCenter::DownloadAndCacheGameList] Failed to save GameList cache: {saveEx}");
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadAndCacheGameList] Error: {ex}");
                return new List<AppSyncHelper>();
            }
        }

        /// <summary>
        /// Only read GameList.json's local copy in the UserConfig folder. May not lastest.
        /// </summary>
        /// <param name="jsonFilePath"></param>
        /// <returns></returns>
        private static List<AppSyncHelper> LoadGameListFromLocalFile(string jsonFilePath)
        {
            // A missing file, a read error, an unparsable file and an empty file all return an
            // empty list. The version lookup then yields null, which leads the caller to download
            // again when a remote version is available.
            try
            {
                string json = File.ReadAllText(jsonFilePath, Encoding.UTF8);
                if (string.IsNullOrWhiteSpace(json))
                    return new List<AppSyncHelper>();

                return JsonSerializer.Deserialize<List<AppSyncHelper>>(json) ?? new List<AppSyncHelper>();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadGameListFromLocalFile] Error reading local GameList: {ex}");
                return new List<AppSyncHelper>();
            }
        }

        /// <summary>
        /// Get the AppItems from now PC's the app shortcut lnk files,
        /// search from common start menu directory and user start menu directory
        /// to cover most application :
        /// and some UWP applications.
        /// </summary>
        /// <returns></returns>
        public List<AppItem> GetAllAppShortcutData()
        {
            // One shared processedItems list runs through both Start Menu scans and the
            // packaged-app scan, so duplicates are caught across all sources. The combined list is
            // sorted, a placeholder is put first, and each item's AppIndex is set to its position.
            // Any exception returns null rather than a partial list.
            try
            {
                List<AppItem> appList = new List<AppItem>();

                string commonStartMenu = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
                string userStartMenu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\Programs");

                Log.Information("[DisplayWidgetCenter::GetAllAppShortcutData] GetAppShortcuts Start");
                // The all-users folder is scanned before the per-user one, so when both hold the
                // same app, the all-users entry is kept.
                List<AppItem> commonShortcutList = GetAppShortcutsFromDirectory(commonStartMenu, appList);
                List<AppItem> userShortcutList = GetAppShortcutsFromDirectory(userStartMenu, appList);
                List<AppItem> combinedList = commonShortcutList.Concat(userShortcutList).ToList();

                // Null means package enumeration failed as a whole. Shortcut results are still
                // returned in that case.
                List<AppItem> uwpAppList = GetUwpApps(appList);
                if (uwpAppList != null)
                    combinedList.AddRange(uwpAppList);

                // Culture-sensitive comparison on Description, which may already carry the "
                // (exe)" suffix added for same-named apps.
                combinedList.Sort((x, y) => String.Compare(x.Description, y.Description));

                // The built-in English text is used when the language entry isn't a string.
                string chooseAnAppString = DeviceStatus.DeviceLanguageDictionary["ChooseApp_String"] as string ?? "Choose an app...";
                // The "none" values mark the placeholder, which points to no executable.
                AppItem chooseAnAppItem = new AppItem
                {
                    Description = chooseAnAppString,
                    OriginDescription = chooseAnAppString,
                    ShortcutFileName = "none",
                    TargetExeName = "none",
                    TargetExePath = "none",
                    TargetIconPath = "none",
                };
                // Inserted after sorting so the placeholder always stays first and gets AppIndex
                // 0.
                combinedList.Insert(0, chooseAnAppItem);

                Log.Information("[DisplayWidgetCenter::GetAllAppShortcutData] GetAppShortcuts End");
                return AssignIndexToList(combinedList);

            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::GetAllAppShortcutData] Error: " + e.ToString());
            }
            return null;
        }

        /// <summary>
        /// Walks the folder tree depth-first and returns the items found here and below.
        /// processedItems is shared across every call and source, and both this list and
        /// processedItems receive each kept item. Folders or files that can't be listed are logged
        /// and skipped rather than ending the scan.
        /// </summary>
        private List<AppItem> GetAppShortcutsFromDirectory(string directory, List<AppItem> processedItems)
        {
            List<AppItem> appList = new List<AppItem>();

            // 1. check if directory exist
            if (!Directory.Exists(directory))
            {
                return appList; // return empty list， not error
            }

            // 2. process lnk in now directory
            // Use try-catch to handle directory access issue.
            IEnumerable<string> shortcuts = new List<string>(); // 預設為空列表
            try
            {
                shortcuts = Directory.GetFiles(directory, "*.lnk");
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error getting files in '{directory}': {ex.Message}");
                // if can not get file, just skip, and continue to process subdirectory
            }

            foreach (var lnkFile in shortcuts)
            {
                try
                {
                    // Null covers shortcuts that can't be resolved, missing targets, non-.exe
                    // targets and the system command prompt.
                    var targetPath = TryGetShortcutTargetPath(lnkFile);
                    if (string.IsNullOrEmpty(targetPath))
                    {
                        Log.Debug($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Could not resolve target path for shortcut '{lnkFile}'. Skipping.");
                        continue;
                    }

                    // Uses the executable's version-resource description, falling back to the
                    // shortcut's file name when that is blank.
                    string appDescription = FileVersionInfo.GetVersionInfo(targetPath).FileDescription;
                    if (string.IsNullOrWhiteSpace(appDescription))
                    {
                        appDescription = Path.GetFileNameWithoutExtension(lnkFile);
                    }

                    string? exeName = Path.GetFileNameWithoutExtension(targetPath);
                    // The program's own shortcut is redirected to the executable in the current
                    // working directory, with a fixed process name.
                    if (appDescription.ToLower().Contains("displaywidget center"))
                    {
                        targetPath = Path.Combine(Directory.GetCurrentDirectory(), "DisplayWidgetCenter.exe");
                        exeName = "DisplayWidgetCenter";
                    }

                    // For one specific description, the process name is replaced with a fixed
                    // value instead of the target's file name.
                    if (appDescription.ToLower().Contains("microsoft teams classic"))
                    {
                        exeName = "ms-teams";
                    }

                    // Filtering runs after the renames above, so it sees the final process name.
                    if (IsFilteredOut(appDescription, exeName))
                    {
                        continue;
                    }

                    // Shortcuts whose target yields no icon are left out entirely.
                    var iconImage = GetIconFromPath(targetPath);
                    if (iconImage == null)
                    {
                        Log.Debug($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] No Icon for {targetPath}. Skipping.");
                        continue;
                    }

                    var newItem = new AppItem
                    {
                        Description = appDescription,
                        IconImage = iconImage,
                        OriginDescription = appDescription,
                        ShortcutFileName = Path.GetFileNameWithoutExtension(lnkFile),
                        TargetExeName = exeName,
                        TargetExePath = targetPath,
                        TargetIconPath = targetPath,
                    };

                    // Same description and process name (ignoring case) means a duplicate, which
                    // is skipped. Same description but a different process name keeps both and
                    // suffixes each with its process name. Example: two "Editor" shortcuts to
                    // a.exe and b.exe become "Editor (a)" and "Editor (b)". The existing item is
                    // edited in place.
                    bool duplicateFound = false;
                    foreach (var existingItem in processedItems)
                    {
                        if (newItem.OriginDescription.Equals(existingItem.OriginDescription, StringComparison.OrdinalIgnoreCase) &&
                            newItem.TargetExeName.Equals(existingItem.TargetExeName, StringComparison.OrdinalIgnoreCase))
                        {
                            duplicateFound = true;
                            break;
                        }
                        else if (newItem.OriginDescription.Equals(existingItem.OriginDescription, StringComparison.OrdinalIgnoreCase) &&
                                !newItem.TargetExeName.Equals(existingItem.TargetExeName, StringComparison.OrdinalIgnoreCase))
                        {
                            // Each suffix is added only while Description still equals
                            // OriginDescription, so a third same-named app doesn't append a second
                            // suffix to an entry that already has one.
                            if (newItem.Description.Equals(newItem.OriginDescription, StringComparison.OrdinalIgnoreCase))
                            {
                                newItem.Description = $"{newItem.OriginDescription} ({newItem.TargetExeName})";
                            }
                            if (existingItem.Description.Equals(existingItem.OriginDescription, StringComparison.OrdinalIgnoreCase))
                            {
                                existingItem.Description = $"{existingItem.OriginDescription} ({existingItem.TargetExeName})";
                            }
                        }
                    }

                    // 4. if not duplicate, add it into lists
                    if (!duplicateFound)
                    {
                        appList.Add(newItem);
                        processedItems.Add(newItem);
                    }
                }
                catch (Exception e)
                {
                    Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error processing shortcut '{lnkFile}' in '{directory}': {e.Message}");
                }
            }

            IEnumerable<string> directories = new List<string>(); // 預設為空列表
            try
            {
                directories = Directory.GetDirectories(directory);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetAppShortcutsFromDirectory] Error getting subdirectories in '{directory}': {ex.Message}");
                // if can not get subdirectory, skip
            }

            // Each subfolder's results are appended after this folder's, and shared dedup state
            // carries across subfolders.
            foreach (var subDir in directories)
            {
                // Recursion call itself and put return value into appList
                appList.AddRange(GetAppShortcutsFromDirectory(subDir, processedItems));
            }

            return appList;
        }

        /// <summary>
        /// Case-insensitive substring match on either the description or the process name. Example:
        /// "Uninstall Foo" or a process named "setupinstaller" is dropped.
        /// </summary>
        private bool IsFilteredOut(string description, string exeName)
        {
            string[] filterWords = { "uninstall", "powershell", "installer" };
            string lowerDescription = description.ToLower();
            string lowerExeName = exeName.ToLower();

            foreach (string filter in filterWords)
            {
                if (lowerDescription.Contains(filter) || lowerExeName.Contains(filter))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runtime binding ver.
        /// Advantages:
        /// 1. can handle shortcut's target path not exist case.
        /// 2. more stable.
        /// </summary>
        /// <param name="shortcutPath"></param>
        /// <returns></returns>
        private string? TryGetShortcutTargetPath(string shortcutPath)
        {
            // Creates the shell object from its class ID at run time and reads the shortcut
            // target. It expands environment variables and, if the file is missing, tries the
            // other Program Files folder. Only existing .exe files other than the system command
            // prompt are accepted, and both COM objects are released in every path.
            IWshRuntimeLibrary.IWshShell? shell = null;
            IWshRuntimeLibrary.IWshShortcut? link = null;
            try
            {
                // 1. get WshShell object by dynamic binding
                shell = (IWshRuntimeLibrary.WshShell)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));

                // 2. bind to lnk file
                link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutPath);

                // 3. get TargetPath property
                var targetPath = link.TargetPath;

                if (string.IsNullOrWhiteSpace(targetPath))
                    return null;

                // Automatically resolve environment variables (e.g., %ProgramFiles%)
                targetPath = Environment.ExpandEnvironmentVariables(targetPath);

                // 4. check the file extension and validity
                if (!File.Exists(targetPath))
                {
                    // In case the target path doesn't exist, try finding it in alternate program directories
                    string? altPath = null;
                    // "(x86)" is tested first because "Program Files (x86)" also contains "Program
                    // Files". Example: a missing C:\Program Files (x86)\App\a.exe is retried as
                    // C:\Program Files\App\a.exe.
                    if (targetPath.Contains("Program Files (x86)"))
                    {
                        altPath = targetPath.Replace("Program Files (x86)", "Program Files");
                    }
                    else if (targetPath.Contains("Program Files"))
                    {
                        altPath = targetPath.Replace("Program Files", "Program Files (x86)");
                    }

                    if (altPath != null && File.Exists(altPath))
                    {
                        targetPath = altPath;
                    }
                    else
                    {
                        return null;
                    }
                }

                string ext = Path.GetExtension(targetPath);
                // The command prompt is excluded by its full path under the system directory, so a
                // cmd.exe stored elsewhere is still accepted.
                if (!ext.Equals(".exe", StringComparison.OrdinalIgnoreCase) ||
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
                // release COM control object
                if (link != null) Marshal.ReleaseComObject(link);
                // The objects are released in finally, so early returns and exceptions don't leave
                // them alive until finalization.
                if (shell != null) Marshal.ReleaseComObject(shell);
            }
        }

        /// <summary>
        /// Combined GetIconFromShortcutPath and GetIconFromTargetPath to only use targetPath
        /// </summary>
        /// <param name="exePath"></param>
        /// <returns></returns>
        private BitmapSource? GetIconFromPath(string exePath)
        {
            // Extracts the shell icon for the file, saves it as PNG into memory, and decodes it
            // into a WPF BitmapImage. Missing files and extraction errors return null, and callers
            // then drop or skip the item.
            if (string.IsNullOrEmpty(exePath) || !File.Exists(exePath))
                return null;

            try
            {
                using var icon = Icon.ExtractAssociatedIcon(exePath);
                if (icon != null)
                {
                    using (var bmp = icon.ToBitmap())
                    using (var memory = new MemoryStream())
                    {
                        bmp.Save(memory, ImageFormat.Png);
                        // The stream is rewound after Save, otherwise the decoder would start
                        // reading at the end and get no data.
                        memory.Seek(0, SeekOrigin.Begin);

                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        // OnLoad decodes fully during EndInit, so the image stays valid after the
                        // using block disposes the stream.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = memory;
                        bitmapImage.EndInit();
                        // Freezing makes the bitmap read-only and usable from threads other than
                        // the one that built it.
                        bitmapImage.Freeze();

                        return bitmapImage;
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
        /// Edits in place and returns the same list. After the placeholder is inserted, real apps
        /// start at AppIndex 1.
        /// </summary>
        private List<AppItem> AssignIndexToList(List<AppItem> appList)
        {
            for (int i = 0; i < appList.Count; i++)
            {
                appList[i].AppIndex = i;
            }
            return appList;
        }

        /// <summary>
        /// Get the internal used UWP apps (eg. Calculator), and those will not show in Windows Shortcut
        /// </summary>
        /// <param name="processedItems"></param>
        /// <returns></returns>
        private List<AppItem> GetUwpApps(List<AppItem> processedItems)
        {
            // Returns null only if package enumeration itself fails. A failure inside one package
            // skips just that package.
            List<AppItem>? appList = new List<AppItem>();
            try
            {
                // Packages are looked up by the current user's security identifier string.
                var userId = WindowsIdentity.GetCurrent().User.Value;
                var packageManager = new PackageManager();

                foreach (var package in packageManager.FindPackagesForUser(userId))
                {
                    try
                    {
                        var manifestPath = System.IO.Path.Combine(package.InstalledLocation.Path, "AppxManifest.xml");
                        if (!File.Exists(manifestPath)) continue;

                        // Create XML and set the namespace manager
                        var manifestDoc = new XmlDocument();
                        // Only the first Application element is read, so a package with several
                        // apps yields at most one item.
                        manifestDoc.Load(manifestPath);
                        var nsManager = new XmlNamespaceManager(manifestDoc.NameTable);
                        nsManager.AddNamespace("appx", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
                        nsManager.AddNamespace("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10");

                        // use XPath to query node
                        var appNode = manifestDoc.SelectSingleNode("/appx:Package/appx:Applications/appx:Application", nsManager);
                        if (appNode == null) continue;

                        // When Executable is absent, exePath stays null and the process name falls
                        // back to the package identity name.
                        string? exeName = appNode.Attributes["Executable"]?.Value;
                        string? displayName = package.DisplayName;
                        string? description = package.Description;
                        if (string.IsNullOrWhiteSpace(displayName)) continue;

                        string? exePath = string.IsNullOrEmpty(exeName) ? null : System.IO.Path.Combine(package.InstalledLocation.Path, exeName);
                        // Example: Executable "App\Foo.exe" gives process name "Foo" and path
                        // <install>\App\Foo.exe.
                        string? inputName = string.IsNullOrEmpty(exeName) ? package.Id.Name : System.IO.Path.GetFileNameWithoutExtension(exeName);

                        AppItem item = new AppItem
                        {
                            Description = displayName,
                            OriginDescription = string.IsNullOrWhiteSpace(description) ? displayName : description,
                            ShortcutFileName = displayName,
                            TargetExeName = inputName,
                            TargetExePath = exePath,
                        };

                        // For manifests whose path contains a fixed package substring, the icon
                        // comes from the manifest logo and the target becomes the system frame
                        // host instead of the package executable.
                        if (manifestPath.ToLower().Contains("armourycrate"))
                        {
                            // Get ICON
                            var iconNode = manifestDoc.SelectSingleNode("//uap:VisualElements/@Square150x150Logo", nsManager);
                            if (iconNode != null)
                            {
                                // The logo attribute is relative to the install folder. If no file
                                // exists at exactly that path, LoadBitmap returns null and the
                                // executable-icon fallback below still uses the package's own
                                // exePath.
                                string iconPath = System.IO.Path.Combine(package.InstalledLocation.Path, iconNode.Value);
                                item.IconImage = LoadBitmap(iconPath);
                            }
                            item.TargetExeName = "ApplicationFrameHost";
                            item.TargetExePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "ApplicationFrameHost.exe");
                        }

                        // if cannot get icon via manifest, try to use PictureInFile's method
                        if (item.IconImage == null && !string.IsNullOrEmpty(exePath))
                        {
                            item.IconImage = GetIconFromPath(exePath);
                        }

                        // create and add AppItem
                        if (item.IconImage == null)
                        {
                            continue;
                        }
                        // Dedup here matches on OriginDescription and process name only, with no
                        // suffix renaming. A packaged app that matches a shortcut entry is
                        // dropped.
                        if (!processedItems.Any(p => p.OriginDescription.Equals(item.OriginDescription, StringComparison.OrdinalIgnoreCase) && p.TargetExeName.Equals(item.TargetExeName, StringComparison.OrdinalIgnoreCase)))
                        {
                            appList.Add(item);
                            processedItems.Add(item);
                        }
                    }
                    catch (Exception exInner)
                    {
                        Log.Error($"[DisplayWidgetCenter::GetUwpApps] Failed to process package '{package.Id.Name}': {exInner.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetUwpApps] Error: {ex.ToString()}");
                return null;
            }
            return appList;
        }

        // Expand icon path from ppx manifest (logo: may not be square shape)
        private BitmapSource? LoadBitmap(string path)
        {
            // Loads an image file through a file URI. OnLoad reads it fully during EndInit so the
            // file isn't held open, and Freeze allows use from other threads.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                var icon = new BitmapImage();
                icon.BeginInit();
                icon.UriSource = new Uri(path);
                icon.CacheOption = BitmapCacheOption.OnLoad;
                icon.EndInit();
                icon.Freeze();
                return icon;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadBitmap] Error loading image: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// One row in the app picker. AppIndex is its position in the final sorted list, with 0 for
        /// the placeholder.
        /// </summary>
        public class AppItem
        {
            public string Description { get; set; }
            /// <summary>
            /// For shortcut items this is never null, because items without an icon are skipped
            /// before they are built.
            /// </summary>
            public BitmapSource IconImage { get; set; }
            public string OriginDescription { get; set; }
            public string ShortcutFileName { get; set; }
            public string TargetExeName { get; set; }
            public string TargetExePath { get; set; }
            /// <summary>
            /// Set to the executable path for shortcut items and to "none" for the placeholder.
            /// Packaged-app items leave it unset.
            /// </summary>
            public string TargetIconPath { get; set; }
            public int AppIndex { get; set; }
        }

        #endregion

        /// <summary>
        /// Only the light-bar path changes this flag. LBCreateAppSyncFile sets it, and
        /// LBLoadAppSync clears it first.
        /// </summary>
        public static bool IsFirstTimeCreateDisplayAppSyncJsonFile = false;
        /// <summary>
        /// Starts empty and is replaced as a whole by LoadGameListFromCDN when a fetch returns at
        /// least one entry. The list includes the version sentinel entry.
        /// </summary>
        public static List<AppSyncHelper> GameList = new List<AppSyncHelper>();
    }
}
