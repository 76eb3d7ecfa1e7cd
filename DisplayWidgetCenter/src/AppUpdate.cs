/*
 * Checks a remote version.xml for a release newer than the running assembly, then downloads,
 * unpacks and launches its installer from a temp folder. CheckXmlVersionAsync must run first,
 * because it fills the URL fields, UpdateVersion and the static flags that
 * IsCDNDisplayWidgetCenterExist and DownloadDisplayWidgetCenter read. DownloadDisplayWidgetCenter
 * probes a download link and clears old setup files. It then streams the zip into
 * CommonPathProvider.TempFolderPath, reporting progress through the IAppUpdateCallback host, and
 * extracts it there. InstallDisplayWidgetCenter is a separate call that checks setup.exe with
 * ExecutableCertificateValidator and starts it elevated. Every method except the constructor and
 * DeleteSetupFile logs its errors through Serilog and returns false or nothing instead of
 * throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml;
using DisplayWidgetCenter.Security;
using Serilog;

namespace DisplayWidgetCenter
{
    public class AppUpdate
    {
        /// <summary>
        /// Receives the progress maximum and the running byte count during a download. If it is
        /// null, the first progress call throws inside DownloadHttpFileAsync, which logs the error,
        /// and no file is written.
        /// </summary>
        private IAppUpdateCallback _callbackHost;
        /// <summary>
        /// Static, so all instances share the result of the most recent check. Any exception during
        /// a check resets it to false.
        /// </summary>
        public static bool HaveNewVersion = false;
        /// <summary>
        /// Set only when the request and the XML read finish without an exception, even if the root
        /// element does not match. Nothing in this class clears it.
        /// </summary>
        public static bool HasSuccessfullyChecked = false;

        /// <summary>
        /// CurrentVersion holds the raw FileVersion string. UpdateVersion is the normalized Version
        /// text of versionName, so "01.2" is stored as "1.2".
        /// </summary>
        public string CurrentVersion = null;
        public string UpdateVersion = null;
        /// <summary>
        /// These stay null until a check reads the matching element. DUrl takes whichever of
        /// downloadLink or downloadLinkGlobal appears later, and downloadUrl ends up as the last
        /// link of any kind.
        /// </summary>
        private string DUrl = null;
        private string ChinaDUrl = null;
        private string ZipUrl = null;
        private string versionCode = null;
        private string versionSize = null;
        private string versionNote = null;
        private string downloadUrl = null;
        private string versionLevel = null;

        /// <summary>
        /// The download is saved under this name in the temp folder, overwriting any earlier copy,
        /// and extraction deletes it only after it succeeds.
        /// </summary>
        private string zipFile = "DisplayWidgetCenter.zip";
        private string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/version.xml";

        public AppUpdate(IAppUpdateCallback host)
        {
            _callbackHost = host;
        }

        /// <summary>
        /// Compares the running version with the feed and returns the static HaveNewVersion. When a
        /// valid versionName is present, Version comparison decides. Otherwise the versionCode
        /// integer is compared with the running FileVersion's digits glued together.
        /// </summary>
        public async Task<bool> CheckXmlVersionAsync()
        {
            Version versionName = null;

            try
            {
                var fileVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

                CurrentVersion = fileVersion;
                string[] numbers = fileVersion.Split('.');
                string numbersToString = null;
                if (numbers[0] != null)
                {
                    numbersToString = numbers[0];
                }
                for (int i = 1; i < numbers.Length; i++)
                {
                    numbersToString += numbers[i];
                }
                int appVersion = Convert.ToInt32(numbersToString);

                Log.Information("[DisplayWidgetCenter::CheckXmlVersion] Current Version: " + CurrentVersion.ToString());
                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] appVersion = " + appVersion.ToString());

                var request = WebRequest.Create(xmlUrl);

                var responseTask = request.GetResponseAsync();
                // Races the response against an 8-second delay, so a stalled server ends the check
                // instead of holding it open.
                var completed = await Task.WhenAny(responseTask, Task.Delay(TimeSpan.FromSeconds(8)));
                if (completed != responseTask)
                {
                    // The TimeoutException reaches the outer catch, which sets the flag to false
                    // and leaves HasSuccessfullyChecked unchanged.
                    request.Abort();
                    throw new TimeoutException("version.xml request timed out");
                }

                using (var response = await responseTask)
                {
                    using (var stream = response.GetResponseStream())
                    {
                        using (var reader = XmlReader.Create(stream, new XmlReaderSettings()))
                        {
                            // Skips the XML declaration, comments and whitespace so the root
                            // element can be tested directly.
                            reader.MoveToContent();
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "DisplayWidgetCenter")
                            {
                                // Holds the name of the most recent start element; each text node
                                // is assigned to it. Names are matched case-sensitively, unknown
                                // elements are ignored, and CDATA is skipped because only Text
                                // nodes are taken.
                                string readerName = "";
                                while (reader.Read())
                                {
                                    if (reader.NodeType == XmlNodeType.Element)
                                    {
                                        readerName = reader.Name;
                                        continue;
                                    }
                                    if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                                    {
                                        switch (readerName)
                                        {
                                            case "versionName":
                                                try
                                                {
                                                    // A bad versionName is logged and skipped; the
                                                    // versionCode result then stands.
                                                    versionName = new Version(reader.Value);
                                                    UpdateVersion = versionName.ToString();
                                                    Log.Information("[DisplayWidgetCenter::CheckXmlVersion] versionName: " + versionName.ToString());
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Error parsing versionName: " + reader.Value + ", Error: " + ex.Message);
                                                }
                                                break;

                                            case "versionCode":
                                                versionCode = reader.Value;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] versionCode: " + versionCode.ToString());
                                                try
                                                {
                                                    // Used only when versionName is missing or bad (see
                                                    // below). If versionCode is not an integer, the flag
                                                    // keeps its earlier value.
                                                    if (Convert.ToInt32(versionCode) > appVersion)
                                                        HaveNewVersion = true;
                                                    else
                                                        HaveNewVersion = false;
                                                }
                                                catch (Exception ex)
                                                {
                                                    Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Error parsing versionCode: " + versionCode + ", Error: " + ex.Message);
                                                }
                                                break;

                                            case "versionNote":
                                                versionNote = reader.Value;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] versionNote: " + versionNote);
                                                break;

                                            case "sizeBytes":
                                                versionSize = reader.Value;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] sizeBytes: " + versionSize.ToString());
                                                break;

                                            case "downloadLink":
                                                downloadUrl = reader.Value;
                                                DUrl = downloadUrl;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadUrl: " + downloadUrl.ToString());
                                                break;

                                            // Writes the same DUrl field as downloadLink, so
                                            // whichever of the two comes later in the file wins.
                                            case "downloadLinkGlobal":
                                                downloadUrl = reader.Value;
                                                DUrl = downloadUrl;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadLinkGlobal: " + downloadUrl.ToString());
                                                break;

                                            case "downloadLinkChina":
                                                downloadUrl = reader.Value;
                                                ChinaDUrl = downloadUrl;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadLinkChina: " + downloadUrl.ToString());
                                                break;

                                            case "downloadLinkZip":
                                                downloadUrl = reader.Value;
                                                ZipUrl = downloadUrl;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadLinkZip: " + downloadUrl.ToString());
                                                break;

                                            case "updateLevel":
                                                versionLevel = reader.Value;
                                                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] versionContent: " + versionLevel);
                                                break;
                                        }
                                    }
                                }

                                // Glued digits misorder versions (1.1.0.0 gives 1100, below 10100
                                // for 1.0.10.0), so a parsed versionName decides by its parts.
                                if (versionName != null)
                                {
                                    HaveNewVersion = versionName > new Version(fileVersion);
                                }
                            }
                            else
                            {
                                // With a wrong root element no fields are read, and HaveNewVersion
                                // keeps whatever value an earlier check left.
                                Log.Information("[DisplayWidgetCenter::CheckXmlVersion] NodeType & Name Not Match");
                            }
                        }
                    }
                }
                // Also reached after a root mismatch, so true here means the feed was fetched, not
                // that it held version data.
                HasSuccessfullyChecked = true;
            }
            catch (Exception ex)
            {
                HaveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Check Version Fail: " + ex.Message);
            }

            return HaveNewVersion;
        }

        /// <summary>
        /// Probes only DUrl. Before a check, or when the feed lacks both global link elements, DUrl
        /// is null, WebRequest.Create throws, and the result is false.
        /// </summary>
        public async Task<bool> IsCDNDisplayWidgetCenterExist()
        {
            try
            {
                bool DUrlExist = await HttpFileExistAsync(DUrl);
                return DUrlExist;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::IsCDNDisplayWidgetCenterExist] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// ChinaDUrl is tried only when DUrl does not respond. If neither responds, nothing is
        /// deleted or downloaded.
        /// </summary>
        public async Task DownloadDisplayWidgetCenter()
        {
            try
            {
                // DUrl or ChinaDUrl must respond before anything is deleted or downloaded,
                // yet the package itself comes from ZipUrl.
                bool DUrlExist = await HttpFileExistAsync(DUrl);
                if (!DUrlExist)
                    DUrlExist = await HttpFileExistAsync(ChinaDUrl);

                if (DUrlExist)
                {
                    // Runs before extraction because ZipFile.ExtractToDirectory throws when a
                    // target file already exists. If this throws, the outer catch logs it and the
                    // download is skipped.
                    DeleteSetupFile();
                    // Each step catches its own errors, so ExtractZipAsync still runs after a
                    // failed download and acts on whatever zip is at the path, or returns if there
                    // is none.
                    await CheckCurrentFileAndDownloadAsync(ZipUrl);
                    await ExtractZipAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadDisplayWidgetCenter] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Sends a request and closes the response without reading the body. HttpWebRequest throws
        /// WebException for error status codes, so true means a non-error reply. A null or
        /// malformed URL throws in Create and gives false.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;

            try
            {
                var request = WebRequest.Create(http_file_url);
                response = await request.GetResponseAsync();

                return response != null;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                response?.Close();
            }
        }

        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                string TempFolderPath = CommonPathProvider.TempFolderPath;

                string DownloadPath = Path.Combine(TempFolderPath, zipFile);

                // Creates the temp folder if it is missing, because FileStream will not create
                // missing directories.
                if (!Directory.Exists(TempFolderPath))
                {
                    Directory.CreateDirectory(TempFolderPath);
                }

                await Task.Delay(50);

                await DownloadHttpFileAsync(http_file_url, DownloadPath);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::CheckCurrentFileAndDownloadAsync] Error: " + ex.ToString());
            }
        }

        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Asks caches along the way not to serve or keep a stored copy, so a stale
                    // package is not returned.
                    httpClient.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    // ResponseHeadersRead returns once the headers arrive, so the body streams in
                    // chunks instead of being buffered whole. EnsureSuccessStatusCode throws
                    // before the file is opened, so an error status leaves no new zip.
                    using (var response = await httpClient.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // Without a Content-Length header the maximum is 0, while the reported
                        // byte count still grows.
                        long totalBytes = response.Content.Headers.ContentLength ?? 0;
                        _callbackHost.SyncProgressBarMaxValue(totalBytes);

                        using (var netStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            long progressBarValue = 0;
                            int bytesRead;

                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                progressBarValue += bytesRead;
                                // Reports the cumulative total, not the chunk size: reads of 8192,
                                // 8192 and 3616 bytes report 8192, 16384 and 20000.
                                _callbackHost.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }

                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + ex?.ToString());
            }
        }

        private async Task ExtractZipAsync()
        {
            try
            {
                string TempFolderPath = CommonPathProvider.TempFolderPath;

                string SetupPath = Path.Combine(TempFolderPath, zipFile);

                // A missing zip, for example after a failed download, ends the method quietly.
                if (!File.Exists(SetupPath))
                    return;

                // Runs the blocking extraction on a thread-pool thread. The returned bool is
                // discarded, and failures are only logged.
                await Task.Run(() =>
                {
                    try
                    {
	                        ZipFile.ExtractToDirectory(SetupPath, TempFolderPath);
	                        // Runs only after extraction succeeds, so a zip that failed to extract
	                        // stays in place for the next attempt.
	                        File.Delete(SetupPath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing when setup.exe is absent from the temp folder. Otherwise it checks the
        /// file's certificate and starts it.
        /// </summary>
        public void InstallDisplayWidgetCenter()
        {
            try
            {
                string TempFolderPath = CommonPathProvider.TempFolderPath;
                string SetupPath = Path.Combine(TempFolderPath, "setup.exe");

                if (!File.Exists(SetupPath))
                    return;

                // The lock is held across both validation and Process.Start, so the file that was
                // checked is the one launched under the same lock.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(SetupPath))
                {
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(
                        SetupPath,
                        out _);

                    // Any result other than ExecutableValidationResult.Success blocks the launch,
                    // and the reason is only logged.
                    if (validationResult != ExecutableValidationResult.Success)
                    {
                        Log.Warning($"[DisplayWidgetCenter::InstallDisplayWidgetCenter] Blocked launch of '{SetupPath}': {validationResult}");
                        return;
                    }

                    var process = new Process();
                    process.StartInfo.FileName = SetupPath;
                    // With shell execute, the runas verb asks Windows for elevation. If the user
                    // declines, Start throws Win32Exception, which the catch logs.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = "runas";
                    process.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::InstallDisplayWidgetCenter] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Has no exception handling, so a locked or protected file makes File.Delete throw to the
        /// caller.
        /// </summary>
        public void DeleteSetupFile()
        {
            string TempFolderPath = CommonPathProvider.TempFolderPath;
            string SetupPath = Path.Combine(TempFolderPath, "setup.exe");
            string DisplayWidgetCenterSetupPath = Path.Combine(TempFolderPath, "DisplayWidgetCenterSetup.msi");

            if (File.Exists(SetupPath))
            {
                File.Delete(SetupPath);
            }

            if (File.Exists(DisplayWidgetCenterSetupPath))
            {
                File.Delete(DisplayWidgetCenterSetupPath);
            }
        }
    }
}
