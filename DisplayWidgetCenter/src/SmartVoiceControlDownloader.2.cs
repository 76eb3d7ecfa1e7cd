/*
 * Checks for, version-compares, downloads and unpacks a voice-control companion program that lives
 * in a SmartVoiceControl folder beside the running application. GetXmlSmartVoiceControlVersion
 * reads the installed exe's file version, or falls back to 1.0.0.0. It then streams a remote
 * version XML, fills UpdateVersion, UpdateCode and SupportCode, and returns whether the remote
 * version is newer. DownloadSmartVoiceControl probes the zip URL, clears any cached zip, and
 * downloads a fresh one into a per-user local app data folder while reporting byte progress to the
 * AiAdvisorPage. It then optionally removes the old install folder and extracts the zip into the
 * application base directory. Every method logs and swallows its own exceptions, so callers only
 * ever see false or a task that finished quietly. The path fields and the static ExePath are set
 * as side effects of these calls and read by later ones.
 */
using Serilog;
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using System.Windows.Interop;
using System.IO;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// One instance talks to one page for progress; ExePath is static, so every instance sees the
    /// last path any of them found.
    /// </summary>
    public class SmartVoiceControlDownloader
    {
        /// <summary>
        /// Receives SyncProgressBarMaxValue and UpdateProgressBarUI during a download; if it is
        /// null, the first call throws inside DownloadHttpFileAsync and the download is logged as
        /// failed.
        /// </summary>
        AiAdvisorPage aiAdvisorPagePage;
        /// <summary>
        /// DeleteZipFile repeats this name as its own literal, so the two must stay equal for the
        /// cached zip to be removed before a new download.
        /// </summary>
        string zipFile = "SmartVoiceControl.zip";
        /// <summary>
        /// Set only by CheckCurrentFileAndDownloadAsync; DownloadSmartVoiceControl reads it right
        /// after that call to decide whether the old install may be removed.
        /// </summary>
        string downloadFile;
        string currentDirectory;
        /// <summary>
        /// Empty until IsLocalSmartVoiceControlExist finds the exe, and never cleared afterwards if
        /// the exe later disappears.
        /// </summary>
        public static string ExePath = "";
        string DUrl = "https://cdn.example/DisplayWidgetCenter/SmartVoiceControl/SmartVoiceControl.zip";
        string appVersion = "1.0.0.0";
        string xmlUrl = "https://cdn.example/DisplayWidgetCenter/SmartVoiceControl/SmartVoiceControl_Version.xml";
        string supportCode;
        /// <summary>
        /// Keeps its previous value when versionCode is missing or is not an integer.
        /// </summary>
        public int UpdateCode;
        /// <summary>
        /// Keeps its previous value when supportDWCVersion is missing or is not an integer.
        /// </summary>
        public int SupportCode;
        string versionCode;
        /// <summary>
        /// Normalized by Version.ToString, so a remote "01.2.3" is stored and compared as "1.2.3".
        /// </summary>
        public string UpdateVersion;
        /// <summary>
        /// Reset at the start of each check and forced back to false on any read error.
        /// </summary>
        bool haveNewVersion = false;

        public SmartVoiceControlDownloader(AiAdvisorPage page)
        {
            aiAdvisorPagePage = page;
        }

        /// <summary>
        /// Check Local Smart Voice Control in folder
        /// </summary>
        /// <returns></returns>
        public bool IsLocalSmartVoiceControlExist()
        {
            // Any exception, including one raised while reading the version resource, ends in the
            // catch below and yields false, with ExePath left unchanged.
            try
            {
                currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string exePath = Path.Combine(Path.Combine(currentDirectory, "SmartVoiceControl"), "BRIVERIASmartVoiceControl.exe");

                // 檢查檔案是否存在
                if (File.Exists(exePath))
                {
                    GetVoiceControlFileVersion(exePath);
                    // Stored only after the version read succeeded, because
                    // GetXmlSmartVoiceControlVersion reads the version again from this path.
                    ExePath = exePath;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // 處理任何異常
                Log.Error("[DisplayWidgetCenter::isLocalCalibrationToolExist] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Returns the FileVersion string from the file's version resource. The result can be null
        /// when the file has no version resource. When CompareVersions then gets null or
        /// non-numeric parts, it throws. That exception is caught in the versionName case, and no
        /// update is reported.
        /// </summary>
        public string GetVoiceControlFileVersion(string filePath)
        {
            // 創建FileVersionInfo對象
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);

            // 獲取文件版本
            string currentFileVersion = versionInfo.FileVersion;
            string productVersion = versionInfo.ProductVersion;

            return currentFileVersion;
        }

        /// <summary>
        /// 檢查是否有新的版本 根據xml 記錄
        /// </summary>
        /// <returns></returns>
        public bool GetXmlSmartVoiceControlVersion()
        {
            // Starts from false so that a missing versionName element, or a failed read, reports
            // no update.
            haveNewVersion = false;
            Version updateVersion = null;
            try
            {
                //檢查是否有安裝過SmartVoiceControl 如果有取得本地版本 沒有則使用預設版本
                if (IsLocalSmartVoiceControlExist())
                {
                    appVersion = GetVoiceControlFileVersion(ExePath);
                }
                else
                {
                    appVersion = "1.0.0.0";
                }

                // Constructed with a URL, the reader fetches the document itself, synchronously,
                // so the calling thread blocks for the whole network read; a network failure lands
                // in the outer catch.
                using (XmlTextReader objReader = new XmlTextReader(xmlUrl))
                {
                    // Stops the reader from fetching external DTDs or entities referenced by the
                    // document.
                    objReader.XmlResolver = null;
                    // Skips the XML declaration, comments and whitespace so that the root element
                    // can be tested directly.
                    objReader.MoveToContent();
                    // Holds the name of the most recently opened element, so each text node is
                    // credited to that element regardless of nesting depth.
                    string inMyElement = "";
                    // Below the root, the three elements are matched by name in any order and at
                    // any depth; unknown names are ignored, and a repeated element overwrites the
                    // earlier value.
                    if (objReader.NodeType == XmlNodeType.Element && objReader.Name == "SmartVoiceControl")
                    {
                        while (objReader.Read())
                        {
                            if (objReader.NodeType == XmlNodeType.Element)
                            {
                                inMyElement = objReader.Name;
                            }
                            else if (objReader.NodeType == XmlNodeType.Text && objReader.HasValue)
                            {
                                switch (inMyElement)
                                {
                                    case "versionName":
                                        try
                                        {
                                            // Version needs two to four numeric components, so a
                                            // bare "1" throws; the catch below then leaves
                                            // UpdateVersion and haveNewVersion as they were.
                                            updateVersion = new Version(objReader.Value);
                                            UpdateVersion = updateVersion.ToString();
                                            haveNewVersion = CompareVersions(appVersion, UpdateVersion);
                                            Log.Information("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] versionName: " + updateVersion.ToString() + " haveNewVersion: " + haveNewVersion.ToString());
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Error("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing versionName: " + objReader.Value + ", Error: " + ex.Message);
                                        }
                                        break;
                                    case "versionCode":
                                        versionCode = objReader.Value;
                                        Log.Information("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] versionCode: " + versionCode.ToString());
                                        try
                                        {
                                            // A value such as "12a" throws FormatException, which
                                            // is only logged.
                                            UpdateCode = Convert.ToInt32(versionCode);
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Error("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing versionCode: " + versionCode + ", Error: " + ex.Message);
                                        }
                                        break;
                                    case "supportDWCVersion":
                                        supportCode = objReader.Value;
                                        Log.Information("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] DWC Support Code: " + supportCode.ToString());
                                        try
                                        {
                                            SupportCode = Convert.ToInt32(supportCode);
                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Error("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Error parsing supportDWCVersion: " + supportCode + ", Error: " + ex.Message);
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Warning("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Invalid XML structure: Root element is not SmartVoiceControl");
                        // Returns without touching the public fields, so they still hold values
                        // from any earlier successful check.
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Even if versionName already set true earlier in this read, a later failure, such
                // as a broken connection mid-document, turns the result back to false.
                haveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::GetXmlSmartVoiceControlVersion] Check Version Fail: " + ex.Message);
            }
            return haveNewVersion;
        }

        /// <summary>
        /// 比較版本
        /// </summary>
        /// <param name="EngineVer"></param>
        /// <param name="CDNVer"></param>
        /// <returns></returns>
        static bool CompareVersions(string EngineVer, string CDNVer)
        {
            var version1Parts = EngineVer.Split('.');
            var version2Parts = CDNVer.Split('.');

            int maxLength = Math.Max(version1Parts.Length, version2Parts.Length);

            for (int i = 0; i < maxLength; i++)
            {
                int part1 = i < version1Parts.Length ? int.Parse(version1Parts[i]) : 0;
                int part2 = i < version2Parts.Length ? int.Parse(version2Parts[i]) : 0;

                if (part1 < part2)
                {
                    return true;
                }
                else if (part1 > part2)
                {
                    return false;
                }
            }

            // All parts equal, so the versions match and no update is needed.
            return false;
        }

        /// <summary>
        /// 檢查CDN 是否存在安裝檔
        /// </summary>
        /// <returns></returns>
        public async Task<bool> IsCDNSmartVoiceControlExist()
        {
            try
            {
                // Check Http File is Exist
                return await HttpFileExistAsync(DUrl);
            }
            catch (Exception ex)
            {
                // 處理所有異常
                Log.Error("[DisplayWidgetCenter::IsCDNSmartVoiceControlExist] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Download SmartVoiceControl 
        /// </summary>
        /// <returns></returns>
        public async Task DownloadSmartVoiceControl(bool isUpdate)
        {
            try
            {
                // check http link is exist
                if (await HttpFileExistAsync(DUrl))
                {
                    // 檢查並刪除已存在的 ZIP 文件
                    DeleteZipFile();

                    // 下載文件
                    await CheckCurrentFileAndDownloadAsync(DUrl);

                    // 等待 Update Click
                    if (isUpdate && File.Exists(downloadFile))
                    { 
                        DeleteSmartVoiceControlFolder();
                        await Task.Delay(1000);
                    }

                    // 解壓文件
                    await ExtractZipAsync();
                }
            }
            catch (Exception ex)
            {
                // 處理異常
                Log.Error("[DisplayWidgetCenter::DownloadSmartVoiceControl] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Http 檔案是否存在
        /// </summary>
        /// <param name="http_file_url"></param>
        /// <returns></returns>
        async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;
            try
            {
                // 設置請求
                response = await WebRequest.Create(http_file_url).GetResponseAsync();

                // 檢查是否存在
                return (response != null);
            }
            catch (Exception ex)
            {
                // 處理其他異常
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + ex.ToString());
                return false;
            }
            finally
            {
                // 確保在方法結束時關閉response
                response?.Close();
            }
        }

        /// <summary>
        /// 判斷本地存放位置是檢查是否有下載過檔案
        /// </summary>
        /// <param name="http_file_url"></param>
        /// <returns></returns>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                // 獲取應用程序文件夾路徑
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA");
                folderPath = Path.Combine(folderPath, "DisplayWidget Center");
                // Written before any I/O, so even when the download fails the caller can still
                // test this path.
                downloadFile = Path.Combine(folderPath, zipFile);

                // 檢查檔案夾是否存在
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // 檢查本地檔案是否存在
                if (File.Exists(downloadFile))
                {
                    return; // 檔案已經存在，直接返回
                }
                else
                {
                    await Task.Delay(50);
                    await DownloadHttpFileAsync(http_file_url, downloadFile);
                }
            }
            catch (Exception ex)
            {
                // 處理任何異常
                Log.Error("[DisplayWidgetCenter::CheckCurrentFileAndDownloadAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Download Http File
        /// </summary>
        /// <param name="httpUrl"></param>
        /// <param name="saveUrl"></param>
        /// <returns></returns>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                // 使用HttpClient类
                using (HttpClient client = new HttpClient())
                {
                    // 刷新快取
                    client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };

                    // 發送HTTP GET請求
                    using (HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // 獲取下載文件的總文件大小
                        long totalFileSize = response.Content.Headers.ContentLength ?? 0;
                        aiAdvisorPagePage.SyncProgressBarMaxValue(totalFileSize);

                        // 創建一個流，從Http响應中讀取流媒體數據
                        using (Stream netStream = await response.Content.ReadAsStreamAsync())
                        {
                            //把Net 流 數據寫入本地文件流
                            using (Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                            {
                                // 創建讀取緩衝區
                                byte[] buffer = new byte[8192];

                                //雙進度條計時
                                long progressBarValue = 0;

                                //開始下載
                                int bytesRead;
                                while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                                {
                                    // 寫入文件
                                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                                    // Cumulative byte count: ReadAsync can return fewer than 8192
                                    // bytes, so after reads of 8192 and 3000 bytes the page
                                    // receives 11192.
                                    progressBarValue += bytesRead;

                                    // 同步progressbar
                                    aiAdvisorPagePage.UpdateProgressBarUI(progressBarValue);
                                }
                            }
                        }
                    }
                }

                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + ex.ToString());
                // Removes a partly written file so that the next call does not mistake it for a
                // finished download.
                File.Delete(saveUrl);
            }
        }

        /// <summary>
        /// 解壓縮ZIP 到目前執行文件位置
        /// </summary>
        /// <returns></returns>
        private async Task ExtractZipAsync()
        {
            string setupPath;

            try
            {
                // 獲取應用程序文件夾路徑
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA");
                folderPath = Path.Combine(folderPath, "DisplayWidget Center");
                setupPath = Path.Combine(folderPath, zipFile);

                // Get Current Path
                currentDirectory = AppDomain.CurrentDomain.BaseDirectory;

                // Zip File is exits
                if (File.Exists(setupPath))
                {
                    //解壓縮吧
                    await Task.Run(() =>
                    {
                        try
                        {
                            ZipFile.ExtractToDirectory(setupPath, currentDirectory);

                            //刪除安裝包
                            File.Delete(setupPath);

                            return true;
                        }
                        catch (System.Exception ex)
                        {
                            Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
                            return false;
                        }

                    });
                }
            }

            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 刪除目前下載的那個ZIP檔案
        /// </summary>
        private void DeleteZipFile()
        {
            try
            {
                string folderPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRIVERIA"), "DisplayWidget Center"), "SmartVoiceControl.zip");

                if (File.Exists(folderPath))
                {
                    File.Delete(folderPath);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DeleteZipFile] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 用於刪除舊 SmartVoiceControl 資料夾
        /// </summary>
        private void DeleteSmartVoiceControlFolder()
        {
            try
            {
                // 獲取應用程序文件夾路徑
                currentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string folderPath = Path.Combine(currentDirectory, "SmartVoiceControl");

                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DeleteSmartVoiceControlFolder] Error: " + ex.ToString());
            }
        }
    }
}
