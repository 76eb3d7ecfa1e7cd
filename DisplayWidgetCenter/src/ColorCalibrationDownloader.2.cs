/*
 * Finds, checks for updates of, downloads and installs an external calibration tool.
 * isLocalCalibrationToolExist looks in the working directory and then in a Program Files (x86)
 * folder, and stores the path it finds in the static ExePath. GetXmlCaliContrOVersion compares
 * that file's version with the version in a remote XML file. DownloadCalibrationTool runs the
 * install in a fixed order: check the remote zip, delete the old setup exe, download the zip into
 * a LocalApplicationData folder, extract it there, then launch the extracted exe elevated. Each
 * step logs its own exceptions to Serilog, so a failing step does not stop the steps after it.
 */
using System;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Threading.Tasks;
using System.Xml;
using DisplayWidgetCenter.Security;
using Microsoft.Web.WebView2.Core;
using static DisplayWidgetCenter.CabAssist;
using static DisplayWidgetCenter.OverdriveValueAPI;
using static DisplayWidgetCenter.OverdriveValuePage;
using static DisplayWidgetCenter.ToggleButton;
using Version = System.Version;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationDownloader
    {
        /// <summary>
        /// Receives download progress: its maximum is set once per download and its value after
        /// every chunk written.
        /// </summary>
        private ColorCalibrationPage colorCalibrationPage;

        /// <summary>
        /// File name of the zip. Other names come from it: the setup exe name (".zip" replaced by
        /// ".exe") and the install folder name (".zip" removed).
        /// </summary>
        private string zipFile = "ProArtCaliContrO.zip";
        /// <summary>
        /// Set by CheckCurrentFileAndDownloadAsync before it decides whether to download. Stays
        /// null until that method runs.
        /// </summary>
        private string? downloadFile;

        private string DUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/CaliContrO/Installer/ProArtCaliContrO.zip";
        private string currentDirectory;
        private string appVersion = "1.0.0.0";


        private string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/CaliContrO/ProArtCaliContrO_Version.xml";
        
        private string supportCode;
        /// <summary>
        /// UpdateCode and SupportCode keep their previous values when the matching XML text is
        /// missing or is not an integer.
        /// </summary>
        public int UpdateCode;
        public int SupportCode;

        private string versionCode;
        /// <summary>
        /// Holds the remote version after normalisation by System.Version, so "01.2" is stored as
        /// "1.2".
        /// </summary>
        public string UpdateVersion;

        private bool haveNewVersion;
        /// <summary>
        /// Static, so every instance shares it. It is set by a successful local lookup, and
        /// InstallCalibrationTool also sets it before it knows whether a setup file exists.
        /// </summary>
        public static string ExePath = "";



        public ColorCalibrationDownloader(ColorCalibrationPage page)
        {
            colorCalibrationPage = page;
        }

        /// <summary>
        /// Checks the working directory first and then the Program Files (x86) install folder; the
        /// first file found wins. The file's version is read, but the result is not used here. Any
        /// exception, such as an unreadable version resource, gives false.
        /// </summary>
        public bool isLocalCalibrationToolExist()
        {
            try
            {
                currentDirectory = Directory.GetCurrentDirectory();
                string appFilePath = Path.Combine(Path.Combine(currentDirectory, "ProArtCaliContrO"), "ProArtCaliContrO.exe");
                if (File.Exists(appFilePath))
                {
                    GetCalibrationToolFileVersion(appFilePath);
                    ColorCalibrationDownloader.ExePath = appFilePath;
                    return true;
                }
                else
                {
                    appFilePath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BRIVERIA"), "ProArtCaliContrO"), "ProArtCaliContrO.exe");
                    if (File.Exists(appFilePath))
                    {
                        GetCalibrationToolFileVersion(appFilePath);
                        ColorCalibrationDownloader.ExePath = appFilePath;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::isLocalCalibrationToolExist] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns FileVersion rather than ProductVersion. For a file without a version resource
        /// this value can be null.
        /// </summary>
        public string GetCalibrationToolFileVersion(string filePath)
        {
            FileVersionInfo ProductVersion = FileVersionInfo.GetVersionInfo(filePath);
            string ProName = ProductVersion.FileVersion;
            string ProVer = ProductVersion.ProductVersion;
            return ProName;
        }

        /// <summary>
        /// Returns true only if a versionName element was read, parsed and found greater than the
        /// local version. A missing root element, an unreachable URL or malformed XML all give
        /// false.
        /// </summary>
        public bool GetXmlCaliContrOVersion()
        {
            haveNewVersion = false;
            Version versionName = null;

            try
            {
                // Calling this again refreshes ExePath, so the version read on the next line comes
                // from the file just found.
                if (isLocalCalibrationToolExist())
                {
                    appVersion = GetCalibrationToolFileVersion(ExePath);
                }
                else
                {
                    appVersion = "1.0.0.0";
                }

                // XmlTextReader given a URL string fetches the document over HTTP itself. Network
                // failures surface here and are caught by the outer catch.
                using (XmlTextReader reader = new XmlTextReader(xmlUrl))
                {
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.MoveToContent();

                    // MoveToContent skips the declaration and whitespace, so this test looks at
                    // the root element.
                    if (reader.NodeType != XmlNodeType.Element || reader.Name != "ProArtCaliContrO")
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::GetXmlCaliContrOVersion] Invalid XML structure: Root element is not ProArtCaliContrO");
                        return false;
                    }

                    // Holds the name of the most recent start element. Each text node is assigned
                    // to that name, which is how <versionName>2.1</versionName> sets versionName
                    // to "2.1".
                    string elementName = "";

                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            elementName = reader.Name;
                        }
                        else if (reader.NodeType == XmlNodeType.Text && reader.HasValue)
                        {
                            switch (elementName)
                            {
                                case "versionName":
                                    try
                                    {
                                        // Version throws on text with fewer than two parts or with
                                        // non-numeric parts, for example "2". The inner catch logs
                                        // this and leaves haveNewVersion as it was.
                                        versionName = new Version(reader.Value);
                                        UpdateVersion = versionName.ToString();

                                        // If versionName appears more than once, the last
                                        // occurrence decides the result.
                                        haveNewVersion = CompareVersions(appVersion, UpdateVersion);
                                        Serilog.Log.Information("[DisplayWidgetCenter::GetXmlCaliContrOVersion] versionName: " + versionName.ToString() + " haveNewVersion: " + haveNewVersion.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error("[DisplayWidgetCenter::GetXmlCaliContrOVersion] Error parsing versionName: " + reader.Value + ", Error: " + ex.Message);
                                    }
                                    break;

                                case "versionCode":
                                    versionCode = reader.Value;
                                    Serilog.Log.Information("[DisplayWidgetCenter::GetXmlCaliContrOVersion] versionCode: " + versionCode.ToString());
                                    try
                                    {
                                        UpdateCode = Convert.ToInt32(versionCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error("[DisplayWidgetCenter::GetXmlCaliContrOVersion] Error parsing versionCode: " + versionCode + ", Error: " + ex.Message);
                                    }
                                    break;

                                case "supportDWCVersion":
                                    supportCode = reader.Value;
                                    Serilog.Log.Information("[DisplayWidgetCenter::GetXmlCaliContrOVersion] DWC Support Code: " + supportCode.ToString());
                                    try
                                    {
                                        SupportCode = Convert.ToInt32(supportCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Serilog.Log.Error("[DisplayWidgetCenter::GetXmlCaliContrOVersion] Error parsing supportDWCVersion: " + supportCode + ", Error: " + ex.Message);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through can leave fields such as UpdateCode already set by
                // elements read before the error.
                haveNewVersion = false;
                Serilog.Log.Error("[DisplayWidgetCenter::GetXmlCaliContrOVersion] An unexpected error occurred: " + ex.Message);
            }
            return haveNewVersion;
        }

        private bool CompareVersions(string EngineVer, string CDNVer)
        {
            string[] oldParts = EngineVer.Split('.');
            string[] newParts = CDNVer.Split('.');

            int maxLength = Math.Max(oldParts.Length, newParts.Length);

            for (int i = 0; i < maxLength; i++)
            {
                // A missing trailing part counts as 0, so "1.2" and "1.2.0" compare as equal and
                // give false.
                int oldPart = i < oldParts.Length ? int.Parse(oldParts[i]) : 0;
                int newPart = i < newParts.Length ? int.Parse(newParts[i]) : 0;

                if (oldPart < newPart)
                    return true; // Old version is less than new version
                if (oldPart > newPart)
                    return false; // Old version is greater than new version
            }

            return false; // Versions are equal
        }

        public async Task<bool> IsCDNCalibrationToolExist()
        {
            try
            {
                // HttpFileExistAsync already catches its own exceptions, so this catch only sees
                // failures outside that method.
                return await HttpFileExistAsync(DUrl);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsCDNCalibrationToolExist] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// If the zip URL cannot be reached, nothing is deleted or downloaded. The later steps do
        /// not return success, so each one looks for the file the previous step should have
        /// produced and stops quietly if it is missing.
        /// </summary>
        public async Task DownloadCalibrationTool()
        {
            try
            {
                if (!await HttpFileExistAsync(DUrl))
                {
                    return;
                }
                // The old setup exe must be removed before extraction. ZipFile.ExtractToDirectory
                // without overwrite throws when a target file already exists.
                DeleteSetupFile();
                await CheckCurrentFileAndDownloadAsync(DUrl);
                await ExtractZipAsync();
                await InstallCalibrationTool();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::DownloadCalibrationTool] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// WebRequest throws a WebException for error status codes such as 404, so any response
        /// that is returned means the file exists. The finally block closes the response in both
        /// outcomes.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;
            try
            {
                response = await System.Net.WebRequest.Create(http_file_url).GetResponseAsync();
                return response != null;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                response?.Close();
            }
        }

        /// <summary>
        /// If a zip with the same name is already present, it is reused instead of being downloaded
        /// again. The path is still stored in downloadFile.
        /// </summary>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                // 設定檔案和資料夾路徑
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA");
                folderPath = Path.Combine(folderPath, "DisplayWidget Center");
                downloadFile = Path.Combine(folderPath, zipFile);

                if (!Directory.Exists(folderPath))
                {
                     Directory.CreateDirectory(folderPath);
                }

                // 若檔案已存在，則不下載
                if (File.Exists(downloadFile))
                {
                    return;
                }

                await Task.Delay(50);
                // DownloadHttpFileAsync catches its own errors, so this call returns normally even
                // when the download fails.
                await DownloadHttpFileAsync(http_file_url, downloadFile);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::CheckCurrentFileAndDownloadAsync] Error: " + ex.ToString());
            }
        }

        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // Asks caches along the path not to serve or keep a copy, so the newest zip is
                    // fetched.
                    client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue() { NoCache = true, NoStore = true };
                    // ResponseHeadersRead returns once headers arrive, so the body can be streamed
                    // in chunks and progress can be reported as it comes in.
                    using (HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // Without a Content-Length header the progress maximum becomes 0, while
                        // the value still grows with each chunk.
                        long totalBytes = response.Content.Headers.ContentLength ?? 0;

                        // Call method on colorCalibrationPage to set the ProgressBar's Maximum value
                        colorCalibrationPage.SyncProgressBarMaxValue(totalBytes);

                        using (Stream netStream = await response.Content.ReadAsStreamAsync())
                        using (Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            int bytesRead;
                            long progressBarValue = 0;

                            // Reads up to 8192 bytes at a time. For a 20000-byte body the progress
                            // values reported are 8192, 16384 and 20000.
                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);

                                progressBarValue += bytesRead;
                                // Call method on colorCalibrationPage to update the ProgressBar's Value
                                colorCalibrationPage.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Serilog.Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + ex.ToString());
                // Removes the partial file, so a later call does not find it and skip the
                // download. If this delete throws, the exception reaches the catch in
                // CheckCurrentFileAndDownloadAsync.
                File.Delete(saveUrl);
            }
        }


        /// <summary>
        /// Extracts into the same folder as the zip, so the setup exe lands where
        /// InstallCalibrationTool and DeleteSetupFile expect it.
        /// </summary>
        private async Task ExtractZipAsync()
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string myAppPath = Path.Combine(folderPath, "BRIVERIA");
                myAppPath = Path.Combine(myAppPath, "DisplayWidget Center");
                string setupPath = Path.Combine(myAppPath, zipFile);

                if (!File.Exists(setupPath))
                {
                    return;
                }

                // The boolean result of the Task.Run lambda is discarded; a failed extraction
                // shows only in the log and leaves the zip in place.
                await Task.Run(() =>
                {
                    try
                    {
                        ZipFile.ExtractToDirectory(setupPath, myAppPath);
                        // The zip is deleted only after a successful extraction. A zip left behind
                        // by a failed run is reused by the next download attempt.
                        File.Delete(setupPath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// The setup exe is expected at the download folder path with ".exe" in place of ".zip".
        /// The installer is run on a pool thread, so the wait for it to exit does not block the
        /// caller.
        /// </summary>
        private async Task InstallCalibrationTool()
        {
            try
            {
                // 設定檔案和資料夾路徑
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA");
                folderPath = Path.Combine(folderPath, "DisplayWidget Center");
                string setupFile = Path.Combine(folderPath, zipFile.Replace(".zip", ".exe"));


                string AppFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                string appPath = Path.Combine(AppFolder, "BRIVERIA");
                string appInstallFolder = Path.Combine(appPath, zipFile.Replace(".zip", ""));
                // Set before the setup file check, so ExePath points to the Program Files (x86)
                // location even when nothing is installed.
                ExePath = Path.Combine(appInstallFolder, zipFile.Replace(".zip", ".exe"));

                if (!File.Exists(setupFile))
                {
                    return;
                }

                await Task.Run(() =>
                {
                    try
                    {
                        // appInstallFolder is passed in but InstallProcess does not use it; the
                        // installer decides where it installs.
                        InstallProcess(setupFile, appInstallFolder);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error("[DisplayWidgetCenter::InstallCalibrationTool] Error: " + ex.ToString());
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::InstallCalibrationTool] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs the installer only after two checks: a path check and a certificate check. It then
        /// waits for the installer to exit and logs its exit code. An exit code other than 0 is
        /// logged and nothing more.
        /// </summary>
        private void InstallProcess(string installerPath, string installPath)
        {
            try
            {
                // 允許執行的安裝程式路徑
                string allowedDirectory = @"AppData\Local\BRIVERIA\DisplayWidget Center\ProArtCaliContrO.exe";

                // 確保安裝程式路徑合法
                if (!installerPath.ToLower().Contains(allowedDirectory.ToLower()))
                {
                    Serilog.Log.Information("[DisplayWidgetCenter::ProArtCaliContrOProcess] Error: Invalid installer path: " + installerPath.ToString());
                    return;
                }

                // The disposable lock stays held until after the installer exits, so whatever
                // access it takes covers both the certificate check and the launch.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(installerPath))
                {
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(installerPath, out _);
                    if (validationResult != ExecutableValidationResult.Success)
                    {
                        Serilog.Log.Warning("[DisplayWidgetCenter::InstallProcess] Blocked launch of '" + installerPath + "': " + validationResult);
                        return;
                    }

                    // 啟動安裝程序
                    Process process = new Process();
                    process.StartInfo.FileName = installerPath;
                    process.StartInfo.CreateNoWindow = true;
                    // UseShellExecute must be true for the "runas" verb to request elevation. If
                    // the user declines the prompt, Start throws, and the catch below logs it.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = "runas";
                    process.Start();
                    process.WaitForExit();

                    // 檢查安裝是否成功
                    if (process.ExitCode == 0)
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::InstallProcess] Installation completed successfully !");
                    }
                    else
                    {
                        Serilog.Log.Information("[DisplayWidgetCenter::InstallProcess] Installation failed with exit code: " + process.ExitCode.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::InstallProcess] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Removes only the extracted setup exe, not the zip. A missing file is not an error.
        /// </summary>
        private void DeleteSetupFile()
        {
            try
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string appPath = Path.Combine(Path.Combine(Path.Combine(folderPath, "BRIVERIA"), "DisplayWidget Center"), zipFile.Replace(".zip", ".exe"));
                if (File.Exists(appPath))
                {
                    File.Delete(appPath);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::DeleteAiEngineSetupFile] Error: " + ex.ToString());
            }
        }


    }
}
