/*
 * Checks a remote XML manifest for a newer AIEngine, then downloads, unpacks and installs it. The
 * flow is: read the installed version with GetEngineCurrentVersion, pass it to GetXmlEngineVersion
 * (which also replaces the download link), then call DownloadEngine. DownloadEngine chains
 * HttpFileExistAsync, DeleteOldVersionFile, DownloadSetupForExeAsync, ExtractZipAsync and
 * InstallAiEngine. Each step catches and logs its own errors, so a failed step does not stop the
 * next one; later steps simply return when the file they expect is missing. Progress is reported
 * through the GameVisualPage, and completion is signalled through two static flags.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Windows;
using System.Windows.Controls;
using System.IO.Compression;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Http;
using Serilog;
using System.Threading;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Keeps all its state in instance fields written by earlier calls, so one instance should
    /// drive the whole check-then-download sequence.
    /// </summary>
    public class AIEngineUpdater
    {
        /// <summary>
        /// Default download link, used only if GetXmlEngineVersion never reads a downloadLinkGlobal
        /// value, because that method overwrites this field.
        /// </summary>
        private string DUrl = "https://downloads.example/DisplayWidgetCenter/AiGameVisual/AIEngine.zip";
        /// <summary>
        /// The download is saved under fileName but extraction looks for zipFile, so the two must
        /// stay equal or ExtractZipAsync returns without doing anything.
        /// </summary>
        private string fileName = "AIEngine.zip"; // 下載用暫存名稱
        private string zipFile = "AIEngine.zip"; // ZIP 名稱
        /// <summary>
        /// Manifest read directly by XmlTextReader; its root must be AIVisual.
        /// </summary>
        private string xmlUrl = "https://downloads.example/DisplayWidgetCenter/AiGameVisual/AiEngine_Version.xml";

        public bool IsAiEngineExist;
        /// <summary>
        /// Static, so the flags are shared by every instance; DownloadEngine clears both before a
        /// run, and InstallAiEngine sets them.
        /// </summary>
        public static bool IsDownloadDone;
        public static bool IsUpdateDone;

        /// <summary>
        /// Parsed from versionCode and supportDWCVersion; they keep their previous value if the
        /// text is not a valid integer.
        /// </summary>
        public int UpdateCode = 0;
        public int SupportCode = 0;
        public string CurrentVersion;
        public string UpdateVersion;

        /// <summary>
        /// Receives progress updates during the download; it is only set by the second constructor.
        /// </summary>
        private GameVisualPage gamevisualPage;
        private bool haveNewVersion;
        public string ChinaDUrl;

        /// <summary>
        /// Full path of the downloaded zip, recomputed on each download.
        /// </summary>
        private string exeFile;    /*完整的下載檔案路徑*/
        private string currentDirectory;

        private string versionCode;
        private string supportCode;
        private string downloadUrl;
        private ProgressBar pbDown;

        public AIEngineUpdater()
        {

        }

        /// <summary>
        /// Use this constructor before any download, since DownloadHttpFileAsync reports progress
        /// through the page.
        /// </summary>
        public AIEngineUpdater(GameVisualPage page)
        {
            gamevisualPage = page;

        }

        /// <summary>
        /// Returns at once; the kill runs on a new thread, so callers cannot tell when, or whether,
        /// it finished.
        /// </summary>
        public void TerminateExistAIEngineProcess()
        {
            Thread thUpload = new Thread(TerminateAiEngineProcess);
            thUpload.Start();
        }

        private void TerminateAiEngineProcess()
        {
            try
            {
                // Matches by process name without the .exe extension, and only the first match is
                // killed, so a second AIEngine instance would keep running.
                Process[] myProcess = Process.GetProcessesByName("AIEngine");

                if (myProcess.Length == 0)
                {
                    Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] No AiEngie Process Exist");
                    return;
                }

                Log.Information("[DisplayWidgetCenter::KillAiEngineProcess] Kill AiEngie Process !!");
                myProcess[0].Kill();
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::KillAiEngineProcess] Error: " + err.ToString());
            }
        }


        public bool CheckInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Reads the version from AIEngine\AIEngine.exe under the working directory, not under the
        /// application's install path.
        /// </summary>
        public string GetEngineCurrentVersion()
        {
            IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();

            if (IsAiEngineExist)
            {
                var dir = System.IO.Directory.GetCurrentDirectory();
                var enginePath = System.IO.Path.Combine(dir, "AIEngine");
                var engineFilePath = System.IO.Path.Combine(enginePath, "AIEngine.exe");

                FileVersionInfo currentVersion = FileVersionInfo.GetVersionInfo(engineFilePath);
                CurrentVersion = currentVersion.FileVersion;

                Log.Information("[DisplayWidgetCenter::GetEngineCurrentVersion] File: " + currentVersion.FileVersion + ",  Version number: " + currentVersion.ProductVersion);
            }
            else
            {
                Log.Information("[DisplayWidgetCenter::GetEngineCurrentVersion] Use default Version: 1.0.0.0");
                CurrentVersion = "1.0.0.0";
            }

            return CurrentVersion;
        }

        /// <summary>
        /// Returns true only when the manifest's versionName is higher than aiEngineVersion; a
        /// wrong root element, an unreachable URL or any other exception returns false. The
        /// download links are stored as a side effect.
        /// </summary>
        public bool GetXmlEngineVersion(string aiEngineVersion)
        {
            haveNewVersion = false;
            Version newVersion = null;

            try
            {
                // Opening the reader fetches the URL, so network failures surface here and are
                // caught by the outer handler.
                using (XmlTextReader reader = new XmlTextReader(xmlUrl))
                {
                    // Ignores a DOCTYPE instead of throwing on it.
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.MoveToContent();
                    string elementName = "";

                    //檢查是否具有根節點
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "AIVisual"))
                    {
                        // Walks the document flat: each element start records its name, and the
                        // next non-empty text node is assigned according to that name, so nesting
                        // depth does not matter.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                elementName = reader.Name;
                            }
                            else
                            {
                                if ((reader.NodeType == XmlNodeType.Text) && (reader.HasValue))
                                {
                                    switch (elementName)
                                    {
                                        case "versionName":
                                            try
                                            {
                                                // Version parsing normalizes the text, so "1.2"
                                                // stays "1.2" while " 1.2.3 " becomes "1.2.3"; a
                                                // non-numeric part throws and is logged here,
                                                // leaving haveNewVersion unchanged.
                                                newVersion = new Version(reader.Value);
                                                UpdateVersion = newVersion.ToString();

                                                // 使用改進的版本比較邏輯
                                                haveNewVersion = CompareVersions(aiEngineVersion, UpdateVersion);

                                                Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] versionName: " + newVersion.ToString() + " haveNewVersion: " + haveNewVersion.ToString());
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionName: " + reader.Value + ", Error: " + ex.Message);
                                            }
                                            break;
                                        // The raw string is kept in versionCode even when the
                                        // integer conversion fails.
                                        case "versionCode":
                                            versionCode = reader.Value;
                                            Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] versionCode: " + versionCode.ToString());
                                            try
                                            {
                                                UpdateCode = Convert.ToInt32(versionCode);
                                            }
                                            catch (Exception ex){
                                                Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing versionCode: " + versionCode + ", Error: " + ex.Message);
                                            }
                                            break;
                                        case "supportDWCVersion":
                                            supportCode = reader.Value;
                                            Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] DWC Support Code: " + supportCode.ToString());
                                            try
                                            {
                                                // SupportCode keeps its previous value if the text
                                                // is not an integer.
                                                SupportCode = Convert.ToInt32(supportCode);
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Error parsing supportDWCVersion: " + supportCode + ", Error: " + ex.Message);
                                            }
                                            break;
                                        case "downloadLinkGlobal":
                                            downloadUrl = reader.Value;
                                            // Overwriting DUrl points the next DownloadEngine call
                                            // at the manifest's link.
                                            DUrl = downloadUrl;
                                            Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkGlobal: " + downloadUrl.ToString());
                                            break;
                                        case "downloadLinkChina":
                                            downloadUrl = reader.Value;
                                            // Only stored for callers; nothing in this class
                                            // downloads from it.
                                            ChinaDUrl = downloadUrl;
                                            Log.Information("[DisplayWidgetCenter::GetXmlEngineVersion] downloadLinkChina: " + downloadUrl.ToString());
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Warning("[DisplayWidgetCenter::GetXmlEngineVersion] Invalid XML structure: Root element is not AIVisual");
                        // Returns before haveNewVersion is used, so a malformed manifest never
                        // reports an update.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Also covers a failure after versionName was read, so a partial read never
                // reports an update.
                haveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::GetXmlEngineVersion] Check Version Fail: " + ex.Message);
            }

            return haveNewVersion;
        }

        /// <summary>
        /// 比較兩個版本號，判斷是否需要更新
        /// </summary>
        /// <param name="currentVersion">當前版本</param>
        /// <param name="availableVersion">可用版本</param>
        /// <returns>true 表示需要更新，false 表示不需要更新</returns>
        private bool CompareVersions(string currentVersion, string availableVersion)
        {
            // 解析版本號為數字陣列
            string[] currentParts = currentVersion.Split('.');
            string[] availableParts = availableVersion.Split('.');

            // 比較每個版本號部分
            int maxLength = Math.Max(currentParts.Length, availableParts.Length);

            for (int i = 0; i < maxLength; i++)
            {
                // int.Parse throws on a non-numeric part such as "1.a"; the caller's try block
                // catches it.
                int currentPart = i < currentParts.Length ? int.Parse(currentParts[i]) : 0;
                int availablePart = i < availableParts.Length ? int.Parse(availableParts[i]) : 0;

                if (currentPart < availablePart)
                {
                    return true; // 需要更新
                }
                else if (currentPart > availablePart)
                {
                    return false; // 當前版本較新
                }
            }

            return false; // 版本號相同，不需要更新
        }


        /// <summary>
        /// Uses whatever DUrl holds, so call GetXmlEngineVersion first to pick up the manifest's
        /// link.
        /// </summary>
        public async Task DownloadEngine()
        {
            try
            {
                // Nothing is deleted or reset unless the server answers the link successfully.
                if (await HttpFileExistAsync(DUrl))
                {
                    IsUpdateDone = false;
                    IsDownloadDone = false;

                    // Clears the old zip and installer first; otherwise DownloadSetupForExeAsync
                    // would see the old zip and skip the download.
                    DeleteOldVersionFile();
                    await DownloadSetupForExeAsync(DUrl);
                    await ExtractZipAsync();
                    await InstallAiEngine();
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DownloadEngine] Error: " + err.ToString());
            }
        }


        /// <summary>
        /// 判斷檔案是否存在
        /// </summary>
        /// <param name="http_file_url">http</param>
        /// <returns></returns>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            System.Net.WebResponse response = null;
            try
            {
                // WebRequest.Create with an http URL sends a GET. A 4xx or 5xx reply throws
                // WebException, so only a successful response reaches the return.
                var request = System.Net.WebRequest.Create(http_file_url);
                response = await request.GetResponseAsync();

                return response != null;
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + err.ToString());
                return false;
            }
            finally
            {
                // Closes the response without reading the body, so checking existence does not
                // download the file.
                response?.Close();
            }
        }


        /// <summary>
        /// 下載 Setup執行檔
        /// </summary>
        private async Task DownloadSetupForExeAsync(string http_file_url)
        {
            try
            {
                // Files are placed in a folder under LocalApplicationData, the same one that
                // DeleteOldVersionFile, ExtractZipAsync and InstallAiEngine use.
                var myAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                myAppPath = Path.Combine(myAppPath, @"BRIVERIA");
                myAppPath = Path.Combine(myAppPath, @"DisplayWidget Center");

                exeFile = Path.Combine(myAppPath, fileName);

                // An existing zip is treated as already downloaded and is reused as is.
                if (File.Exists(exeFile))
                {
                    return;
                }

                if (!Directory.Exists(myAppPath))
                {
                    Directory.CreateDirectory(myAppPath);
                }

                await Task.Delay(50);
                // This call catches its own errors, so a failed download still lets DownloadEngine
                // go on; extraction then returns if no zip was written.
                await DownloadHttpFileAsync(http_file_url, exeFile);
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DownloadSetupForExeAsync] Error: " + err.ToString());
            }
        }

        /// <summary>
        /// 下載實作
        /// </summary>
        /// <param name="httpUrl"></param>
        /// <param name="saveUrl"></param>
        /// <returns></returns>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (var http = new System.Net.Http.HttpClient())
                {
                    // Asks intermediaries not to serve a cached copy, so a changed zip at the same
                    // URL is fetched fresh.
                    http.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true, NoStore = true };
                    // ResponseHeadersRead returns once headers arrive, so the body is streamed to
                    // disk rather than buffered in memory.
                    using (var response = await http.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // Without a Content-Length header the bar maximum is 0 while bytes still
                        // arrive.
                        long maxDo = response.Content.Headers.ContentLength ?? 0;
                        gamevisualPage.SyncProgressBarMaxValue(maxDo);
                        using (var netStream = await response.Content.ReadAsStreamAsync())
                        using (var fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            var buffer = new byte[8192];
                            long progressBarValue = 0;
                            int bytesRead;
                            // Reads may return fewer than 8192 bytes. For a 20000-byte file the
                            // reported totals could be 8192, 16384, 20000, with the final value
                            // equal to the bytes written.
                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);
                                progressBarValue += bytesRead;

                                // Reports the running total, not the size of the chunk just read.
                                gamevisualPage.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + err.ToString());
            }
        }

        /// <summary>
        /// Cleans the download folder under LocalApplicationData; DeleteAiEngineSetupFile cleans
        /// the working directory instead.
        /// </summary>
        public void DeleteOldVersionFile()
        {
            try
            {
                var myAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                myAppPath = Path.Combine(myAppPath, @"BRIVERIA");
                myAppPath = Path.Combine(myAppPath, @"DisplayWidget Center");

                string Zipfilepath = Path.Combine(myAppPath, @zipFile);
                string msifilepath = Path.Combine(myAppPath, @"AIEngineInstaller.msi");
                string exefilepath = Path.Combine(myAppPath, @"setup.exe");

                if (File.Exists(Zipfilepath))
                {
                    File.Delete(Zipfilepath);
                }

                if (File.Exists(msifilepath))
                {
                    File.Delete(msifilepath);
                }

                if (File.Exists(exefilepath))
                {
                    File.Delete(exefilepath);
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DeleteOldVersionFile] Error: " + err.ToString());
            }

        }

        // Extract .zip file
        public async Task ExtractZipAsync()
        {
            try
            {
                var myAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                myAppPath = Path.Combine(myAppPath, @"BRIVERIA");
                myAppPath = Path.Combine(myAppPath, @"DisplayWidget Center");

                // The archive is expected to contain AIEngineInstaller.msi, which InstallAiEngine
                // looks for in this same folder.
                string tempPath = Path.Combine(myAppPath, @zipFile);

                if (!File.Exists(tempPath))
                {
                    return;
                }

                bool b = await Task.Run(async () =>
                {
                    try
                    {
                        // Extracts beside the zip; ExtractToDirectory throws if an entry's file
                        // already exists there, which is why DeleteOldVersionFile removes the old
                        // msi first.
                        System.IO.Compression.ZipFile.ExtractToDirectory(tempPath, myAppPath);
                        await Task.Delay(100);

                        // The zip is removed only after a successful extraction; on failure it
                        // stays and is reused by the next download call.
                        File.Delete(tempPath);
                        return true;
                    }
                    catch (Exception err)
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + err.ToString());
                        return false;
                    }
                });
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + err.ToString());
            }
        }

        /// <summary>
        /// Installs into the working directory, the same place GetEngineCurrentVersion and
        /// DeleteAiEngine look for the engine.
        /// </summary>
        public async Task InstallAiEngine()
        {
            string setupPath;

            try
            {
                currentDirectory = Directory.GetCurrentDirectory();
                var myAppPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                myAppPath = Path.Combine(myAppPath, @"BRIVERIA");
                myAppPath = Path.Combine(myAppPath, @"DisplayWidget Center");
                setupPath = Path.Combine(myAppPath, @"AIEngineInstaller.msi");

                // With no installer there is nothing to run, and both static flags stay false.
                if (!File.Exists(setupPath))
                {
                    return;
                }

                bool isInstigation = await Task.Run(() =>
                {
                    try
                    {
                        // Set just before the installer starts, so IsDownloadDone means the
                        // download and unpack finished, not that the install succeeded.
                        IsDownloadDone = true;
                        InstallEngineProcess(setupPath, currentDirectory);
                        return true;
                    }
                    catch (Exception err)
                    {
                        Log.Error("[DisplayWidgetCenter::InstallAiEngine] Error: " + err.ToString());
                        return false;
                    }
                });

                // Reaches this point only when msiexec exited with code 0, because
                // InstallEngineProcess throws on any other result.
                if (isInstigation)
                {
                    IsUpdateDone = true;
                    // Refreshes the existence flag so the next GetEngineCurrentVersion sees the
                    // new install.
                    IsAiEngineExist = AIEngineManager.CheckIsAiEngineExist();
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + err.ToString());
            }
        }

        /// <summary>
        /// Blocks until msiexec exits, which is why InstallAiEngine runs it inside Task.Run.
        /// </summary>
        private void InstallEngineProcess(string installerPath, string installPath)
        {
            try
            {
                var process = new Process();
                process.StartInfo.FileName = "msiexec.exe";
                // TARGETDIR places the files under installPath; /qb shows only a basic progress UI
                // without prompts.
                process.StartInfo.Arguments = $"/i \"{installerPath}\" TARGETDIR=\"{installPath}\" /qb";

                // The relative log path is resolved against msiexec's own working directory.
                process.StartInfo.Arguments += " /log install.log";

                process.StartInfo.CreateNoWindow = true;
                // Shell execution is needed for the runas verb, which requests elevation; if the
                // user declines, Start throws and the error is rethrown.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.Verb = "runas";

                process.Start();
                process.WaitForExit();


                if (process.ExitCode == 0)
                {
                    Log.Information("[DisplayWidgetCenter::InstallApplication] Installation completed successfully !");
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::InstallApplication] Installation failed with exit code: " + process.ExitCode);
                    // Turns a non-zero exit into an exception so the caller's lambda returns
                    // false.
                    throw new InvalidOperationException("Installation failed with exit code: " + process.ExitCode);
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::InstallApplication] Error: " + err.ToString());
                // Rethrows after logging so InstallAiEngine can tell a failure from a success.
                throw;
            }
        }

        /// <summary>
        /// Recursively removes the installed engine folder under the working directory;
        /// GetEngineCurrentVersion then falls back to 1.0.0.0.
        /// </summary>
        public void DeleteAiEngine()
        {
            try
            {
                currentDirectory = Directory.GetCurrentDirectory();

                string enginefile = Path.Combine(currentDirectory, @"AIEngine");

                if (Directory.Exists(enginefile))
                {
                    Directory.Delete(enginefile, true);
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DeleteAiEngine] Error: " + err.ToString());
            }

        }

        public void DeleteAiEngineSetupFile()
        {
            try
            {
                currentDirectory = Directory.GetCurrentDirectory();

                // Looks in the working directory, not the download folder that
                // DeleteOldVersionFile cleans.
                string msifilepath = Path.Combine(currentDirectory, @"AIEngineInstaller.msi");
                string exefilepath = Path.Combine(currentDirectory, @"setup.exe");

                if (File.Exists(msifilepath))
                {
                    File.Delete(msifilepath);
                }

                if (File.Exists(exefilepath))
                {
                    File.Delete(exefilepath);
                }
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::DeleteAiEngineSetupFile] Error: " + err.ToString());
            }

        }

    }
}
