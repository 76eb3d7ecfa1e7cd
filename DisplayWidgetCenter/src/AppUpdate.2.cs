/*
 * Checks a remote version.xml for a newer build of the running program, then downloads, unpacks
 * and launches its installer. CheckXmlVersion has to run first, because it reads the current file
 * version and fills DUrl, ChinaDUrl and ZipUrl from the XML for the later steps.
 * DownloadDisplayWidgetCenter goes ahead only when both DUrl and ChinaDUrl answer. It then clears
 * old setup files, streams the zip from ZipUrl into CommonPathProvider.TempFolderPath while
 * reporting progress to ApplicationSettings, and extracts it there. InstallDisplayWidgetCenter
 * validates setup.exe in that folder and starts it elevated. Failures are logged and swallowed, so
 * callers only ever see false or a task that completes.
 */
using DisplayWidgetCenter.Security;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;

namespace DisplayWidgetCenter
{
    public class AppUpdate
    {
        private ApplicationSettings applicationSettings;

        string xmlUrl = "https://updates.example/pub/monitors/app/DisplayWidgetCenter/version.xml";

        /// <summary>
        /// Static, so every instance and caller shares the last result; each CheckXmlVersion call
        /// overwrites it, and a root element that does not match leaves the value from an earlier
        /// call in place.
        /// </summary>
        public static bool HaveNewVersion;
        public string CurrentVersion;
        public string UpdateVersion;

        /// <summary>
        /// These three URLs are set only while CheckXmlVersion reads the XML; before that they are
        /// null, and every existence check on them returns false.
        /// </summary>
        string DUrl;
        string ChinaDUrl;
        string ZipUrl;
        /// <summary>
        /// The download is saved under this name in the temp folder, and ExtractZipAsync looks for
        /// the same name there.
        /// </summary>
        string zipFile = "DisplayWidgetCenter.zip";
        string versionCode;
        string versionSize;
        string versionNote;
        string downloadUrl;
        string versionLevel;

        public AppUpdate(ApplicationSettings page) {
            this.applicationSettings = page;
        }

        public bool CheckXmlVersion()
        {
            Version XmlVersion = null;

            try {
                string currentVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                this.CurrentVersion = currentVersion;

                string[] strArray = currentVersion.Split('.');
                string Version = null;

                if (strArray[0]!=null) {
                    Version = strArray[0];
                }
                
                for (int i = 1; i < strArray.Length; i++) {
                    Version += strArray[i];
                }

                int AppVersion = Convert.ToInt32(Version);
                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] Current Version: " + this.CurrentVersion.ToString());
                Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] appVersion = " + AppVersion.ToString());

                // The reader fetches the URL itself and ignores DTDs. Only a root element named
                // DisplayWidgetCenter is read.
                using (XmlTextReader reader = new XmlTextReader(this.xmlUrl)) {
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.MoveToContent();
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "DisplayWidgetCenter") {
                        string name = "";
                        // Each text node belongs to the most recent element start it follows,
                        // whatever the nesting. If an element appears twice, the later value
                        // overwrites the earlier one.
                        while (reader.Read()) {
                            if (reader.NodeType == XmlNodeType.Element) {
                                name = reader.Name;
                            } else if (reader.NodeType == XmlNodeType.Text && reader.HasValue) {
                                switch (name) {
                                case "versionName":
                                    try {
                                        // A malformed versionName is logged and leaves XmlVersion
                                        // null, so the versionCode comparison stands as the
                                        // result.
                                        XmlVersion = new Version(reader.Value);
                                        UpdateVersion = XmlVersion.ToString();
                                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] versionName: " + XmlVersion.ToString());
                                    } catch (Exception e1) {
                                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] Error parsing versionName: " + reader.Value + ", Error: " + e1.Message);
                                    }
                                    break;
                                case "versionCode":
                                    this.versionCode = reader.Value;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] versionCode: " + this.versionCode.ToString());

                                    try {
                                        // A non-numeric versionCode is logged and leaves
                                        // HaveNewVersion unchanged by this element.
                                        if (Convert.ToInt32(this.versionCode) > AppVersion) {
                                            HaveNewVersion = true;
                                        } else {
                                            HaveNewVersion = false;
                                        }
                                    } catch (Exception e2) {
                                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] Error parsing versionCode: " + this.versionCode + ", Error: " + e2.Message);
                                    }
                                    break;
                                case "versionNote":
                                    this.versionNote = reader.Value;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] versionNote: " + versionNote);
                                    break;
                                case "sizeBytes":
                                    this.versionSize = reader.Value;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] sizeBytes: " + this.versionSize.ToString());
                                    break;
                                // downloadLink and downloadLinkGlobal both fill DUrl, so whichever
                                // comes later in the file wins.
                                case "downloadLink":
                                    this.downloadUrl = reader.Value;
                                    DUrl = downloadUrl;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] downloadUrl: " + this.downloadUrl.ToString());
                                    break;
                                case "downloadLinkGlobal":
                                    this.downloadUrl = reader.Value;
                                    DUrl = downloadUrl;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] downloadLinkGlobal: " + this.downloadUrl.ToString());
                                    break;
                                case "downloadLinkChina":
                                    this.downloadUrl = reader.Value;
                                    ChinaDUrl = downloadUrl;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] downloadLinkChina: " + this.downloadUrl.ToString());
                                    break;
                                case "downloadLinkZip":
                                    this.downloadUrl = reader.Value;
                                    ZipUrl = downloadUrl;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] downloadLinkZip: " + this.downloadUrl.ToString());
                                    break;
                                case "updateLevel":
                                    this.versionLevel = reader.Value;
                                    Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] versionContent: " + versionLevel);
                                    break;
                                default:
                                    break;
                                }
                            }
                        }
                        // new Version(currentVersion) needs two to four numeric parts; if it
                        // throws, the catch below reports no update.
                        if (XmlVersion != null) {
                            HaveNewVersion = XmlVersion > new Version(currentVersion);
                        }
                    } else {
                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] NodeType & Name Not Match");
                    }
                }
            } catch (Exception e) {
                // Any network, XML or version parse failure that reaches here reports no update.
                HaveNewVersion = false;
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckXmlVersion)}] Check Version Fail: " + e.Message);
            }

            return HaveNewVersion;
        }

        /// <summary>
        /// Probes only DUrl; before CheckXmlVersion has set it, the URL is null and the probe
        /// returns false.
        /// </summary>
        public async Task <bool> IsCDNDisplayWidgetCenterExist() {
            try {
                bool wevResult = false;

                wevResult = await HttpFileExistAsync(DUrl);

                return wevResult;
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(IsCDNDisplayWidgetCenterExist)}] Error: " + e.ToString());
                return false;
            }
        }

        public async Task DownloadDisplayWidgetCenter()
        {
            try {
                bool wevResult = false;
                bool redirectResult = false;

                wevResult = await HttpFileExistAsync(DUrl);

                // ChinaDUrl is probed only after DUrl answers, so both must respond before
                // anything is deleted or downloaded.
                if (wevResult) {
                    redirectResult = await HttpFileExistAsync(ChinaDUrl);
                }

                // Old setup files are removed first because ZipFile.ExtractToDirectory throws when
                // a file it would write already exists, so a leftover setup.exe or msi with the
                // same name would block extraction.
                if (redirectResult) {
                    // Clean the temp folder firstly
                    DeleteSetupFile();

                    // A failed download is logged inside and does not stop the extraction step,
                    // which returns early when no zip was written.
                    await CheckCurrentFileAndDownloadAsync(ZipUrl);

                    await ExtractZipAsync();
                }

                return;
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadDisplayWidgetCenter)}] Error: " + e.ToString());
                return;
            }
        }

        /// <summary>
        /// A file counts as present when a response comes back; WebRequest throws on HTTP error
        /// statuses and on a null or malformed URL, and every such throw becomes false. The finally
        /// closes the response so the connection is released.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response_msg = null;
            bool httpExist = false;

            try {
                var request = WebRequest.Create(http_file_url);
                response_msg = await request.GetResponseAsync();
                httpExist = response_msg != null;

                return httpExist;
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(HttpFileExistAsync)}] Error: " + e.ToString());
                httpExist = false;
                return httpExist;
            } finally {
                response_msg?.Close();
            }
        }
        /// <summary>
        /// Creates the temp folder if it is missing, then downloads into it; errors are logged, not
        /// rethrown.
        /// </summary>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try {
                var tempFolder = CommonPathProvider.TempFolderPath;
                var tempFile = Path.Combine(tempFolder, zipFile);

                if (!Directory.Exists(tempFolder)) {
                    Directory.CreateDirectory(tempFolder);
                }
                await Task.Delay(50);

                await this.DownloadHttpFileAsync(http_file_url, tempFile);
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckCurrentFileAndDownloadAsync)}] Error: " + e.ToString());
            }
        }

        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try {
                using (HttpClient client = new HttpClient()) {
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };

                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // instead of buffered in memory. EnsureSuccessStatusCode throws on a
                    // non-success status before the file is created.
                    using (var response_msg = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead)) {
                        response_msg.EnsureSuccessStatusCode();
                        // Without a Content-Length header the progress maximum is 0.
                        var maximumValue = response_msg.Content.Headers.ContentLength.GetValueOrDefault();
                        applicationSettings.SyncProgressBarMaxValue(maximumValue);

                        using (var netStream = await response_msg.Content.ReadAsStreamAsync()) {
                            // FileMode.Create replaces any earlier zip. The 8192-byte async file
                            // buffer matches the read chunk.
                            using (Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true)) {
                                byte[] buffer = new byte[8192];
                                long progressBarValue = 0;
                                int bytesRead;
                                // To get the data from server by pulling way
                                while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                                    progressBarValue += bytesRead;
                                    // The value passed is the running byte total: for example,
                                    // three full chunks report 24576.
                                    applicationSettings.UpdateProgressBarUI(progressBarValue);
                                }
                            }
                        }
                    }
                }

                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadHttpFileAsync)}] Download done !!");
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadHttpFileAsync)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Extraction runs through Task.Run, off the calling thread. The zip is deleted only after
        /// a successful extraction, so a failed one leaves it in place.
        /// </summary>
        private async Task ExtractZipAsync()
        {
            try {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string setupPath = Path.Combine(tempFolderPath, zipFile);

                if (!File.Exists(setupPath)) {
                    return;
                }

                await Task.Run(() => {
                    try
                    {
                        ZipFile.ExtractToDirectory(setupPath, tempFolderPath);
                        File.Delete(setupPath);
                        return true;
                    }
                    catch (Exception e1)
                    {
                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractZipAsync)}] Error: " + e1.ToString());
                        return false;
                    }
                });
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractZipAsync)}] Error: " + e.ToString());
            }
        }

        public void InstallDisplayWidgetCenter()
        {
            try {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string setupPath = Path.Combine(tempFolderPath, "setup.exe");

                if (!File.Exists(setupPath)) {
                    return;
                }

                // The exclusive lock is held from validation through Process.Start and released
                // when the using block ends.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(setupPath)) {
                    // Any result other than Success logs a warning and skips the launch.
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(setupPath, out _);
                    if (validationResult != ExecutableValidationResult.Success) {
                        Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallDisplayWidgetCenter)}] Blocked launch of '{setupPath}': {validationResult}");
                        return;
                    }

                    var process = new Process
                    {
                        StartInfo = { FileName = setupPath, UseShellExecute = true, Verb = "runas" }
                    };

                    // With UseShellExecute and the runas verb, Windows asks for elevation;
                    // declining makes Start throw, and the catch logs it.
                    process.Start();
                }
            } catch (Exception e) {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractZipAsync)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Deletes only these two installer names; a File.Delete exception is not caught here and
        /// reaches the caller, where DownloadDisplayWidgetCenter logs it.
        /// </summary>
        public void DeleteSetupFile()
        {
            var tempFolder = CommonPathProvider.TempFolderPath;
            var tempFile = Path.Combine(tempFolder, "setup.exe");
            var tempFile_1 = Path.Combine(tempFolder, "DisplayWidgetCenterSetup.msi");

            if (File.Exists(tempFile)) {
                File.Delete(tempFile);
            }

            if (File.Exists(tempFile_1)) {
                File.Delete(tempFile_1);
            }
        }
    }
}
