/*
 * Finds a locally installed calibration tool, reads update details from a remote XML file, and
 * downloads, unpacks and installs a newer release. GetProArtCalibrationXMLInfo or
 * GetXmlCaliContrOVersion must run before the version checks, since they fill UpdateVersion,
 * UpdateCode, SupportCode and DUrl, which the comparisons and the download read.
 * DownloadCalibrationTool drives the install through private helpers that share one temp folder,
 * the zip name and the Setup.exe name. The download reports progress to the window given to
 * SyncEngineUpdateWindow, and a successful install path is published through the static ExePath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using DisplayWidgetCenter.Security;
using Microsoft.Win32;
using Serilog;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationDownloader
    {
        public string? UpdateVersion = "0.0.0.0";
        public int UpdateCode;
        public int SupportCode;
        string? supportCode;
        string? versionCode;
        /// <summary>
        /// Static, so every instance shares the last path found by IsLocalCalibrationToolExist or
        /// set by InstallCalibrationTool.
        /// </summary>
        public static string? ExePath = "";

        private string? appVersion = "0.0.0.0";
        private bool haveNewVersion;

        private string? zipFile = "ProArtCalibration.zip";
        /// <summary>
        /// Default download source, which GetProArtCalibrationXMLInfo replaces with the XML's
        /// downloadLink, or with an empty string when that element is missing.
        /// </summary>
        private string? DUrl = "https://cdn.vendor.example/pub/LCD%20Monitors/App/ProArtCalibration2/ProArtCalibration.zip";
        private string? xmlUrl = "https://cdn.vendor.example/pub/LCD%20Monitors/App/CalibrationTool/update.xml";
        string? downloadFile;
        string? currentDirectory;

        private ColorCalibrationPage? colorCalibrationPage;
        /// <summary>
        /// Must be set through SyncEngineUpdateWindow before a download starts, since
        /// DownloadHttpFileAsync reports progress to it without a null check.
        /// </summary>
        private EngineUpdateWindow? updateWindow;

        public ColorCalibrationDownloader()
        {

        }

        public ColorCalibrationDownloader(ColorCalibrationPage page)
        {
            colorCalibrationPage = page;
        }

        public void SyncEngineUpdateWindow(EngineUpdateWindow window)
        {
            updateWindow = window;
        }

        public bool IsNewVersionAvailable()
        {
            if(BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationStatusAndAppPath())
            {

                appVersion = BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationAppVersion();
            }
            else
            {
                appVersion = "1.0.0.0";
            }

            appVersion ??= "1.0.0.0";
            haveNewVersion = CompareVersions(appVersion, UpdateVersion);
            Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(IsNewVersionAvailable)}] Current Version: " + appVersion.ToString() + " UpdateVersion: " + UpdateVersion.ToString() + " HaveNewVersion: " + haveNewVersion.ToString());

            return haveNewVersion;
        }

        /// <summary>
        /// Loads the whole update XML and expects Root/ProArtCalibration/Update. A missing level
        /// logs and returns, leaving the earlier field values in place. Each child is read on its
        /// own, so a bad versionName still lets versionCode and downloadLink be read.
        /// </summary>
        public void GetProArtCalibrationXMLInfo()
        {
            const string expectedRootElement = "Root";
            const string updateElementName = "Update";
            const string versionNameElementName = "versionName";
            const string versionCodeElementName = "versionCode";
            const string downloadLinkElementName = "downloadLink";

            try
            {
                XDocument xmlDoc;
                // DTDs are ignored rather than rejected, so a document with a DOCTYPE still loads.
                using(var xmlReader = XmlReader.Create(xmlUrl, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    xmlDoc = XDocument.Load(xmlReader);
                }
                var root = xmlDoc.Root;

                if(root == null || root.Name != expectedRootElement)
                {
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] Invalid XML structure");
                    return;
                }

                var updateElement = root.Element("ProArtCalibration")?.Element(updateElementName);
                if(updateElement == null)
                {
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] XML structure is missing element.");
                    return;
                }

                string? versionName = updateElement.Element(versionNameElementName)?.Value;
                if(!string.IsNullOrEmpty(versionName))
                {
                    try
                    {
                        // Version parsing normalises the text, so "1.02" is stored as "1.2". Text
                        // with fewer than two parts, or with non-numeric parts, throws and is only
                        // logged.
                        var version = new Version(versionName);
                        UpdateVersion = version.ToString();
                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] UpdateVersion: {UpdateVersion}");
                    }
                    catch(Exception ex)
                    {
                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] Error parsing versionName: {versionName}, Error: {ex.Message}");
                    }
                }

                string? versionCodeValue = updateElement.Element(versionCodeElementName)?.Value;
                if(int.TryParse(versionCodeValue, out int code))
                {
                    UpdateCode = code;
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] versionCode: {UpdateCode}");
                }
                else
                {
                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] Error parsing versionCode: {versionCodeValue}");
                }

                // An empty link makes WebRequest.Create throw inside HttpFileExistAsync. That
                // method catches it and returns false, so DownloadCalibrationTool does nothing.
                DUrl = updateElement.Element(downloadLinkElementName)?.Value ?? string.Empty;
                Log.Debug($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] downloadLink: {DUrl}");
            }
            catch(Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetProArtCalibrationXMLInfo)}] An unexpected error occurred: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks the current working directory first, then a fixed folder under Program Files
        /// (x86), and stops at the first hit. ExePath is updated only on a hit, so a miss keeps its
        /// old value.
        /// </summary>
        public bool IsLocalCalibrationToolExist()
        {
            try
            {
                currentDirectory = Directory.GetCurrentDirectory();
                string localToolPath = Path.Combine(Path.Combine(currentDirectory, "ProArtCaliContrO"), @"ProArtCaliContrO.exe");
                if(File.Exists(localToolPath))
                {
                    // The returned version is discarded here; GetXmlCaliContrOVersion reads it
                    // again from ExePath.
                    GetCalibrationToolFileVersion(localToolPath);
                    ExePath = localToolPath;
                    return true;
                }
                else
                {
                    string programFilesToolPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"BRIVERIA"), @"ProArtCaliContrO"), @"ProArtCaliContrO.exe");
                    if(File.Exists(programFilesToolPath))
                    {
                        GetCalibrationToolFileVersion(programFilesToolPath);
                        ExePath = programFilesToolPath;
                        return true;
                    }
                }
                return false;
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::isLocalCalibrationToolExist] Error: " + e.ToString());
                return false;
            }
        }

        public bool GetXmlCaliContrOVersion()
        {
            const string xmlRootElementName = "ProArtCaliContrO";
            const string xmlVersionNameElementName = "versionName";
            const string xmlVersionCodeElementName = "versionCode";
            const string xmlSupportDWCVersionElementName = "supportDWCVersion";

            haveNewVersion = false;

            Version? version = null;
            try
            {
                if(IsLocalCalibrationToolExist())
                {
                    appVersion = GetCalibrationToolFileVersion(ExePath);
                }
                else
                {
                    appVersion = "1.0.0.0";
                }

                using(var reader = new XmlTextReader(xmlUrl))
                {
                    reader.DtdProcessing = DtdProcessing.Ignore;

                    reader.MoveToContent();
                    // ReadToDescendant leaves the reader on the start tag of the tool element, so
                    // the loop below reads only that element's contents.
                    if(reader.NodeType != XmlNodeType.Element || reader.Name != "Root" || !reader.ReadToDescendant(xmlRootElementName))
                    {
                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] Invalid XML structure: Element {xmlRootElementName} not found");
                        return false;
                    }

                    string currentElementName = "";

                    while(reader.Read())
                    {
                        if(reader.NodeType == XmlNodeType.Element)
                        {
                            // Remembers the last opened element, so the next text node is assigned
                            // to it. Text in an unrecognised element is ignored by the switch.
                            currentElementName = reader.Name;
                        }
                        else if(reader.NodeType == XmlNodeType.EndElement && reader.Name == xmlRootElementName)
                        {
                            break;
                        }
                        else if(reader.NodeType == XmlNodeType.Text && reader.HasValue)
                        {
                            switch(currentElementName)
                            {
                                case xmlVersionNameElementName:
                                    try
                                    {
                                        version = new Version(reader.Value);
                                        UpdateVersion = version.ToString();
                                        // The update flag is computed as soon as versionName is
                                        // read. If the installed version is null or has a
                                        // non-numeric part, the comparison throws, and the catch
                                        // below only logs it, leaving haveNewVersion false.
                                        haveNewVersion = CompareVersions(appVersion, UpdateVersion);
                                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] versionName: " + version.ToString() + " haveNewVersion: " + haveNewVersion.ToString());
                                    }
                                    catch(Exception ex)
                                    {
                                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] Error parsing versionName: {reader.Value}, Error: {ex.Message}");
                                    }
                                    break;

                                case xmlVersionCodeElementName:
                                    versionCode = reader.Value;
                                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] versionCode: " + versionCode.ToString());
                                    try
                                    {
                                        // Convert.ToInt32 throws on non-numeric text or values
                                        // beyond the int range. The field then keeps its previous
                                        // value and only a log entry is written.
                                        UpdateCode = Convert.ToInt32(versionCode);
                                    }
                                    catch(Exception ex)
                                    {
                                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] Error parsing versionCode: {versionCode}, Error: {ex.Message}");
                                    }
                                    break;

                                case xmlSupportDWCVersionElementName:
                                    supportCode = reader.Value;
                                    Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] DWC Support Code: " + supportCode.ToString());
                                    try
                                    {
                                        SupportCode = Convert.ToInt32(supportCode);
                                    }
                                    catch(Exception ex)
                                    {
                                        Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] Error parsing supportDWCVersion: {supportCode}, Error: {ex.Message}");
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                haveNewVersion = false;
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(GetXmlCaliContrOVersion)}] An unexpected error occurred: {ex.Message}");
            }
            return haveNewVersion;
        }

        /// <summary>
        /// Only FileVersion is returned; the product version is read but not used. The result can
        /// be null when the file has no version resource.
        /// </summary>
        public string? GetCalibrationToolFileVersion(string? filePath)
        {
            var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
            string? fileVersion = versionInfo.FileVersion;
            string? productVersion = versionInfo.ProductVersion;
            return fileVersion;
        }

        private bool CompareVersions(string EngineVer, string CDNVer)
        {
            string[] currentParts = EngineVer.Split('.');
            string[] targetParts = CDNVer.Split('.');

            int maxLength = Math.Max(currentParts.Length, targetParts.Length);

            for(int i = 0; i < maxLength; i++)
            {
                int currentValue = i < currentParts.Length ? int.Parse(currentParts[i]) : 0;
                int targetValue = i < targetParts.Length ? int.Parse(targetParts[i]) : 0;

                if(currentValue < targetValue)
                    return true; // currentVersion < targetVersion
                else if(currentValue > targetValue)
                    return false; // currentVersion > targetVersion
            }
            return false; // currentVersion == targetVersion
        }

        public async Task<bool> IsCDNCalibrationToolExist()
        {
            try
            {
                bool haveCaliContrO = await HttpFileExistAsync(DUrl);
                return haveCaliContrO;
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(IsCDNCalibrationToolExist)}] Error: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Order matters. Any old Setup.exe is removed first, because the unzip step below fails if
        /// its files already exist. Then the zip is fetched, unpacked and installed, and Setup.exe
        /// is deleted again. Each step catches its own errors, so a failed download simply leaves
        /// later steps with no file to act on.
        /// </summary>
        public async Task DownloadCalibrationTool()
        {
            try
            {
                bool httpFile = await HttpFileExistAsync(DUrl);

                if(httpFile)
                {
                    await DeleteSetupFileAsync();
                    await CheckCurrentFileAndDownloadAsync(DUrl);
                    await ExtractZipAsync();
                    await InstallCalibrationTool();
                    await DeleteSetupFileAsync();
                }
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadCalibrationTool)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Any response received without an exception counts as "exists". For HTTP requests,
        /// WebRequest throws on error status codes, so those give false. Closing the response in
        /// finally releases the connection whether or not the call succeeded.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse? response = null;
            bool result = false;

            try
            {
                response = await WebRequest.Create(http_file_url).GetResponseAsync();
                result = response != null;
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(HttpFileExistAsync)}] Error: " + e.ToString());
                result = false;
            }
            finally
            {
                response?.Close();
            }
            return result;
        }

        /// <summary>
        /// An existing zip in the temp folder is reused without downloading again.
        /// DownloadHttpFileAsync deletes partial files on failure so that a broken zip is not
        /// reused this way.
        /// </summary>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                string _tempFolderPath = CommonPathProvider.TempFolderPath;
                downloadFile = Path.Combine(_tempFolderPath, zipFile);
                if(!Directory.Exists(_tempFolderPath))
                {
                    Directory.CreateDirectory(_tempFolderPath);
                }

                bool is_file_exist = File.Exists(downloadFile);

                if(is_file_exist)
                {
                    return;
                }
                else
                {
                    await Task.Delay(50);
                    await DownloadHttpFileAsync(http_file_url, downloadFile);
                }
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(CheckCurrentFileAndDownloadAsync)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// ResponseHeadersRead lets the body stream to disk as it arrives instead of being buffered
        /// in memory. The progress bar maximum is the Content-Length, or 0 when the server omits
        /// it, and the bar then receives the running byte total after each chunk of up to 8192
        /// bytes.
        /// </summary>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using(HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    using(HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        long? totalBytes = response.Content.Headers.ContentLength;

                        updateWindow.SyncProgressBarMaxValue(totalBytes ?? 0);

                        using(Stream netStream = await response.Content.ReadAsStreamAsync())
                        using(Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            long progressBarValue = 0;
                            int bytesRead;
                            while((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);

                                progressBarValue += bytesRead;
                                updateWindow.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadHttpFileAsync)}] Download done !!");
            }
            catch(Exception ex)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadHttpFileAsync)}] Error: " + ex.ToString());
                try
                {
                    // Removes the partial file so the existence check in
                    // CheckCurrentFileAndDownloadAsync does not treat it as a finished download
                    // next time.
                    File.Delete(saveUrl);
                }
                catch(Exception deleteEx)
                {
                    Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(DownloadHttpFileAsync)}] Error: " + deleteEx.ToString());
                }
            }
        }

        /// <summary>
        /// Unpacks into the temp folder itself, so the archive is expected to hold Setup.exe at its
        /// top level for InstallCalibrationTool to find it. The zip is deleted only after a
        /// successful extraction. On failure it stays and is reused by the next download attempt.
        /// </summary>
        private async Task ExtractZipAsync()
        {
            try
            {
                var tempFolderPath = CommonPathProvider.TempFolderPath;
                var setupPath = Path.Combine(tempFolderPath, zipFile);

                if(File.Exists(setupPath))
                {
                    await Task.Run(() =>
                    {
                        try
                        {
                            // The overload without an overwrite flag throws when a target file
                            // already exists. That is why DownloadCalibrationTool deletes
                            // Setup.exe before this step.
                            System.IO.Compression.ZipFile.ExtractToDirectory(setupPath, tempFolderPath);
                            File.Delete(setupPath);
                            return true;
                        }
                        catch(Exception e)
                        {
                            Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractZipAsync)}] Error: " + e.ToString());
                            return false;
                        }
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(ExtractZipAsync)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Sets ExePath to the expected installed executable before the installer runs, so it
        /// changes even if Setup.exe is absent or installation fails. The installer runs on a
        /// worker thread because InstallProcess blocks until the installer process exits.
        /// </summary>
        private async Task InstallCalibrationTool()
        {
            string? setupFile;
            string? CalibrationFolder;
            try
            {
                var tempFolderPath = CommonPathProvider.TempFolderPath;
                setupFile = Path.Combine(tempFolderPath, @"Setup.exe");

                var programFilesFolderX86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                CalibrationFolder = Path.Combine(programFilesFolderX86, "BRIVERIA");
                CalibrationFolder = Path.Combine(CalibrationFolder, "ProArt Calibration");
                ExePath = Path.Combine(CalibrationFolder, @"ProArtCalibration.exe");

                if(File.Exists(setupFile))
                {
                    await Task.Run(() =>
                    {
                        try
                        {
                            InstallProcess(setupFile, CalibrationFolder);
                            return true;
                        }
                        catch(Exception ex)
                        {
                            Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallCalibrationTool)}] Error: " + ex.ToString());
                            return false;
                        }
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallCalibrationTool)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Runs the installer only if its path contains the temp subfolder fragment, compared
        /// case-insensitively, and the certificate validator returns Success. The exclusive lock is
        /// held across both validation and execution. The exit code is only logged, so callers
        /// cannot tell success from failure.
        /// </summary>
        private void InstallProcess(string installerPath, string installPath)
        {
            try
            {
                const string validInstallerPath = @"Temp\DisplayWidgetCenter\Setup.exe";
                if(installerPath.ToLower().Contains(validInstallerPath.ToLower()) == false)
                {
                    Log.Information($"[{nameof(DisplayWidgetCenter)}::ProArtCaliContrOProcess] Error: Invalid installer path: " + installerPath);
                    return;
                }

                using(ExecutableCertificateValidator.LockForExclusiveAccess(installerPath))
                {
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(installerPath, out _);
                    if(validationResult != ExecutableValidationResult.Success)
                    {
                        Log.Warning($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallProcess)}] Blocked launch of '{installerPath}': {validationResult}");
                        return;
                    }

                    Process proc = new Process();
                    proc.StartInfo.FileName = installerPath;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.UseShellExecute = true;
                    // With shell execute, the "runas" verb asks Windows for elevation. If the user
                    // declines, Start throws, and the catch below logs it.
                    proc.StartInfo.Verb = "runas";
                    proc.Start();
                    // Blocks the calling thread until the installer finishes. The exit code is not
                    // available before this returns.
                    proc.WaitForExit();

                    if(proc.ExitCode == 0)
                    {
                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallProcess)}] Installation completed successfully !");
                    }
                    else
                    {
                        Log.Information($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallProcess)}] Installation failed with exit code: " + proc.ExitCode.ToString());
                    }
                }
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallProcess)}] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Deletes only Setup.exe; the zip is deleted by ExtractZipAsync. Any exception is logged
        /// under the InstallProcess name.
        /// </summary>
        private async Task DeleteSetupFileAsync()
        {
            try
            {
                await Task.Run(() =>
                {
                    var setupFileName = "Setup.exe";
                    var tempFolderPath = CommonPathProvider.TempFolderPath;
                    var setupPath = Path.Combine(tempFolderPath, setupFileName);
                    if(File.Exists(setupPath))
                    {
                        File.Delete(setupPath);
                    }
                });
            }
            catch(Exception e)
            {
                Log.Error($"[{nameof(DisplayWidgetCenter)}::{nameof(InstallProcess)}] Error: " + e.ToString());
            }
        }
    }
}
