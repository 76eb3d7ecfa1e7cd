/*
 * Checks for, downloads and installs updates of the AI engine. GetEngineCurrentVersion finds the
 * installed version. It reads VersionCode.txt beside the engine first, then the binary's file
 * version, and otherwise uses 1.0.0.0. GetXmlEngineVersion reads a remote XML manifest, compares
 * its version with that string and may replace the download link. DownloadEngine then runs an
 * ordered pipeline: clear the temp folder, download the zip while reporting progress to the
 * GameVisualPage, extract it, check and run the MSI with msiexec, and clear up again. Each step
 * logs and swallows its own errors, and two static flags publish how far the update got.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;
using System.Xml;
using System.Net.Http;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using Serilog;
using System.IO.Compression;
using System.Windows.Controls;
using DisplayWidgetCenter.Security;

namespace DisplayWidgetCenter
{
    public class AIEngineUpdater
    {
        /// <summary>
        /// fileName is where the download is saved, and zipFile is where extraction and cleanup
        /// look for it. Both must name the same file, or ExtractZipAsync finds nothing and returns.
        /// </summary>
        private string fileName = "AIEngine.zip";
        private string zipFile = "AIEngine.zip";
        /// <summary>
        /// This is the default download source. GetXmlEngineVersion overwrites it with the
        /// manifest's downloadLinkGlobal, so calling that first makes DownloadEngine fetch the link
        /// the server names.
        /// </summary>
        private string DUrl  = "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/AIEngine.zip";
    	private string xmlUrl = "https://downloads.vendor.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/AiEngine_Version_v2.xml";
        public bool IsAiEngineExist;
        /// <summary>
        /// UpdateCode and SupportCode keep their previous values when the manifest text does not
        /// convert to an Int32. For example, "12a" is not a number and "3000000000" overflows.
        /// </summary>
        public int UpdateCode;
        public int SupportCode;
        public string CurrentVersion;
        public string UpdateVersion;
        /// <summary>
        /// DownloadHttpFileAsync reports progress through this page, so downloading needs the
        /// constructor that supplies it.
        /// </summary>
        GameVisualPage gamevisualPage;
        bool haveNewVersion;

        public string ChinaDUrl;

        /// <summary>
        /// These flags are static, so every instance shares them. DownloadEngine resets both before
        /// a download. IsDownloadDone turns true just before msiexec starts, and IsUpdateDone turns
        /// true only after the installer exits with code 0.
        /// </summary>
        public static bool IsDownloadDone = false; //確定下載完成
        public static bool IsUpdateDone = false; //確定更新安裝完成
        private string exeFile;
        private string currentDirectory;
        private string versionCode;
        private string supportCode;
        private ProgressBar pbDown;

        public AIEngineUpdater()
        {
		    
        }
        public AIEngineUpdater(GameVisualPage page)
        {
            gamevisualPage = page;
        }

        /// <summary>
        /// Returns at once and runs the lookup and kill on a thread-pool thread, so the caller gets
        /// no signal of when, or whether, the process ended.
        /// </summary>
        public void TerminateExistAIEngineProcess()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                TerminateAiEngineProcess();   
            });
        }

        private void TerminateAiEngineProcess()
        {
            try
            {
                // The lookup uses the process name without ".exe". Only the first match is killed,
                // and failures such as access denied or an already exited process are logged and
                // swallowed.
                Process[] aiEngineProcesses = Process.GetProcessesByName("AIEngine");
                if( aiEngineProcesses.Length == 0 ){
                    Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] No AiEngie Process Exist");
                } else {
                    Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] Kill AiEngie Process !!");
                    aiEngineProcesses[0].Kill();
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::KillAiEngineProcess] Error: " + e.ToString());
            }
        }

        //確認網路是否連線
        public bool CheckInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        // Characters that may appear at the start of a VersionCode.txt file:
        // BOM = byte-order mark, ZWSP = zero-width space. Trimming these
        // before parsing keeps us tolerant of however the file got written.
        private static readonly char[] InvisibleMarkerPrefixes = { '\uFEFF', '\u200B' };

        public string GetEngineCurrentVersion()
        {
            // The existence flag is refreshed on every call, so the public field matches the
            // latest check.
            IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();

            if (IsAiEngineExist)
            {
                // VersionCode.txt is expected in the same folder as the engine binary.
                string versionFilePath = Path.Combine(Path.GetDirectoryName(AIEngineManager.AiEnginePath), "VersionCode.txt");
                string fromFile = TryReadVersionCodeFile(versionFilePath);

                if (fromFile != null)
                {
                    CurrentVersion = fromFile;
                    Log.Information("[DisplayWidgetCenter::GetEngineCurrentVersion] VersionCode.txt: " + CurrentVersion);
                }
                else
                {
                    // Fallback when VersionCode.txt is missing or invalid:
                    // use the file version of the engine binary.
                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(AIEngineManager.AiEnginePath);
                    CurrentVersion = myFileVersionInfo.FileVersion;
                    Log.Information("[DisplayWidgetCenter::GetEngineCurrentVersion] VersionCode.txt not found/invalid, "
                        + "fallback to File: " + myFileVersionInfo.FileVersion
                        + ",  Version number: " + myFileVersionInfo.ProductVersion);
                }
            }
            else
            {
                Log.Information("[DisplayWidgetCenter::GetEngineCurrentVersion] Use default Version: 1.0.0.0");
                CurrentVersion = "1.0.0.0";
            }
            return CurrentVersion;
        }

        // Returns the normalized version string from a VersionCode.txt file, or
        // null when the file is missing, empty, or contains something that won't
        // parse as a Version.
        private static string TryReadVersionCodeFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }

                // ReadLines reads lazily, so only the first line is loaded, without its line
                // break. An empty file yields null, which the whitespace check turns into a null
                // result.
                string firstLine = File.ReadLines(path).FirstOrDefault();
                if (string.IsNullOrWhiteSpace(firstLine))
                {
                    return null;
                }

                string cleaned = firstLine.Trim(InvisibleMarkerPrefixes).Trim();

                System.Version parsed;
                if (System.Version.TryParse(cleaned, out parsed))
                {
                    return parsed.ToString();
                }

                Log.Warning("[DisplayWidgetCenter::TryReadVersionCodeFile] Unparseable content in " + path + ": '" + cleaned + "'");
                return null;
            }
            catch (Exception ex) when (ex is IOException
                || ex is UnauthorizedAccessException
                || ex is System.Security.SecurityException
                || ex is ArgumentException
                || ex is NotSupportedException)
            {
                // Only the listed I/O, access and path exceptions become null. Any other exception
                // type passes up to GetEngineCurrentVersion, which has no handler of its own.
                Log.Warning("[DisplayWidgetCenter::TryReadVersionCodeFile] Error reading " + path + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Expects the installed version as a dotted numeric string, normally the result of
        /// GetEngineCurrentVersion. Returns true only when the manifest's versionName is newer. As
        /// side effects it fills UpdateVersion, UpdateCode, SupportCode, DUrl and ChinaDUrl from
        /// the manifest.
        /// </summary>
        public bool GetXmlEngineVersion(string aiEngineVersion)
        {
            haveNewVersion = false;
            Version xmlVersion = null; // 初始化為 null
            
            try
            {
                // The reader fetches the manifest over the network. A network or XML error jumps
                // to the outer catch, which returns false, while fields already assigned from
                // earlier elements keep their new values.
                using (XmlTextReader xmlReader = new XmlTextReader(xmlUrl))
                {
                    // A manifest that contains a DTD makes the reader throw XmlException, so the
                    // check returns false.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    // MoveToContent skips the XML declaration, comments and whitespace, so the
                    // check below sees the root element.
                    xmlReader.MoveToContent();
                    string nodeName = "";

                    // 檢查根節點是否為 AIVisual
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name != "AIVisual")
                    {
                        Log.Warning("[DisplayWidgetCenter::GetXmlEngineVersion] Invalid XML structure: Root element is not AIVisual");
                        return false;
                    }

                    // 查詢並印出xml
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // The name of the latest start tag decides where the next text node
                            // goes. If an element appears twice, the later value wins.
                            nodeName = xmlReader.Name;
                        }
                        else if (xmlReader.NodeType == XmlNodeType.Text && xmlReader.HasValue)
                        {
                            switch (nodeName)
                            {
                                case "versionName":
                                    try
                                    {
                                        // A malformed version string, or a non-numeric part in
                                        // either string that CompareVersions parses, throws here.
                                        // The exception is caught so the remaining elements are
                                        // still read, and haveNewVersion stays false.
                                        xmlVersion = new Version(xmlReader.Value);
                                        UpdateVersion = xmlVersion.ToString();
                                        haveNewVersion = CompareVersions(aiEngineVersion, UpdateVersion);
                                        Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] versionName: " + xmlVersion.ToString() + " haveNewVersion: " + haveNewVersion.ToString());
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionName: " + xmlReader.Value + ", Error: " + ex.Message);
                                    }
                                    break;
                                case "versionCode":
                                    versionCode = xmlReader.Value;
                                    Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] versionCode: " + versionCode.ToString());
                                    try
                                    {
                                        UpdateCode = Convert.ToInt32(versionCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionCode: " + versionCode + ", Error: " + ex.Message);
                                    }
                                    break;
                                case "supportDWCVersion":
                                    supportCode = xmlReader.Value;
                                    Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] DWC Support Code: " + supportCode.ToString());
                                    try
                                    {
                                        SupportCode = Convert.ToInt32(supportCode);
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing supportDWCVersion: " + supportCode + ", Error: " + ex.Message);
                                    }
                                    break;
                                case "downloadLinkGlobal":
                                    DUrl = xmlReader.Value;
                                    Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkGlobal: " + DUrl);
                                    break;
                                case "downloadLinkChina":
                                    ChinaDUrl = xmlReader.Value;
                                    Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkChina: " + ChinaDUrl);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                haveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Check Version Fail: " + ex.Message);
            }
            
            return haveNewVersion;
        }

        // 比對版本號 (EngineVer 比對 CDNVer)，CDNVer > EngineVer 回傳 true
        private bool CompareVersions(string EngineVer, string CDNVer)
        {
            string[] version1Parts = EngineVer.Split('.');
            string[] version2Parts = CDNVer.Split('.');

            int len = Math.Max(version1Parts.Length, version2Parts.Length);
            for (int i = 0; i < len; i++)
            {
                // int.Parse throws for a part such as "2-beta". The exception propagates to the
                // caller's catch.
                int a = i < version1Parts.Length ? int.Parse(version1Parts[i]) : 0;
                int b = i < version2Parts.Length ? int.Parse(version2Parts[i]) : 0;

                if (a < b)
                    return true;

                if (a > b)
                    return false;
            }

            // 版本號相同
            return false;
        }

        // 從 Server 下載 AiEngine 更新檔
        public async Task DownloadEngine()
        {
            try
            {
                // When the probe fails, nothing is deleted or downloaded and both static flags
                // keep their earlier values.
                bool http_exists = await HttpFileExistAsync(DUrl);
                if (http_exists)
                {
                    IsUpdateDone = false;
                    IsDownloadDone = false;
                    // This first cleanup matters for two reasons. DownloadSetupForExeAsync skips
                    // the download if a zip already exists, and ExtractToDirectory throws when an
                    // extracted file is already present.
                    DeleteOldVersionFile();//刪掉Temp資料夾舊版本安裝檔
                    await DownloadSetupForExeAsync(DUrl);
                    await ExtractZipAsync();
                    await InstallAiEngine();
                    // After install this removes the MSI and setup.exe. The zip was already
                    // deleted by a successful extraction.
                    DeleteOldVersionFile();
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DownloadEngine] Error: " + e.ToString());
            }
        }

        // 確認 HTTP 連線 檔案是否存在
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;
            bool result = false;
            try
            {
                // The request uses WebRequest's default method. An error status raises
                // WebException, which the catch turns into false, and finally closes any response
                // received.
                response = await WebRequest.Create(http_file_url).GetResponseAsync();
                result = response != null;
                return result;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + e.ToString());
                result = false;
                return result;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        // 下載 zip 安裝檔
        private async Task DownloadSetupForExeAsync(string http_file_url)
        {
            try
            {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                exeFile = Path.Combine(tempFolderPath, fileName);
                // An existing zip at this path is reused without downloading.
                if (File.Exists(exeFile))
                {
                    return;
                }
                else
                {
                    if (!Directory.Exists(tempFolderPath))
                    {
                        Directory.CreateDirectory(tempFolderPath);
                    }
                    await Task.Delay(50);
                    await DownloadHttpFileAsync(http_file_url, exeFile);
                }                
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DownloadSetupForExeAsync] Error: " + e.ToString());
            }
        }

        // HTTP 下載
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // No-cache and no-store ask intermediate caches to return a fresh copy.
                    client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    // ResponseHeadersRead lets the body stream in chunks instead of being buffered
                    // whole. A non-success status throws before the file is created, and the catch
                    // logs it.
                    using (var response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // 獲取檔案大小並更新進度條
                        long total_bytes = response.Content.Headers.ContentLength ?? 0L;
                        gamevisualPage.SyncProgressBarMaxValue(total_bytes);                       

                        using (var netStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            long progressBarValue = 0;
                            int bytesRead;

                            // Each read returns at most 8192 bytes. A 20000-byte file might arrive
                            // as 8192, 8192 and 3616, reporting running totals of 8192, 16384 and
                            // 20000.
                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);

                                progressBarValue += bytesRead;
                                gamevisualPage.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception e)
            {
                // The error is not rethrown, so DownloadEngine still proceeds to extraction.
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + e?.ToString());
            }
        }

        // 刪除 Engine 舊檔案
        public void DeleteOldVersionFile()
        {
            try
            {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string zipFilePath = Path.Combine(tempFolderPath, zipFile);
                string msiFilePath = Path.Combine(tempFolderPath, "AIEngineInstaller.msi");
                string exeFilePath = Path.Combine(tempFolderPath, "setup.exe");

                // Each file is deleted only if present. The first exception ends the method, so
                // later files in the list stay.
                if (File.Exists(zipFilePath))
                {
                    File.Delete(zipFilePath);
                }

                if (File.Exists(msiFilePath))
                {
                    File.Delete(msiFilePath);
                }

                if (File.Exists(exeFilePath))
                {
                    File.Delete(exeFilePath);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DeleteOldVersionFile] Error: " + e.ToString());
            }
        }

        // 解壓縮安裝檔
        public async Task ExtractZipAsync()
        {
            try
            {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string tempFilePath = Path.Combine(tempFolderPath, zipFile);
                if (!File.Exists(tempFilePath))
                {
                    return;
                }
                // Extraction runs off the calling thread. The zip is deleted only after a
                // successful extraction, so a failed one leaves it in the temp folder.
                await Task.Run(async () =>
                {
                    try
                    {
                        // Without an overwrite flag, this throws if any extracted file already
                        // exists in the temp folder.
                        ZipFile.ExtractToDirectory(tempFilePath, tempFolderPath);
                        await Task.Delay(100);
                        File.Delete(tempFilePath);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + e.ToString());
                        return false;
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + e.ToString());
            }
        }

        // 安裝應用程式 using msi
        public async Task InstallAiEngine()
        {
            try
            {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string filePath = Path.Combine(tempFolderPath, "AIEngineInstaller.msi");
                string targetPath = CommonPathProvider.BRIVERIAInProgramFilesFolderPath;


                if (!File.Exists(filePath))
                {
                    return;
                }
                // The target folder is created beforehand so the TARGETDIR passed to msiexec
                // exists.
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                // The result is true only when InstallEngineProcess returns without throwing,
                // meaning the check passed and msiexec exited with code 0.
                bool installationResult = await Task.Run(() =>
                {
                    try
                    {
                        IsDownloadDone = true;
                        InstallEngineProcess(filePath, targetPath);
                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error("[DisplayWidgetCenter::InstallAiEngine] Error: " + e.ToString());
                        return false;
                    }
                });

                if (installationResult)
                {
                    IsUpdateDone = true;
                    // The existence flag is refreshed so callers see the newly installed engine.
                    IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + e.ToString());
            }
        }

        // 開啟安裝檔
        private void InstallEngineProcess(string installerPath, string installPath)
        {
            try
            {
                // Hold an exclusive handle on the installer from validation
                // through process start, so the signature check targets the
                // exact bytes msiexec is about to launch.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(installerPath))
                {
                    // A result other than Success throws before msiexec is started, so a file
                    // that fails validation is never run.
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(
                        installerPath,
                        out _);

                    if (validationResult != ExecutableValidationResult.Success)
                    {
                        Log.Warning("[DisplayWidgetCenter::InstallEngineProcess] Blocked install of '" + installerPath + "': " + validationResult);
                        throw new InvalidOperationException("Installer validation failed: " + validationResult);
                    }

                    Process process = new Process();
                    process.StartInfo.FileName = "msiexec.exe";
                    // Both paths are quoted so spaces survive. /qb shows basic installer UI, and
                    // the relative install.log path resolves against msiexec's working directory.
                    process.StartInfo.Arguments = "/i \"" + installerPath + "\" TARGETDIR=\"" + installPath + "\" /qb";
                    process.StartInfo.Arguments += " /log install.log";
                    process.StartInfo.CreateNoWindow = true;
                    // The runas verb needs shell execution. If the user declines elevation, Start
                    // throws Win32Exception, which reaches the catch below and is rethrown.
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.Verb = "runas";

                    // 啟動進程
                    process.Start();

                    // 等待進程完成
                    process.WaitForExit();

                    // 檢查安裝結果
                    if (process.ExitCode == 0)
                    {
                        Log.Information("[DisplayWidgetCenter::InstallApplication] Installation completed successfully !");
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::InstallApplication] Installation failed with exit code: " + process.ExitCode);
                        throw new InvalidOperationException("Installation failed with exit code: " + process.ExitCode);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::InstallApplication] Error: " + e.ToString());
                // The exception is rethrown so InstallAiEngine's task returns false and
                // IsUpdateDone stays false.
                throw;
            }
        }

        // 移除 Engine 資料夾
        public void DeleteAiEngine()
        {
            try
            {
                // The folder is resolved against the process's current working directory, which
                // may differ from the engine path used elsewhere.
                currentDirectory = Directory.GetCurrentDirectory();
                string exportFolderPath = Path.Combine(currentDirectory, "AIEngine");
                if (Directory.Exists(exportFolderPath))
                {
                    Directory.Delete(exportFolderPath, true);
                }

            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DeleteAiEngine] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Removes the extracted MSI and setup.exe from the temp folder like DeleteOldVersionFile,
        /// but leaves any downloaded zip in place.
        /// </summary>
        public void DeleteAiEngineSetupFile()
        {
            try
            {
                string tempFolderPath = CommonPathProvider.TempFolderPath;
                string msiFilePath = Path.Combine(tempFolderPath, "AIEngineInstaller.msi");
                string exeFilePath = Path.Combine(tempFolderPath, "setup.exe");

                if (File.Exists(msiFilePath))
                {
                    File.Delete(msiFilePath);
                }

                if (File.Exists(exeFilePath))
                {
                    File.Delete(exeFilePath);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DeleteAiEngineSetupFile] Error: " + e.ToString());
            }
        }

    }
}
