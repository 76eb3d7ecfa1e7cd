/*
 * Keeps the local AI engine current by comparing the installed file version with a version XML on
 * the download server, then downloading, unpacking and installing the engine package. The expected
 * sequence is GetEngineCurrentVersion, then GetXmlEngineVersion, which also replaces the download
 * link, then DownloadEngine, which chains an existence check, temp cleanup, download, zip
 * extraction, an msiexec install and a second cleanup. All file work happens in the temp folder
 * from CommonPathProvider. Errors are logged rather than thrown, so callers learn the outcome
 * through the public flags and fields. Download progress is pushed to the GameVisualPage given to
 * the constructor.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Serilog;

namespace DisplayWidgetCenter
{
    public class AIEngineUpdater
    {

        /// <summary>
        /// Refreshed by GetEngineCurrentVersion and again after a successful install.
        /// </summary>
        public bool IsAiEngineExist = false;
        /// <summary>
        /// Static, so these flags are shared by every updater instance; DownloadEngine clears both,
        /// InstallAiEngine sets IsDownloadDone just before running the installer, and IsUpdateDone
        /// is set only when the install succeeds.
        /// </summary>
        public static bool IsDownloadDone = false;
        public static bool IsUpdateDone = false;
        /// <summary>
        /// Integer forms of versionCode and supportDWCVersion from the server XML; each keeps its
        /// previous value when the text does not parse as an integer.
        /// </summary>
        public int UpdateCode = 0;
        public int SupportCode = 0;

        public string CurrentVersion; //Current AIEngine.exe file version (From Engine .exe File)

        /// <summary>
        /// Set from the versionName element only after it parses as a System.Version.
        /// </summary>
        public string UpdateVersion; //new version (form XML)               
        private GameVisualPage gamevisualPage;
        /// <summary>
        /// Cleared at the start of every GetXmlEngineVersion call and set only by the versionName
        /// comparison.
        /// </summary>
        private bool haveNewVersion = false;
        public string ChinaDUrl;
        private readonly string fileName = "AIEngine.zip";
        private readonly string zipFile = "AIEngine.zip";
        private string exeFile;
        private string currentDirectory;
        /// <summary>
        /// Default package link; GetXmlEngineVersion overwrites it with downloadLinkGlobal when the
        /// XML has one, so DownloadEngine fetches whatever link the last version check read.
        /// </summary>
        private string DUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/AIEngine.zip";
        private readonly string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/AiEngine_Version.xml";
        private string versionCode;
        private string supportCode;
        private System.Windows.Controls.ProgressBar pbDown;

        public AIEngineUpdater()
        {    
        }
        /// <summary>
        /// Use this constructor before downloading: DownloadHttpFileAsync reports progress through
        /// the page, and the parameterless constructor leaves it null.
        /// </summary>
        public AIEngineUpdater(GameVisualPage page)
        {
            gamevisualPage = page;
        }

        // 搜尋AI Engine Process 並關閉
        public void TerminateExistAIEngineProcess()
        {
            // Runs on a thread-pool thread so the caller returns immediately; failures are only
            // logged there.
            ThreadPool.QueueUserWorkItem(state => {
                this.TerminateAiEngineProcess();
            });
        }

        private void TerminateAiEngineProcess()
        {
            try
            {
                Process[] prc = Process.GetProcessesByName("AIEngine");
                if (prc.Length == 0)
                {
                    Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] No AiEngie Process Exist");
                    return;
                }
                Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] Kill AiEngie Process !!");
                // Only the first process with that name is killed; any others keep running.
                prc[0].Kill();
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::KillAiEngineProcess] Error: {ex.ToString()}");
            }
        }

        // Check Internet for updating
        public bool CheckInternet()
        {
            // Reports only whether some network interface is up, not whether the download server
            // can be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }


        //Step1. 檢查本機端AI Engine的版本 
        #region GetEngineVersion

        public string GetEngineCurrentVersion()
        {
            IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();
            if (IsAiEngineExist)
            {
                FileVersionInfo myFileVersionInfo;

                myFileVersionInfo = FileVersionInfo.GetVersionInfo(AIEngineManager.AiEnginePath);
                CurrentVersion = myFileVersionInfo.FileVersion;
                Log.Information($"[DisplayWidgetCenter::GetEngineCurrentVersion] File: {myFileVersionInfo.FileVersion},  Version number: {myFileVersionInfo.ProductVersion}");
            }
            else
            {
                Log.Information($"[DisplayWidgetCenter::GetEngineCurrentVersion] Use default Version: 1.0.0.0");
                CurrentVersion = "1.0.0.0";
            }
            return CurrentVersion;

        }
        #endregion

        //Step2. 檢查伺服器端AI Engine的版本
        public bool GetXmlEngineVersion(string aiEngineVersion)
        {
            haveNewVersion = false; // 每次進來Reset Falg，初始化
            Version newVersion = null;
            try
            {
                // Streams the version XML straight from the server URL; any network or XML error
                // lands in the outer catch and the method reports no new version.
                using (XmlTextReader reader = new XmlTextReader(xmlUrl))
                {
                    // With no resolver and DTDs ignored, the reader fetches nothing beyond the XML
                    // document itself.
                    reader.XmlResolver = null;
                    reader.DtdProcessing = DtdProcessing.Ignore;

                    reader.MoveToContent();
                    string elementName = "";

                    // The root element must be AIVisual; any other root ends the check with false
                    // before any field is touched.
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name != "AIVisual"))
                    {
                        Log.Warning("[DisplayWidgetCenter::GetXmlEngineVersion] Invalid XML structure: Root element is not AIVisual");
                        return false;
                    }
                    else
                    {
                        // Text nodes carry no element name, so the loop remembers the last opened
                        // element and uses it to decide which field a following text value belongs
                        // to.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                                elementName = reader.Name;
                            else
                            {
                                if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                                {
                                    switch (elementName)
                                    {
                                        case "versionName":
                                            try
                                            {
                                                newVersion = new Version(reader.Value);
                                                UpdateVersion = newVersion.ToString();
                                                // aiEngineVersion is expected to be the string from
                                                // GetEngineCurrentVersion; a non-numeric part makes
                                                // CompareVersions throw, which the catch below logs,
                                                // and haveNewVersion is not updated.
                                                haveNewVersion = this.CompareVersions(aiEngineVersion, UpdateVersion);
                                                Log.Information($"[DisplayWidgetCenter::GetXmlEngineVersion] versionName: {newVersion.ToString()} haveNewVersion: {haveNewVersion}");
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error($"[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionName: {reader.Value}, Error: {ex.Message}");
                                            }

                                            break;
                                        case "versionCode":
                                            versionCode = reader.Value;
                                            Log.Information($"[DisplayWidgetCenter::GetXmlEngineVersion] versionCode: {versionCode}");
                                            try
                                            {
                                                UpdateCode = Convert.ToInt32(versionCode);
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error($"[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionCode: {versionCode}, Error: {ex.Message}");
                                            }
                                            break;
                                        case "supportDWCVersion":
                                            supportCode = reader.Value;
                                            Log.Information($"[DisplayWidgetCenter::GetXmlEngineVersion] DWC Support Code: {supportCode}");
                                            try
                                            {
                                                SupportCode = Convert.ToInt32(supportCode);
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error($"[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing supportDWCVersion: {supportCode}, Error: {ex.Message}");
                                            }
                                            break;
                                        // Replaces the default DUrl, so DownloadEngine uses this
                                        // link after a successful check.
                                        case "downloadLinkGlobal":
                                            DUrl = reader.Value;
                                            Log.Information($"[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkGlobal: {DUrl}");
                                            break;
                                        case "downloadLinkChina":
                                            ChinaDUrl = reader.Value;
                                            Log.Information($"[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkChina: {ChinaDUrl}");
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                haveNewVersion = false;
                Log.Error($"[DisplayWidgetCenter::GetXmlEngineVersion] Check Version Fail: {ex.Message}");
            }

            // Only the versionName comparison decides this result; the code, support and link
            // elements change fields but not the return value.
            return haveNewVersion;
        }

        private bool CompareVersions(string EngineVer, string CDNVer)
        {
            string[] version1Parts = EngineVer.Split('.');
            string[] version2Parts = CDNVer.Split('.');

            int maxLength = Math.Max(version1Parts.Length, version2Parts.Length);

            for (int i = 0; i < maxLength; i++)
            {
                int num1 = i < version1Parts.Length ? int.Parse(version1Parts[i]) : 0;
                int num2 = i < version2Parts.Length ? int.Parse(version2Parts[i]) : 0;

                if (num1 < num2) return true;
                if (num1 > num2) return false;
            }

            // Equal versions: no newer version
            return false;
        }

        //Step3. 下載最新AI Engine
        public async Task DownloadEngine()
        {
            try
            {
                // Nothing is touched when the package URL cannot be reached, so the existing temp
                // files and shared flags stay as they were.
                if (await HttpFileExistAsync(DUrl))
                {
                    // Both shared flags are cleared only once the package is known to exist.
                    IsUpdateDone = false;
                    IsDownloadDone = false;

                    //刪除舊檔TempDownLoad
                    DeleteOldVersionFile();

                    //下載檔案至TempDownload
                    await DownloadSetupForExeAsync(DUrl);

                    //檢查並解壓AIEngine.zip
                    await ExtractZipAsync();

                    //安裝AI Engine
                    await InstallAiEngine();

                    //再刪除舊檔
                    DeleteOldVersionFile();

                }
            }
            catch (Exception ex)
            {
                // Each step logs and swallows its own errors, so later steps still run and return
                // early when the file an earlier step should have produced is missing; this catch
                // only sees errors outside them.
                Log.Error($"[DisplayWidgetCenter::DownloadEngine] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Treats any successful response as proof the file exists; an HTTP error status or a
        /// network failure surfaces as an exception from GetResponseAsync and yields false. The
        /// finally block closes the response on both paths.
        /// </summary>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            System.Net.WebResponse response = null;
            bool result = false;
            try
            {
                response = await System.Net.WebRequest.Create(http_file_url).GetResponseAsync();
                result = (response != null);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::HttpFileExistAsync] Error: {ex.ToString()}");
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

        private async Task DownloadSetupForExeAsync(string http_file_url)
        {
            try
            {
                string AppPath = CommonPathProvider.TempFolderPath;
                // Stores the zip path in exeFile; fileName holds the same name as zipFile, which
                // ExtractZipAsync and DeleteOldVersionFile look for.
                exeFile = Path.Combine(AppPath, fileName);

                // An existing zip is reused without downloading; DownloadEngine deletes it
                // beforehand, so this applies only when that deletion failed.
                if (File.Exists(exeFile))
                {
                    return;
                }

                if (!Directory.Exists(AppPath))
                {
                    Directory.CreateDirectory(AppPath);
                }

                await Task.Delay(50);
                await DownloadHttpFileAsync(http_file_url, exeFile);
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadSetupForExeAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Streams the response into saveUrl in 8 KB chunks, reporting the running byte count to
        /// the page after each write. ResponseHeadersRead lets the copy start before the whole body
        /// is buffered, and the no-cache headers ask for a fresh copy rather than a cached one.
        /// </summary>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };

                    using (HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-success status throws here, before the target file is created, and
                        // is only logged by the catch below.
                        response.EnsureSuccessStatusCode();
                        // When the server sends no Content-Length the progress maximum is 0 while
                        // the running value still grows.
                        long totalBytes = response.Content.Headers.ContentLength ?? 0;
                        gamevisualPage.SyncProgressBarMaxValue(totalBytes);
                        

                        using (System.IO.Stream netStream = await response.Content.ReadAsStreamAsync())
                        using (System.IO.Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            long progressBarValue = 0;
                            int bytesRead;

                            // ReadAsync returns 0 only at the end of the stream, which ends the
                            // copy.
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
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DownloadHttpFileAsync] Error: {ex}");
            }
        }


        /// <summary>
        /// Clears the zip and the two files it unpacks to from the temp folder. It runs before
        /// extraction because ZipFile.ExtractToDirectory throws when a target file already exists,
        /// and again after installing to remove leftovers. Missing files are skipped; the first
        /// failing delete stops the rest and is only logged.
        /// </summary>
        public void DeleteOldVersionFile()
        {
            try
            {
                string AppPath = CommonPathProvider.TempFolderPath;
                string tempFilePath = Path.Combine(AppPath, zipFile);
                string msiFilePath = Path.Combine(AppPath, "AIEngineInstaller.msi");
                string setupFilePath = Path.Combine(AppPath, "setup.exe");               

                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }

                if (File.Exists(msiFilePath))
                {
                    File.Delete(msiFilePath);
                }

                if (File.Exists(setupFilePath))
                {
                    File.Delete(setupFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DeleteOldVersionFile] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Unpacks AIEngine.zip into the temp folder itself on a worker thread, then deletes the
        /// zip; without the zip it returns at once. The inner task's success value is discarded, so
        /// a failure shows only in the log and InstallAiEngine later finds no installer and
        /// returns.
        /// </summary>
        public async Task ExtractZipAsync()
        {
            try
            {
                string AppPath = CommonPathProvider.TempFolderPath;
                string tempFilePath = Path.Combine(AppPath, zipFile);            
                
                if (!File.Exists(tempFilePath))
                {         
                    return;
                }

                await Task.Run(async () =>
                {
                    try
                    {
                        // 解壓縮檔案
                        ZipFile.ExtractToDirectory(tempFilePath, AppPath);
                        await Task.Delay(100);

                        // 刪除臨時文件
                        File.Delete(tempFilePath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex.ToString()}");
                        return false;
                    }
                });
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex.ToString()}");
            }
        }

        /// <summary>
        /// Expects AIEngineInstaller.msi in the temp folder from the extraction step and installs
        /// it into the ProgramData target folder, creating that folder if needed. The installer
        /// runs on a worker thread, and only a completed install without exception leads to
        /// IsUpdateDone and a fresh IsAiEngineExist check.
        /// </summary>
        public async Task InstallAiEngine()
        {
            try
            {
                string TempPath = CommonPathProvider.TempFolderPath;
                string filePath = Path.Combine(TempPath, "AIEngineInstaller.msi"); //上一個步驟會將AIEngine.zip解壓縮出來
                string targetPath = CommonPathProvider.DWCInProgramDataFolderPath;
              
                if (!File.Exists(filePath))
                {
                    return;
                }

                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }

                //執行安裝
                bool install = await Task.Run(() =>
                {
                    try
                    {
                        // Set before the installer starts, so it reads true even when the
                        // installation then fails.
                        IsDownloadDone = true;
                        InstallEngineProcess(filePath, targetPath);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Log.Error($"[DisplayWidgetCenter::InstallAiEngine] Error: {ex.ToString()}");
                        return false;
                    }
                });

                if (install)
                {
                    IsUpdateDone = true;
                    IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::ExtractZipAsync] Error: {ex.ToString()}");
            }
        }

        private void InstallEngineProcess(string installerPath, string installPath)
        {
            try
            {
                Process process = new Process();
                process.StartInfo.FileName = "msiexec.exe";
                process.StartInfo.Arguments = $"/i \"{installerPath}\" TARGETDIR=\"{installPath}\" /qb";
                process.StartInfo.Arguments += " /log install.log";

                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = true;
                // The runas verb asks Windows to start msiexec elevated, which works only with
                // UseShellExecute true; if the elevation prompt is declined, Process.Start throws
                // and the error is rethrown below. The arguments install with /i into TARGETDIR,
                // show a basic progress UI with /qb and write install.log under a relative name.
                process.StartInfo.Verb = "runas";
                process.Start();
                // Blocks the worker thread until msiexec exits; a non-zero exit code becomes an
                // exception that is rethrown, so InstallAiEngine treats it as a failed install.
                process.WaitForExit();

                if (process.ExitCode == 0)
                {
                    Log.Information("[DisplayWidgetCenter::InstallApplication] Installation completed successfully !");
                }
                else
                {
                    Log.Information($"[DisplayWidgetCenter::InstallApplication] Installation failed with exit code: {process.ExitCode}");
                    throw new InvalidOperationException($"Installation failed with exit code: {process.ExitCode}");
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::InstallApplication] Error: {ex.ToString()}");
                throw;
            }
        }

        //刪除整個舊的Engine檔案
        public void DeleteAiEngine()
        {
            try
            {
                // The folder is resolved against the process working directory rather than
                // CommonPathProvider and is removed recursively with everything inside; the
                // directory is also kept in currentDirectory.
                currentDirectory = Directory.GetCurrentDirectory();
                string engineFolderPath = Path.Combine(currentDirectory, "AIEngine");

                if (Directory.Exists(engineFolderPath))
                {
                    Directory.Delete(engineFolderPath, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DeleteAiEngine] Error: {ex.ToString()}");
            }
        }

        //刪除tempDownload內留下的Installer檔案
        public void DeleteAiEngineSetupFile()
        {
            try
            {
                // Same cleanup as DeleteOldVersionFile minus the zip, so a downloaded package that
                // was never extracted survives it.
                string AppPath = CommonPathProvider.TempFolderPath;
                string msiFilePath = Path.Combine(AppPath, "AIEngineInstaller.msi");
                string setupFilePath = Path.Combine(AppPath, "setup.exe");

                if (File.Exists(msiFilePath))
                {
                    File.Delete(msiFilePath);
                }

                if (File.Exists(setupFilePath))
                {
                    File.Delete(setupFilePath);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"[DisplayWidgetCenter::DeleteAiEngineSetupFile] Error: {ex.ToString()}");
            }
        }
    }
}
