/*
 * Keeps a per-monitor list of firmware update records in a JSON file under ProgramData, and finds,
 * downloads and unpacks new firmware zips. Static members do the shared work: they load and save
 * the list, compute how many days to hold back an update from the time zone and the serial number,
 * and probe candidate version numbers with HEAD requests, leaving any hit in CDNNewVersion and
 * CDNNewMCUVersion. Downloading is per instance: DownloadFile checks the URL, streams the zip to
 * the Desktop while reporting progress to a DeviceInfoWindow, then extracts it and sets
 * IsUpdateDone. Instance fields carry the file names from the download step to the extraction
 * step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Serves both as one saved record, whose public properties are what JsonSerializer writes,
    /// and, when built with a DeviceInfoWindow, as the downloader.
    /// </summary>
    public class DisplayFWUpdateManager
    {
        public int Index { get; set; }
        public string ModelName { get; set; }
        public string SeriesNumber { get; set; }
        public string FWVersion { get; set; }
        public string NewFWVersion { get; set; }
        public string MCUVersion { get; set; }
        public string NewMCUVersion { get; set; }
        public string CheckDate { get; set; }
        public string RemindDate { get; set; }
        public bool IsNewFile { get; set; }


        private string currentDirectory = "";
        /// <summary>
        /// Set by DownloadSetupForExeAsync and read by ExtractZipAsync, so both must run on the
        /// same instance and in that order.
        /// </summary>
        private string fileName = "";
        private string fileFullName = "";
        private string savePath = "";
        private string zipFilePath = "";

        /// <summary>
        /// One shared client is used for all HEAD probes across calls.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private DeviceInfoWindow deviceInfoWindow;
        private ProgressBar pbDown;

        private static string rootHttpPath = @"https://dlcdn.example/pub/BRIVERIA/LCD%20Monitors/";

        /// <summary>
        /// Set only after a successful extraction; nothing in this class clears it.
        /// </summary>
        public static bool IsUpdateDone = false;
        /// <summary>
        /// These hold the two parts of the last computed delay for GetDelayDaysString and are
        /// filled only by GetDelayDaysByRollingUpgradeRule.
        /// </summary>
        private static string timeZoneDays = "";
        private static string snDay = "";
        /// <summary>
        /// Hold the result of the last probe: the scalar and MCU versions of the zip found. They
        /// are 0 when nothing was found, and CDNNewMCUVersion is also 0 when no MCU part was used.
        /// </summary>
        public static int CDNNewVersion = 0;
        public static int CDNNewMCUVersion = 0;


        public DisplayFWUpdateManager()
        {
        }

        /// <summary>
        /// Record constructor for building the list to save; it copies every value as given,
        /// without checks.
        /// </summary>
        public DisplayFWUpdateManager(int index, string modelname, string seriesnumber, string fwversion, string newfwversion,
            string mcuversion, string newmcuversion, string checkdate, string reminddate, bool isnewfile)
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

        /// <summary>
        /// Returns the ProgramData path of the settings file, creating its folder first. On first
        /// use it also copies the file from UserConfig under the working directory. It returns the
        /// path even when neither file exists or the copy fails, so callers check that the file
        /// exists themselves.
        /// </summary>
        private static string GetFWUpdateFilePath()
        {
            var oldFilePath = System.IO.Path.Combine(System.IO.Path.Combine(Directory.GetCurrentDirectory(), "UserConfig"), "DisplayFWUpdate.json");
            var UserConfigFolderPath = System.IO.Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            var filePath = System.IO.Path.Combine(UserConfigFolderPath, "DisplayFWUpdate.json");

            if (!Directory.Exists(UserConfigFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(UserConfigFolderPath);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetFWUpdateFilePath] CreateDirectory Error: {ex.ToString()}");
                }
            }

            // An existing ProgramData file always wins; the working-directory file is only read
            // when the ProgramData one is missing.
            if (File.Exists(filePath))
            {
                return filePath;
            }
            if (File.Exists(oldFilePath))
            {
                try
                {
                    File.Copy(oldFilePath, filePath, true);
                }
                catch (Exception ex)
                {
                    Log.Error($"[DisplayWidgetCenter::GetFWUpdateFilePath] Copy Error: {ex.ToString()}");
                }
            }

            return filePath;
        }

        /// <summary>
        /// Writes an empty list, which serializes as "[]", so a later read always finds valid JSON.
        /// </summary>
        private static List<DisplayFWUpdateManager> CreateFWUpdateFile()
        {
            List<DisplayFWUpdateManager> updateList = new List<DisplayFWUpdateManager>();
            SaveFWUpdateSettings(updateList);
            return updateList;
        }

        /// <summary>
        /// Always returns a list. On any read or parse error the error is logged and an empty list
        /// comes back.
        /// </summary>
        public static List<DisplayFWUpdateManager> LoadFWUpdateSettings()
        {
            List<DisplayFWUpdateManager> updateList = new List<DisplayFWUpdateManager>();
            try
            {
                var settingFile = GetFWUpdateFilePath();
                if (!File.Exists(settingFile))
                {
                    CreateFWUpdateFile();
                }
                var json = File.ReadAllText(settingFile);
                // A file holding the literal null, which is what serializing a null list writes,
                // is replaced by an empty list instead of being deserialized to null.
                if (json == "null")
                {
                    if (File.Exists(settingFile))
                    {
                        File.Delete(settingFile);
                    }
                    CreateFWUpdateFile();
                    json = System.IO.File.ReadAllText(settingFile);
                }
                updateList = JsonSerializer.Deserialize<List<DisplayFWUpdateManager>>(json);
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::LoadFWUpdateSettings] Error: {ex.ToString()}");
            }
            return updateList;
        }

        /// <summary>
        /// Only public instance properties are written; the static probe fields and the private
        /// path fields are not saved. Errors are logged, not thrown.
        /// </summary>
        public static void SaveFWUpdateSettings(List<DisplayFWUpdateManager> updateList)
        {
            var filePath = GetFWUpdateFilePath();
            try
            {
                var json = JsonSerializer.Serialize(updateList);
                File.WriteAllText(filePath, json);
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::SaveFWUpdateSettings] Error: {ex.ToString()}");
            }
        }

        private static int hoursOffset
        {
            get
            {
                // Only whole hours count: an offset of +5:30 gives 5, and -3:30 gives -3.
                return TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).Hours;
            }
        }

        public DisplayFWUpdateManager(DeviceInfoWindow window)
        {
            deviceInfoWindow = window;
        }

        /// <summary>
        /// Gives "zone days+serial day" from the last GetDelayDaysByRollingUpgradeRule call, for
        /// example "5+5".
        /// </summary>
        public static string GetDelayDaysString()
        {
            return timeZoneDays + "+" + snDay;
        }

        /// <summary>
        /// The delay in days is a time-zone base (0, 5, 8, 10, 14, 21 or 28) plus the last digit of
        /// sn. For example, sn "12345" at UTC+9 gives 5 + 5 = 10. If sn is not a valid int, the
        /// base plus 7 is returned.
        /// </summary>
        public static int GetDelayDaysByRollingUpgradeRule(string sn)
        {
            int headDelayDay = 28;
            try
            {
                // Whole-hour offsets that are not listed, such as 0, +1 to +7 and +13, fall to 28.
                switch (hoursOffset)
                {
                    case 8:
                        headDelayDay = 0;   // UTC +8
                        break;
                    case 9:
                        headDelayDay = 5;   // UTC +9
                        break;
                    case 10:
                        headDelayDay = 8;   // UTC +10
                        break;
                    case 11:
                        headDelayDay = 10;  // UTC +11
                        break;
                    case 12:
                    case -12:
                    case -11:
                    case -10:
                        headDelayDay = 14;  // UTC -10 ~ UTC -12, UTC +12
                        break;
                    case -1:
                    case -2:
                    case -3:
                    case -4:
                    case -5:
                    case -6:
                    case -7:
                    case -8:
                    case -9:
                        headDelayDay = 21;  // UTC -1 ~ UTC -9
                        break;
                    default:
                        headDelayDay = 28;
                        break;
                }
                timeZoneDays = headDelayDay.ToString();
                // int.Parse throws for non-numeric text or values beyond Int32, which sends
                // control to the catch with the base already chosen.
                var snVal = int.Parse(sn) % 10;
                snDay = snVal.ToString();
                var totalDays = headDelayDay + snVal;
                Log.Information($"[DisplayWidgetCenter::GetDelayDaysByRollingUpdateRule] Total Delay Days: {totalDays.ToString()}");
                return totalDays;
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::GetDelayDaysByRollingUpdateRule] Error: {ex.ToString()}");
                // For example, a non-numeric sn at UTC+8 yields 0 + 7 = 7.
                return headDelayDay + 7;
            }
        }

        /// <summary>
        /// Only checks that some network interface is up, not that a server can be reached;
        /// CanAccessInternet makes a real request.
        /// </summary>
        public static bool IsInternetReady
        {
            get
            {
                return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            }
        }

        /// <summary>
        /// Makes a real GET to a fixed public site with a 5-second limit. Timeouts, DNS failures
        /// and non-success codes all give false.
        /// </summary>
        public static async Task<bool> CanAccessInternet()
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(5);
                    var response = await httpClient.GetAsync("https://www.google.com");
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the last two digits and sets the hundreds digit to 1: 218 gives 118, and 305 gives
        /// 105.
        /// </summary>
        private static int ReplaceFirstDigit(int input)
        {
            return (input % 100) + 100;
        }

        /// <summary>
        /// Probes up to 10 newer scalar versions, highest first, each mapped through
        /// ReplaceFirstDigit. When DeviceStatus.Series is ProductLine.ProArt and an MCU version is
        /// given, each scalar is paired with up to 20 newer MCU versions, also highest first, which
        /// is up to 200 HEAD requests. The first hit is returned and stored in the static fields;
        /// no hit or a parse error gives null.
        /// </summary>
        public static async Task<string> CheckIsFileExist(String name, string scalarVersion, string mcuVersion)
        {
            try
            {
                var url = "";
                int tempNewVersion = 0;
                int tempNewMCUVersion = 0;
                // Cleared first so that a failed or faulted probe leaves 0 rather than an earlier
                // model's result.
                CDNNewVersion = 0;
                CDNNewMCUVersion = 0;
                if (DeviceStatus.Series == ProductLine.ProArt && mcuVersion != "")
                {
                    // increase scalar version 
                    int v = 10;
                    while (v > 0)
                    {
                        tempNewVersion = int.Parse(scalarVersion) + v;
                        // Example: scalar "210" with v = 10 gives 220, which becomes 120, so the
                        // probed names always carry a version in the 100s.
                        tempNewVersion = ReplaceFirstDigit(tempNewVersion);

                        // increase MCU version
                        for (int i = 20; i > 0; i--)
                        {
                            tempNewMCUVersion = int.Parse(mcuVersion) + i;
                            // This is the same layout GetFullUrl builds from a scalar and an MCU
                            // version, so the stored versions reproduce this URL.
                            url = rootHttpPath + name + "/BRIVERIA_" + name + "_MCM" + tempNewVersion.ToString() + "." + tempNewMCUVersion.ToString() + ".zip";

                            if (await CheckUrlFileExistAsync(url))
                            {
                                CDNNewVersion = tempNewVersion;
                                CDNNewMCUVersion = tempNewMCUVersion;
                                Log.Information($"[DisplayWidgetCenter::CheckIsFileExist] New FW Url: {url}");
                                return url;
                            }
                        }
                        v--;
                    }
                }
                else
                {
                    // increase scalar version 
                    int v = 10;
                    while (v > 0)
                    {
                        tempNewVersion = int.Parse(scalarVersion) + v;
                        tempNewVersion = ReplaceFirstDigit(tempNewVersion);
                        url = rootHttpPath + name + "/BRIVERIA_" + name + "_MCM" + tempNewVersion.ToString() + ".zip";
                        if (await CheckUrlFileExistAsync(url))
                        {
                            CDNNewVersion = tempNewVersion;
                            CDNNewMCUVersion = 0;
                            Log.Information($"[DisplayWidgetCenter::CheckIsFileExist] New FW Url: {url}");
                            return url;
                        }
                        v--;
                    }
                }
                return null;
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ShowCompleteWindow] Error: {ex.ToString()}");
                return null;
            }
        }

        /// <summary>
        /// Only a 200 reply to a HEAD request counts as present. HttpRequestException becomes
        /// false; other exceptions, such as a timeout cancellation, reach the caller's catch.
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

        /// <summary>
        /// Builds the zip URL from known versions; an empty MCU version drops the ".mcu" part, so
        /// model M1 with "105" gives a file name ending _M1_MCM105.zip.
        /// </summary>
        public static string GetFullUrl(string modelName, string scalarFWVersion, string mcuFWVersion)
        {
            string fullUrl = "";
            if (mcuFWVersion == "")
            {
                fullUrl = rootHttpPath + modelName + "/BRIVERIA_" + modelName + "_MCM" + scalarFWVersion + ".zip";
            }
            else
            {
                fullUrl = rootHttpPath + modelName + "/BRIVERIA_" + modelName + "_MCM" + scalarFWVersion + "." + mcuFWVersion +".zip";
            }
            Log.Information($"[DisplayWidgetCenter::GetFullUrl] Full Url: {fullUrl}");
            return fullUrl;
        }

        /// <summary>
        /// Returns the last path segment, which is the zip file name with its extension.
        /// </summary>
        public string ParserFileNameFromUrl(string url)
        {
            var uri = new Uri(url);
            var segments = uri.Segments;
            var fileName = segments[segments.Length - 1];
            return fileName;
        }

        /// <summary>
        /// Strips only the last extension: "A_MCM105.12.zip" gives "A_MCM105.12".
        /// </summary>
        public string ParserFileNameFromFullName(string name)
        {
            var newFileName = System.IO.Path.GetFileNameWithoutExtension(name);
            return newFileName;
        }

        /// <summary>
        /// Runs the check, the download and the extraction in order on this instance. Each step
        /// logs its own failure, so a failed download still reaches ExtractZipAsync, which stops
        /// when no zip is on disk.
        /// </summary>
        public async Task DownloadFile(string url)
        {
            try
            {
                if (await HttpFileExistAsync(url))
                {
                    await DownloadSetupForExeAsync(url);

                    await ExtractZipAsync();
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadEngine] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Sends a full GET through WebRequest and closes the response at once, so this only tests
        /// that the URL answers. An error status raises WebException, which is logged and turned
        /// into false.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            System.Net.WebResponse http_response = null;
            bool exists = false;
            try
            {
                http_response = await System.Net.WebRequest.Create(http_file_url).GetResponseAsync();
                exists = (http_response != null);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::HttpFileExistAsync] Error: {ex.ToString()}");
                exists = false;
            }
            finally
            {
                http_response?.Close();
            }
            return exists;
        }

        /// <summary>
        /// Fills fileFullName, fileName and zipFilePath for ExtractZipAsync, then removes any
        /// earlier zip of the same name on the Desktop before downloading.
        /// </summary>
        private async Task DownloadSetupForExeAsync(string http_file_url)
        {
            try
            {
                fileFullName = ParserFileNameFromUrl(http_file_url);
                fileName = ParserFileNameFromFullName(fileFullName);   

                zipFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileFullName);
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                await Task.Delay(50);

                await DownloadHttpFileAsync(http_file_url, zipFilePath);
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadSetupForExeAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Streams the body to saveUrl in 8 KB chunks so that progress can be shown during the
        /// transfer; ResponseHeadersRead makes GetAsync return before the body is read. It needs
        /// deviceInfoWindow, which only the window constructor sets.
        /// </summary>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };
                    using (var response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        // Without a Content-Length header, the progress maximum is 0.
                        var totalBytes = response.Content.Headers.ContentLength ?? 0;

                        deviceInfoWindow.SyncProgressBarMaxValue(totalBytes);

                        using (var netStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            var buffer = new byte[8192];
                            var progressBarValue = 0L;
                            int bytesRead;

                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                progressBarValue += bytesRead;
                                // Reports the running byte total (8192, 16384 and so on), not the
                                // chunk size.
                                deviceInfoWindow.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information($"[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadHttpFileAsync] Error: {ex?.ToString()}");
            }
        }

        /// <summary>
        /// Extracts the zip into the Desktop folder itself, deletes the zip and sets IsUpdateDone.
        /// It returns quietly when no zip is present.
        /// </summary>
        public async Task ExtractZipAsync()
        {
            string desktopPath;
            try
            {
                desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                var newFolder = System.IO.Path.Combine(desktopPath, fileName);

                if (!File.Exists(zipFilePath))
                {
                    return;
                }
                // Removes a folder named after the zip first, because ExtractToDirectory without
                // an overwrite flag fails when a file it would write already exists. The zip's own
                // entries decide the folder layout under the Desktop.
                if (Directory.Exists(newFolder))
                {
                    Directory.Delete(newFolder, true);
                }

                // Extraction runs on a thread-pool thread, so an awaiting UI caller is not
                // blocked.
                bool extractSuccess = await Task.Run(() =>
                {
                    try
                    {
                        // If extraction fails, the zip is kept and the result is false.
                        System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, desktopPath);
                        File.Delete(zipFilePath);//清空不需要的檔案
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex.ToString()}");
                        return false;
                    }
                });

                if (extractSuccess)
                {
                    IsUpdateDone = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex.ToString()}");
            }
        }
    }
}
