/*
 * Finds, version-checks, downloads and unpacks a separately shipped voice-control executable.
 * CheckProgramDataDirectory locates the executable under the common application data folder and
 * records it in the static SVCExePath. GetXmlSmartVoiceControlVersion reads a remote XML manifest
 * into UpdateVersion, UpdateCode, SupportCode and downloadUrl, and compares the manifest version
 * with the local file version. DownloadSmartVoiceControl streams the zip into the temp folder,
 * reporting byte progress to the AiAdvisorPage, then extracts it into the program-data folder.
 * Running the version check first matters, because it is what replaces the built-in download URL
 * with the manifest's link.
 */
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Xml;

namespace DisplayWidgetCenter
{
    public class SmartVoiceControlDownloader
    {
        /// <summary>
        /// Receives progress callbacks during a download and is called without a null check, so it
        /// must be set before downloading.
        /// </summary>
        private AiAdvisorPage aiAdvisorPagePage = null;
        /// <summary>
        /// Name of the temp zip file. DeleteZipFile repeats this literal instead of reading the
        /// field, so the two must stay the same.
        /// </summary>
        private string zipFile = "SmartVoiceControl.zip";
        private string downloadFile = null;

        /// <summary>
        /// Built-in download location, used until a manifest's downloadLinkGlobal value replaces
        /// it.
        /// </summary>
        private string downloadUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/SmartVoiceControl/SmartVoiceControl.zip";
        private string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/SmartVoiceControl/SmartVoiceControl_Version.xml";

        private string appVersion = "1.0.0.0";
        /// <summary>
        /// UpdateCode and SupportCode are parsed from the manifest's versionCode and
        /// supportDWCVersion. If a value is absent or not an integer, each keeps its previous
        /// value, which starts at 0.
        /// </summary>
        public int UpdateCode = 0;
        public int SupportCode = 0;
        private string versionCode = null;
        private string supportCode = null;
        /// <summary>
        /// Normalised Version.ToString() text of the manifest's versionName. It is null until one
        /// parses, and it is not reset by later checks.
        /// </summary>
        public string UpdateVersion = null;
        private bool haveNewVersion = false;
        /// <summary>
        /// Static, so it is shared by all instances. It is set only when the executable is found
        /// and is never cleared.
        /// </summary>
        public static string SVCExePath = "";

        public SmartVoiceControlDownloader(AiAdvisorPage page)
        {
            aiAdvisorPagePage = page;
        }

        /// <summary>
        /// Besides returning presence, this sets SVCExePath as a side effect. It also reads the
        /// file version, so an exception there makes it report false.
        /// </summary>
        public bool IsLocalSmartVoiceControlExist()
        {
            try
            {
                if (CheckProgramDataDirectory() == true)
                {
                    GetVoiceControlFileVersion(SVCExePath);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::isLocalCalibrationToolExist] Error: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Looks for the executable in a fixed SmartVoiceControl subfolder of the common
        /// application data folder.
        /// </summary>
        private static bool CheckProgramDataDirectory()
        {
            string programDataDirectoryPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BRIVERIA", "DisplayWidgetCenter", "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");
            if (File.Exists(programDataDirectoryPath))
            {
                SVCExePath = programDataDirectoryPath;
                Serilog.Log.Information($"[DisplayWidgetCenter::CheckProgramDataDirectory] Smart Voice Control exe Path: {SVCExePath}");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns FileVersion, not ProductVersion, and can be null for an executable without a
        /// version resource.
        /// </summary>
        public string GetVoiceControlFileVersion(string filePath)
        {
            FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath);
            string productVersion = fileVersionInfo.ProductVersion;
            string fileVersion = fileVersionInfo.FileVersion;

            return fileVersion;
        }

        /// <summary>
        /// Takes the local version first, then reads the manifest from the network. The root
        /// element must be SmartVoiceControl. It then walks every node, remembering the last start
        /// element so each text node can be assigned to its field. It returns true only when a
        /// versionName parses and is greater than the local version. A network or XML exception
        /// returns false, but fields assigned before the failure keep their values.
        /// </summary>
        public bool GetXmlSmartVoiceControlVersion()
        {
            haveNewVersion = false;
            Version appCdnVer = null;
            try
            {
                if (IsLocalSmartVoiceControlExist() == true)
                {
                    appVersion = GetVoiceControlFileVersion(SVCExePath);
                }
                else
                {
                    appVersion = "1.0.0.0";
                }

                using (XmlTextReader reader = new XmlTextReader(xmlUrl))
                {
                    // With DTD processing prohibited, a manifest that contains a DTD throws and is
                    // caught below instead of being processed.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    // Skips the XML declaration, comments and whitespace so the root element can
                    // be checked.
                    reader.MoveToContent();
                    string strElementName = "";
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != "SmartVoiceControl")
                    {
                        Serilog.Log.Warning("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Invalid XML structure: Root element is not SmartVoiceControl");
                        return false;
                    }

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Only the name of the latest start element is kept, and nesting is
                            // ignored. A matching element name anywhere in the tree is therefore
                            // read, and a repeated element lets its last occurrence win.
                            strElementName = reader.Name;
                        }
                        else if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                        {
                            switch (strElementName)
                            {
                                case "versionName":
                                    try
                                    {
                                        // Version needs two to four numeric components, so for
                                        // example "2" throws. The error is logged and
                                        // haveNewVersion keeps its earlier value.
                                        appCdnVer = new Version(reader.Value);
                                        UpdateVersion = appCdnVer.ToString();
                                        // A null local version from GetVoiceControlFileVersion
                                        // throws inside CompareVersions and is caught by this
                                        // inner handler.
                                        haveNewVersion = CompareVersions(appVersion, UpdateVersion);
                                        Serilog.Log.Information($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] versionName: {appCdnVer.ToString()} haveNewVersion: {haveNewVersion.ToString()}");
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing versionName: {reader.Value}, Error: {ex.Message}");
                                    }
                                    break;

                                case "versionCode":
                                    versionCode = reader.Value;
                                    Serilog.Log.Information($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] versionCode: {versionCode.ToString()}");
                                    try
                                    {
                                        // Convert.ToInt32 throws on non-numeric text, and the
                                        // catch leaves UpdateCode unchanged.
                                        UpdateCode = Convert.ToInt32(versionCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing versionCode: {versionCode}, Error: {ex.Message}");
                                    }
                                    break;

                                case "supportDWCVersion":
                                    supportCode = reader.Value;
                                    Serilog.Log.Information($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] DWC Support Code: {supportCode.ToString()}");
                                    try
                                    {
                                        SupportCode = Convert.ToInt32(supportCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing supportDWCVersion: {supportCode}, Error: {ex.Message}");
                                    }
                                    break;

                                case "downloadLinkGlobal":
                                    // Replaces the URL used by this instance's later existence
                                    // checks and downloads.
                                    downloadUrl = reader.Value;
                                    Serilog.Log.Information($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] downloadLinkGlobal: {downloadUrl}");
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                haveNewVersion = false;
                Serilog.Log.Error($"[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Check Version Fail: {ex.Message}");
            }

            return haveNewVersion;
        }

        private bool CompareVersions(string EngineVer, string CDNVer)
        {
            // Split the version numbers into parts
            string[] parts1 = EngineVer.Split('.');
            string[] parts2 = CDNVer.Split('.');

            // Compare each part of the version numbers numerically
            int maxLength = Math.Max(parts1.Length, parts2.Length);
            for (int i = 0; i < maxLength; i++)
            {
                int part1 = i < parts1.Length ? int.Parse(parts1[i]) : 0;
                int part2 = i < parts2.Length ? int.Parse(parts2[i]) : 0;

                if (part1 < part2)
                {
                    // The first version is less than the second version
                    return true;
                }
                else if (part1 > part2)
                {
                    // The first version is greater than the second version
                    return false;
                }
            }

            // Both versions are equal
            return false;
        }

        /// <summary>
        /// Probes whichever downloadUrl is current, so the answer depends on whether a manifest
        /// check has already replaced it.
        /// </summary>
        public async Task<bool> IsCDNSmartVoiceControlExist()
        {
            try
            {
                return await HttpFileExistAsync(downloadUrl);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::IsCDNSmartVoiceControlExist] Error: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// The program (re)checks the version on the CDN, as CheckVoiceControlStatus awaits it.
        /// </summary>
        public async Task<(bool isNewVersionFound, Version? remoteVersion)> CheckRemoteVersionAsync()
        {
            // The blocking manifest read runs on a thread-pool thread so the awaiting caller's
            // thread is not held up.
            bool isNewVersionFound = await Task.Run(() => GetXmlSmartVoiceControlVersion());
            // UpdateVersion is never cleared, so after a failed check this can still carry the
            // version from an earlier successful check.
            return (isNewVersionFound, UpdateVersion == null ? null : new Version(UpdateVersion));
        }

        /// <summary>
        /// True when the agent's executable stands in place after the download and extraction.
        /// </summary>
        public async Task<bool> DownloadSmartVoiceControl(bool isUpdate)
        {
            // Steps, in order: probe the URL, delete any old temp zip (the download step skips the
            // download when a zip already exists), download, and for an update remove the
            // installed folder. It then extracts and finally confirms the executable is present.
            // Download errors are rethrown to here and become false.
            try
            {
                if (await HttpFileExistAsync(downloadUrl) == true)
                {
                    DeleteZipFile();
                    await CheckCurrentFileAndDownloadAsync(downloadUrl);
                    if (isUpdate == true)
                    {
                        DeleteSmartVoiceControlFolder();
                        await Task.Delay(1000);
                    }
                    await ExtractZipAsync();
                    // Success is judged by whether the executable is present, because
                    // ExtractZipAsync logs its own errors instead of reporting them.
                    return IsLocalSmartVoiceControlExist();
                }
                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::DownloadSmartVoiceControl] Error: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// A URL counts as existing when a response arrives without an exception. WebRequest throws
        /// a WebException for HTTP error statuses such as 404, which becomes false. The response is
        /// always closed in finally.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse webresponse = null;
            bool flag = false;
            try
            {
                webresponse = await WebRequest.Create(http_file_url).GetResponseAsync();
                flag = webresponse != null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::HttpFileExistAsync] Error: {ex.ToString()}");
                flag = false;
            }
            finally
            {
                if (webresponse != null)
                {
                    webresponse.Close();
                }
            }
            return flag;
        }

        /// <summary>
        /// Sets downloadFile and creates the temp folder if needed. An existing zip is kept and the
        /// download is skipped. Exceptions are logged and rethrown so DownloadSmartVoiceControl can
        /// fail.
        /// </summary>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                var tempFolder = CommonPathProvider.TempFolderPath;
                downloadFile = Path.Combine(tempFolder, zipFile);

                if (!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                if (File.Exists(downloadFile) == true)
                {
                    return;
                }

                await Task.Delay(50);
                await DownloadHttpFileAsync(http_file_url, downloadFile);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::CheckCurrentFileAndDownloadAsync] Error: {ex.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// ResponseHeadersRead starts streaming as soon as the headers arrive, so the zip is not
        /// buffered whole in memory. No-cache headers ask intermediaries for a fresh copy. A
        /// non-success status throws from EnsureSuccessStatusCode.
        /// </summary>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // Set cache control headers to prevent caching
                    client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };
                    using (var response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // Without a Content-Length header, the progress maximum sent to the page
                        // is 0.
                        long progressBarMaxValue = response.Content.Headers.ContentLength.GetValueOrDefault();
                        aiAdvisorPagePage.SyncProgressBarMaxValue(progressBarMaxValue);

                        using (var netStream = await response.Content.ReadAsStreamAsync())
                        {
                            // FileMode.Create truncates any existing file at the path. The stream
                            // is exclusive (FileShare.None), asynchronous and uses an 8192-byte
                            // buffer.
                            using (var fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                            {
                                var buffer = new byte[8192];
                                int bytesRead;
                                long progressBarValue = 0;
                                while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                                    progressBarValue += bytesRead;
                                    // Reports the running byte total after each chunk. For
                                    // example, three full reads report 8192, 16384 and 24576.
                                    aiAdvisorPagePage.UpdateProgressBarUI(progressBarValue);
                                }
                            }
                        }
                    }
                }
                Serilog.Log.Information($"[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::DownloadHttpFileAsync] Error: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the temp zip is missing. For the check in DownloadSmartVoiceControl to
        /// pass, the archive's layout must put the executable at the path CheckProgramDataDirectory
        /// looks for.
        /// </summary>
        private async Task ExtractZipAsync()
        {
            try
            {
                var tempFolder = CommonPathProvider.TempFolderPath;
                string setupPath = Path.Combine(tempFolder, zipFile);
                if (!File.Exists(setupPath))
                {
                    return;
                }

                if (!Directory.Exists(CommonPathProvider.DWCInProgramDataFolderPath))
                {
                    Directory.CreateDirectory(CommonPathProvider.DWCInProgramDataFolderPath);
                }

                await Task.Run(() =>
                {
                    try
                    {
                        // ExtractToDirectory without overwrite throws if a target file already
                        // exists, which is why an update deletes the installed folder first. On
                        // that exception the error is logged and the zip is left in place.
                        ZipFile.ExtractToDirectory(setupPath, CommonPathProvider.DWCInProgramDataFolderPath);
                        Task.Delay(100);
                        File.Delete(setupPath);

                        return true;
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex}");
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex}");
            }
        }

        /// <summary>
        /// Errors are only logged, so a locked zip can remain; CheckCurrentFileAndDownloadAsync
        /// would then reuse it instead of downloading.
        /// </summary>
        private void DeleteZipFile()
        {
            try
            {
                var tempFolder = CommonPathProvider.TempFolderPath;
                string voiceControlZip = Path.Combine(tempFolder, "SmartVoiceControl.zip");

                if (File.Exists(voiceControlZip))
                {
                    File.Delete(voiceControlZip);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::DeleteZipFile] Error: {ex}");
            }
        }

        /// <summary>
        /// Deletes the installed folder recursively. A failure, such as a file in use, is only
        /// logged, and extraction still proceeds afterwards.
        /// </summary>
        private void DeleteSmartVoiceControlFolder()
        {
            try
            {
                string voiceControlFolder = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "SmartVoiceControl");

                if (Directory.Exists(voiceControlFolder))
                {
                    Directory.Delete(voiceControlFolder, true);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error($"[DisplayWidgetCenter::DeleteSmartVoiceControlFolder] Error: {ex}");
            }
        }
    }
}
