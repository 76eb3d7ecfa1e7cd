/*
 * Stores firmware update records for attached monitors and glasses in a JSON file, and finds,
 * downloads and unpacks new firmware zips. It finds new firmware by guessing newer version numbers
 * and sending HEAD requests until one zip answers 200. CheckIsFileExist walks the LCD Monitors
 * tree, while CheckIsFileExistGroupAware builds ordered candidate lists for ProbeCdnForFirstMatch,
 * which builds glasses URLs. A hit is kept in CDNNewVersion and CDNNewMCUVersion under
 * CdnStateLock, and GetFullUrl rebuilds a URL from saved versions, picking the tree with
 * IsGlassesModelForFwUpdate. An instance built with a DeviceInfoWindow then downloads the zip to
 * the Desktop and extracts it, carrying the file names between steps in its fields.
 */
using H.Pipes;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The public properties form one saved record; the window, the path fields and the statics are
    /// not written by JsonSerializer.
    /// </summary>
    public class DisplayFWUpdateManager
    {
        private DeviceInfoWindow deviceInfoWindow;
        private ProgressBar pbDown;

        // Public Parameter
        private const string rootHttpPath = "https://dlcdnets.briveria.com/pub/BRIVERIA/LCD%20Monitors/";
        /// <summary>
        /// Root for glasses firmware; BuildGlassesUrl appends the folder and the file name.
        /// </summary>
        private const string glassesRootHttpPath = "https://dlcdnets.briveria.com/pub/BRIVERIA/Projectors/";
        // Shared across instances; creating a new HttpClient per call exhausts sockets.
        private static readonly HttpClient client = new HttpClient();

        // CDN folder name overrides for models whose folder differs from the model name.
        private static readonly Dictionary<string, string> GlassesFolderOverrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "R1",    "ROG%20CALDANO%20R1"  },
            { "R1S20", "ROG_R1_Edition_20" },
        };
        // If true => Done
        public static bool IsUpdateDone = false;

        // Get the Days for Delay FW Update by Rolling Rule
        private static string timeZoneDays = "";
        /// <summary>
        /// Together with timeZoneDays, holds the last delay result; it is filled only by
        /// GetDelayDaysByRollingUpgradeRule and read by GetDelayDaysString.
        /// </summary>
        private static string snDay = "";

        // Serializes reads and writes of CDNNewVersion and CDNNewMCUVersion.
        internal static readonly object CdnStateLock = new object();
        /// <summary>
        /// Stays 0 when the last probe found nothing, and CDNNewMCUVersion is also 0 when the hit
        /// had no MCU part. Readers should take CdnStateLock to see both values as one pair.
        /// </summary>
        public static int CDNNewVersion = 0;
        public static int CDNNewMCUVersion = 0;
        public int Index { get; set; }
        // Path: Desktop
        private string currentDirectory = "";
        /// <summary>
        /// Filled by DownloadSetupForExeAsync and used by ExtractZipAsync, so one instance must run
        /// both, in that order.
        /// </summary>
        private string fileName = "";
        private string fileFullName = "";
        private string savePath = "";
        private string zipFilePath = "";

        public string ModelName { get; set; }
        public string SeriesNumber { get; set; }
        public string FWVersion { get; set; }
        public string NewFWVersion { get; set; }
        public string MCUVersion { get; set; }
        public string NewMCUVersion { get; set; }
        public string CheckDate { get; set; }
        public string RemindDate { get; set; }
        public bool IsNewFile { get; set; }
        
        public DisplayFWUpdateManager()
        {

        }

        /// <summary>
        /// Builds one saved record, storing the values as given.
        /// </summary>
        public DisplayFWUpdateManager(int index, string modelname, string seriesnumber, string fwversion, string newfwversion, string mcuversion, string newmcuversion, string checkdate, string reminddate, bool isnewfile)
        {
            Index = index;
            ModelName = modelname;
            SeriesNumber = seriesnumber;
            FWVersion = fwversion;
            NewFWVersion = newfwversion;
            MCUVersion = mcuversion;
            NewMCUVersion = newmcuversion;
            CheckDate = checkdate;
            RemindDate = reminddate;
            IsNewFile = isnewfile;
        }

        // The FW update file is kept in the ProgramData folder under UserConfig\DisplayFWUpdate.json.
        // If it does not exist yet, it is copied from UserConfig under the current directory.
        private static string GetFWUpdateFilePath()
        {
            // Older location, relative to the working directory, used only as the source of a
            // first-time copy.
            string copyPath = System.IO.Path.Combine(System.IO.Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "DisplayFWUpdate.json");
            //the root folder and sub-folders need to create before LoadFWUpdateSettings()
            string createPath = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string targetJsonPath = System.IO.Path.Combine(createPath, "DisplayFWUpdate.json");
            if (Directory.Exists(createPath) == false)
            {
                try
                {
                    Directory.CreateDirectory(createPath);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::GetFWUpdateFilePath] CreateDirectory Error: " + ex.ToString());
                }
            }
            //DisplayFWUpdate.json is exist
            if (System.IO.File.Exists(targetJsonPath))
            {
                // return file path
                return targetJsonPath;
            }
            else
            {
                // Copy Origin json to userconfig
                if (System.IO.File.Exists(copyPath))
                {
                    try
                    {
                        // Overwrite is allowed, though this branch only runs when the target is
                        // missing. A failed copy is logged, and the target path is still returned.
                        File.Copy(copyPath, targetJsonPath, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::GetFWUpdateFilePath] Copy Error: " + ex.ToString());
                    }
                }
                // Returned even when no file exists there, so LoadFWUpdateSettings checks for the
                // file and creates it.
                return targetJsonPath;
            }
        }

        /// <summary>
        /// Saving an empty list writes "[]", which gives the loader valid JSON to read.
        /// </summary>
        private static List<DisplayFWUpdateManager> CreateFWUpdateFile()
        {
            List<DisplayFWUpdateManager> fWUpdateList = new List<DisplayFWUpdateManager>();
            SaveFWUpdateSettings(fWUpdateList);

            return fWUpdateList;
        }


        /// <summary>
        /// Missing files are created, a file holding exactly null is rebuilt, and any error is
        /// logged with an empty list returned instead of thrown.
        /// </summary>
        public static List<DisplayFWUpdateManager> LoadFWUpdateSettings()
        {
            List<DisplayFWUpdateManager> updateList = new List<DisplayFWUpdateManager>();
            try
            {
                string filePath = GetFWUpdateFilePath();

                if (!File.Exists(filePath))
                {
                    CreateFWUpdateFile();
                }
                string json = File.ReadAllText(filePath);
                // Exact match only; this is the text a null list serializes to.
                if (json == "null")
                {
                    if (File.Exists(filePath))
                        File.Delete(filePath);

                    CreateFWUpdateFile();
                    json = File.ReadAllText(filePath);
                }
                updateList = JsonSerializer.Deserialize<List<DisplayFWUpdateManager>>(json);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoadFWUpdateSettings] Error: " + ex.ToString());
            }
            return updateList;
        }

        /// <summary>
        /// Errors are logged, not thrown, so the caller cannot tell whether the write happened.
        /// </summary>
        public static void SaveFWUpdateSettings(List<DisplayFWUpdateManager> updateList)
        {
            string savePath = GetFWUpdateFilePath();
            try
            {
                string json = JsonSerializer.Serialize(updateList);
                File.WriteAllText(savePath, json);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveFWUpdateSettings] Error: " + ex.ToString());
            }
        }

        private static int hoursOffset
        {
            // TimeSpan.Hours drops the minutes, so +5:30 counts as 5 and -3:30 as -3 in the
            // rolling rule.
            get { return TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Hours; }
        }

        public DisplayFWUpdateManager(DeviceInfoWindow window)
        {
            this.deviceInfoWindow = window;
        }

        /// <summary>
        /// Shows the zone part and the serial digit from the last rule call, for example "21+3".
        /// </summary>
        public static string GetDelayDaysString()
        {
            return timeZoneDays + "+" + snDay;
        }

        /// <summary>
        /// Adds a base delay for the local UTC offset to the last digit of sn. For example, sn
        /// "40017" at UTC-5 gives 21 + 7 = 28 days.
        /// </summary>
        public static int GetDelayDaysByRollingUpgradeRule(string sn)
        {
            int rulenum = 28;

            try
            {
                // Offsets that are not listed, such as 0 to +7, +13 and +14, take the 28-day
                // default.
                switch (hoursOffset)
                {
                    case 8: //Beijing
                        rulenum = 0; break;
                    case 9://Tokyo
                        rulenum = 5; break;
                    case 10://Sydney 
                        rulenum = 8; break;
                    case 11://Nouame
                        rulenum = 10; break;
                    case -12:
                    case -11:
                    case -10://Hawaii
                    case 12://New Zealand
                        rulenum = 14; break;
                    case -9://Alaska
                    case -8://Pacific
                    case -7://Mountain
                    case -6://Centeral 
                    case -5://Est
                    case -4://Atlantic
                    case -3://Brazils
                    case -2:
                    case -1://Açores
                        rulenum = 21; break;
                    default:
                        rulenum = 28; break;  //Greenwich & Europe
                }

                timeZoneDays = rulenum.ToString();

                // int.Parse throws for letters, empty text or values beyond Int32, which sends
                // control to the catch. A negative number gives a negative digit, so "-3" adds -3.
                int num = (int.Parse(sn)) % 10;
                snDay = num.ToString();

                int result = rulenum + num;
                Log.Information("[DisplayWidgetCenter::GetDelayDaysByRollingUpdateRule] Total Delay Days: " + result.ToString());
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetDelayDaysByRollingUpdateRule] Error: " + ex.ToString());
                // Returns the base plus 7 when sn cannot be parsed; for example, a non-numeric sn
                // at UTC+10 returns 8 + 7 = 15.
                return rulenum + 7;
            }
        }

        /// <summary>
        /// True when any network interface is up, even without a route to the internet;
        /// CanAccessInternet makes an actual request.
        /// </summary>
        public static bool IsInternetReady
        {
            get
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }

        /// <summary>
        /// Makes a real GET with a 5-second timeout; a timeout, a DNS failure or a non-2xx status
        /// all give false. A new client is created and disposed on each call.
        /// </summary>
        public static async Task<bool> CanAccessInternet()
        {
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    HttpResponseMessage response = await httpClient.GetAsync("https://www.google.com");
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the last two digits and forces the hundreds digit to 1: 218 becomes 118, and 305
        /// becomes 105.
        /// </summary>
        private static int ReplaceFirstDigit(int input)
        {
            return (input % 100) + 100;
        }

        /// <summary>
        /// Builds newVersion candidates for group-aware CDN probing.
        ///
        /// A group is currentVersion / groupSize. First come the candidates currentVersion + windowSize
        /// down to currentVersion + 1 that stay inside the current group. If the current group is not
        /// fallbackGroup, the same offsets applied to the current low-order digits inside fallbackGroup
        /// follow. The list is ordered highest-priority-first.
        /// </summary>
        public static List<int> GenerateSameGroupThenFallbackCandidates(int currentVersion, int windowSize, int groupSize, int fallbackGroup)
        {
            // Example with currentVersion 295, window 10, group 100 and fallback 1. The current
            // group 2 yields 299, 298, 297 and 296, because 300 to 305 are in group 3 and dropped.
            // The fallback pass yields 199 down to 196, because 200 to 205 leave group 1. That
            // makes eight candidates in all. groupSize must not be 0.
            List<int> candidates = new List<int>();

            int currentGroup = currentVersion / groupSize;
            for (int i = windowSize; i > 0; i--)
            {
                int tempVersion = currentVersion + i;
                // Keeps candidates that would roll into the next group out of the first pass.
                if (tempVersion / groupSize == currentGroup)
                {
                    candidates.Add(tempVersion);
                }
            }

            // Project the current low-order digits into fallbackGroup, unless that already is
            // the current group.
            if (currentGroup != fallbackGroup)
            {
                // For 215 with groupSize 100 this is 15, so the fallback run covers 125 down to
                // 116.
                int currentLowOrder = currentVersion % groupSize;
                for (int i = windowSize; i > 0; i--)
                {
                    int fallbackVersion = (fallbackGroup * groupSize) + currentLowOrder + i;
                    if (fallbackVersion / groupSize == fallbackGroup)
                    {
                        candidates.Add(fallbackVersion);
                    }
                }
            }

            return candidates;
        }

        /// <summary>
        /// MCU counterpart: plain offsets currentVersion + windowSize down to currentVersion + 1.
        /// </summary>
        public static List<int> GenerateAscendingOffsetCandidates(int currentVersion, int windowSize)
        {
            // Example: 30 with window 20 gives 50, 49 and so on down to 31.
            List<int> candidates = new List<int>();
            for (int i = windowSize; i > 0; i--)
            {
                candidates.Add(currentVersion + i);
            }
            return candidates;
        }

        /// <summary>
        /// Tries every scalar candidate in order and, for each one, every MCU candidate in order,
        /// so it makes at most scalar count × MCU count HEAD requests. It returns the first URL
        /// that answers 200 and records its versions, or returns null. All URLs are built by
        /// BuildGlassesUrl.
        /// </summary>
        private static async Task<string> ProbeCdnForFirstMatch(string name, IReadOnlyList<int> scalarCandidates, IReadOnlyList<int> mcuCandidates)
        {
            try
            {
                // Reset& write under the same lock to prevent another Display of multi-display batches
                // from observing a transient state where the value is 0; becomes non-zero part-way through.
                lock (CdnStateLock)
                {
                    CDNNewVersion = 0;
                    CDNNewMCUVersion = 0;
                }

                // A null or empty MCU list switches to scalar-only file names.
                bool hasMcuCandidates = mcuCandidates != null && mcuCandidates.Count > 0;

                // scalarCandidates must already be ordered highest-priority-first, since we
                // return on the first HTTP 200 and don't continue probing lower-priority ones
                // once a higher-priority hit lands.
                foreach (int tempNewVersion in scalarCandidates)
                {
                    if (hasMcuCandidates)
                    {
                        foreach (int tempNewMCUVersion in mcuCandidates)
                        {
                            // Example: name "S1", scalar 105 and MCU 31 give a file name ending
                            // _S1_MCM105.31.zip.
                            string url = BuildGlassesUrl(name, tempNewVersion.ToString(), tempNewMCUVersion.ToString());

                            if (await CheckUrlFileExistAsync(url))
                            {
                                lock (CdnStateLock)
                                {
                                    CDNNewVersion = tempNewVersion;
                                    CDNNewMCUVersion = tempNewMCUVersion;
                                }
                                Log.Information("[DisplayWidgetCenter::ProbeCdnForFirstMatch] New FW Url: " + url);
                                return url;
                            }
                        }
                    }
                    else
                    {
                        string url = BuildGlassesUrl(name, tempNewVersion.ToString(), "");

                        if (await CheckUrlFileExistAsync(url))
                        {
                            lock (CdnStateLock)
                            {
                                CDNNewVersion = tempNewVersion;
                                CDNNewMCUVersion = 0;
                            }
                            Log.Information("[DisplayWidgetCenter::ProbeCdnForFirstMatch] New FW Url: " + url);
                            return url;
                        }
                    }
                }
                // Reached only when no candidate answered 200, so the static fields stay 0.
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ProbeCdnForFirstMatch] Error: " + ex.ToString());
                return null;
            }
        }

        // Glasses FW zips live under Projectors/, in the folder from GlassesFolderOverrides
        // (or the model name), as BRIVERIA_{model}_MCM{scalar}[.{mcu}].zip.
        // Whenever no MCU version is given, the URL drops the trailing ".<MCU>" segment.
        private static string BuildGlassesUrl(string modelName, string scalarVersion, string mcuVersion)
        {
            // The lookup ignores case, so "r1" also maps to the R1 folder; the file name keeps
            // modelName exactly as passed.
            string folder = GlassesFolderOverrides.TryGetValue(modelName, out string overrideFolder) ? overrideFolder : modelName;
            string baseUrl = glassesRootHttpPath + folder + "/BRIVERIA_" + modelName + "_MCM" + scalarVersion;
            if (!string.IsNullOrEmpty(mcuVersion))
            {
                baseUrl += "." + mcuVersion;
            }
            return baseUrl + ".zip";
        }

        /// <summary>Single predicate `GetFullUrl` consults to decide whether a modelName
        /// belongs to the Projectors CDN tree versus the LCD Monitors CDN.</summary>
        internal static bool IsGlassesModelForFwUpdate(string modelName)
        {
            // "s1" also matches, and any name containing r1 in any case counts too, such as
            // "R1S20". modelName must not be null.
            if (modelName.ToUpperInvariant() == "S1")
                return true;
            return modelName.ToLower().Contains("r1");
        }

        /// <summary>
        /// Group-aware CDN probe: tries the unit's current group first, then the fallback
        /// group. See GenerateSameGroupThenFallbackCandidates for the ordering.
        /// </summary>
        public static async Task<string> CheckIsFileExistGroupAware(string name, string scalarVersion, string mcuVersion,
            int groupSize = 100, int fallbackGroup = 1, int scalarWindow = 10, int mcuWindow = 20)
        {
            try
            {
                // Defaults are group 100, fallback group 1, 10 scalar steps and 20 MCU steps, and
                // non-numeric versions throw here and end as null. Example: scalar "215" with MCU
                // "" probes 225 down to 216, then 125 down to 116, without an MCU part.
                List<int> scalarCandidates = GenerateSameGroupThenFallbackCandidates(int.Parse(scalarVersion), scalarWindow, groupSize, fallbackGroup);
                // Empty MCU text means a scalar-only probe; a null mcuVersion reaches int.Parse,
                // and the error is caught below.
                List<int> mcuCandidates = mcuVersion != "" ? GenerateAscendingOffsetCandidates(int.Parse(mcuVersion), mcuWindow) : null;
                return await ProbeCdnForFirstMatch(name, scalarCandidates, mcuCandidates);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckIsFileExistGroupAware] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Probes the LCD Monitors tree with up to 10 scalar steps, each passed through
        /// ReplaceFirstDigit. When DeviceStatus.Series is ProductLine.ProArt and an MCU version is
        /// given, it also tries up to 20 MCU steps per scalar, both highest first. The branch
        /// depends on DeviceStatus.Series, not on name.
        /// </summary>
        public static async Task<string> CheckIsFileExist(string name, string scalarVersion, string mcuVersion)
        {
            try
            {
                string url = "";
                int tempNewVersion = 0;
                int tempNewMCUVersion = 0;

                // Cleared before probing, so a miss or an exception leaves 0 rather than a
                // previous monitor's result.
                lock (CdnStateLock)
                {
                    CDNNewVersion = 0;
                    CDNNewMCUVersion = 0;
                }

                // ProArt must have MCUVersion.
                if (DeviceStatus.Series == ProductLine.ProArt && mcuVersion != "")
                {
                    for (int i = 10; i > 0; i--)
                    {
                        tempNewVersion = int.Parse(scalarVersion) + i;
                        // Example: scalar "210" with i = 10 gives 220, which becomes 120; with i =
                        // 1, 211 becomes 111.
                        tempNewVersion = ReplaceFirstDigit(tempNewVersion);
                        for (int j = 20; j > 0; j--)
                        {
                            tempNewMCUVersion = int.Parse(mcuVersion) + j;
                            // Generate new url by adding 1 to newVersion
                            url = rootHttpPath + name + "/BRIVERIA_" + name + "_MCM" + tempNewVersion.ToString() + "." + tempNewMCUVersion.ToString() + ".zip";

                            if (await CheckUrlFileExistAsync(url))
                            {
                                lock (CdnStateLock)
                                {
                                    CDNNewVersion = tempNewVersion;
                                    CDNNewMCUVersion = tempNewMCUVersion;
                                }
                                Log.Information("[DisplayWidgetCenter::CheckIsFileExist] New FW Url: " + url);
                                return url;
                            }
                        }
                    }
                }
                else
                {
                    // int.Parse runs inside each step, so a bad version throws on the first step
                    // and the method returns null.
                    for (int i = 10; i > 0; i--)
                    {
                        //Model.Port.A Version
                        tempNewVersion = int.Parse(scalarVersion) + i;
                        tempNewVersion = ReplaceFirstDigit(tempNewVersion);
                        // Generate new url by adding 1 to newVersion
                        url = rootHttpPath + name + "/BRIVERIA_" + name + "_MCM" + tempNewVersion.ToString() + ".zip";

                        // The URL layout matches what GetFullUrl builds for non-glasses models, so
                        // the saved versions reproduce this URL.
                        if (await CheckUrlFileExistAsync(url))
                        {
                            lock (CdnStateLock)
                            {
                                CDNNewVersion = tempNewVersion;
                                CDNNewMCUVersion = 0;
                            }
                            Log.Information("[DisplayWidgetCenter::CheckIsFileExist] New FW Url: " + url);
                            return url;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ShowCompleteWindow] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Sends a HEAD request only, and exactly 200 means present. HttpRequestException becomes
        /// false, while other exceptions, such as a timeout cancellation, reach the caller's catch.
        /// </summary>
        private static async Task<bool> CheckUrlFileExistAsync(string url)
        {
            try
            {
                HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, url));
                return response.StatusCode == HttpStatusCode.OK;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }
        // Glasses models: see BuildGlassesUrl
        // Other models: BRIVERIA_{model}_MCM{scalar}[.{mcu}].zip under LCD Monitors/
        public static string GetFullUrl(string modelName, string scalarFWVersion, string mcuFWVersion)
        {
            string fullUrl;

            // Glasses models skip rootHttpPath and go to the Projectors tree, using the folder
            // overrides.
            if (IsGlassesModelForFwUpdate(modelName))
            {
                fullUrl = BuildGlassesUrl(modelName, scalarFWVersion, mcuFWVersion);
            }
            else
            {
                if (mcuFWVersion == "")
                {
                    // Example: model "M1" with "105" and "" gives a file name ending
                    // _M1_MCM105.zip under the M1 folder; with MCU "31" it ends _MCM105.31.zip.
                    fullUrl = rootHttpPath + modelName + "/" + "BRIVERIA_" + modelName + "_MCM" + scalarFWVersion + ".zip";
                }
                else
                {
                    fullUrl = rootHttpPath + modelName + "/" + "BRIVERIA_" + modelName + "_MCM" + scalarFWVersion + "." + mcuFWVersion + ".zip";
                }
            }
            Log.Information("[DisplayWidgetCenter::GetFullUrl] Full Url: " + fullUrl);
            return fullUrl;
        }

        /// <summary>
        /// Returns the last path segment of the URL, which is the zip file name with its extension;
        /// the Uri constructor throws for a relative or malformed URL.
        /// </summary>
        public string ParserFileNameFromUrl(string url)
        {
            Uri uri = new Uri(url);
            string[] segments = uri.Segments;
            return segments[segments.Length - 1];
        }

        /// <summary>
        /// Removes only the last extension: "X_MCM105.31.zip" gives "X_MCM105.31", which is the
        /// folder name ExtractZipAsync clears.
        /// </summary>
        public string ParserFileNameFromFullName(string name)
        {
            string pureName = Path.GetFileNameWithoutExtension(name);
            return pureName;
        }

        /// <summary>
        /// Check, download and extraction run in order. The download step logs its own errors, so
        /// extraction still runs and ends early when no zip was saved.
        /// </summary>
        public async Task DownloadFile(string url)
        {
            try
            {
                if (await HttpFileExistAsync(url) == true)
                {
                    await DownloadSetupForExeAsync(url);
                    await ExtractZipAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadEngine] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends a full GET through WebRequest and closes the response at once. An error status
        /// raises WebException, which is logged and becomes false.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;
            bool result = false;
            try
            {
                response = await WebRequest.Create(http_file_url).GetResponseAsync();
                result = response != null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + ex.ToString());
                result = false;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
            return result;
        }

        /// <summary>
        /// Sets the three name fields for ExtractZipAsync, places the zip on the Desktop, and
        /// removes any earlier zip of that name first.
        /// </summary>
        private async Task DownloadSetupForExeAsync(string http_file_url)
        {
            try
            {
                fileFullName = ParserFileNameFromUrl(http_file_url);
                fileName = ParserFileNameFromFullName(fileFullName);

                zipFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileFullName);
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }
                await Task.Delay(50);
                await DownloadHttpFileAsync(http_file_url, zipFilePath);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadSetupForExeAsync] Error: " + ex.ToString());
            }
        }

        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                // Requires deviceInfoWindow, which only the window constructor sets; otherwise the
                // first progress call throws before the file is created, and the error is only
                // logged.
                using (HttpClient client = new HttpClient())
                {
                    // Set "no-cache" in header
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    // Tell the http total size
                    using (HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-success status throws here, before any file is created, and the
                        // caller only sees a log entry.
                        response.EnsureSuccessStatusCode();

                        // Obtain the total size of the http file
                        long totalSize = response.Content.Headers.ContentLength.GetValueOrDefault();
                        // Without a Content-Length header the maximum is 0, while the running
                        // total still climbs.
                        deviceInfoWindow.SyncProgressBarMaxValue(totalSize);
                        // Read response content stream
                        using (Stream netStream = await response.Content.ReadAsStreamAsync())
                        // Create local file stream
                        using (Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            int bytesRead;
                            long progressBarValue = 0;
                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                progressBarValue += bytesRead;
                                // Reports the cumulative byte count after each chunk (8192, 16384
                                // and so on), with a shorter last chunk.
                                deviceInfoWindow.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Extracts the zip into the Desktop folder itself, deletes the zip, and sets IsUpdateDone
        /// only when both steps succeed. A missing zip means a quiet return.
        /// </summary>
        public async Task ExtractZipAsync()
        {
            string desktopPath;

            try
            {
                desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                string destinationPath = Path.Combine(desktopPath, fileName);
                if (File.Exists(zipFilePath) == false)
                {
                    return;
                }

                // Clears an earlier folder with the zip's base name, because ExtractToDirectory
                // without overwrite fails on existing files. The zip's own entries decide where
                // the files land.
                if (Directory.Exists(destinationPath))
                {
                    Directory.Delete(destinationPath, true);
                }

                // Runs on the thread pool, so an awaiting UI thread stays free during extraction.
                var result = await Task.Run(() =>
                {
                    try
                    {
                        ZipFile.ExtractToDirectory(zipFilePath, desktopPath);
                        File.Delete(zipFilePath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
                        return false;
                    }
                });

                // A failed extraction leaves the zip on the Desktop and IsUpdateDone unchanged.
                if (result)
                {
                    IsUpdateDone = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
            }
        }
    }
}
