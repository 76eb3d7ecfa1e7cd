/*
 * Finds out whether a newer build is listed in a remote version.xml, then fetches, unpacks and
 * launches its setup. Call CheckXmlVersion first: it reads the running file version and fills
 * DUrl, ChinaDUrl and ZipUrl, and the download and existence checks depend on those fields.
 * DownloadDisplayWidgetCenter requires both DUrl and ChinaDUrl to respond. It then removes old
 * setup files, streams the zip from ZipUrl into a folder under LocalApplicationData while
 * ApplicationSettings shows progress, and extracts it in place. InstallDisplayWidgetCenter looks
 * for setup.exe in that same folder, validates it and starts it elevated. Every step logs and
 * swallows its own errors.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using DisplayWidgetCenter.Security;
using Serilog;

namespace DisplayWidgetCenter
{
    public class AppUpdate
    {
        ApplicationSettings applicationSettings;
        /// <summary>
        /// Static, so the result is shared by all instances; each check overwrites it, and a
        /// mismatched root leaves the value from an earlier call.
        /// </summary>
        public static bool HaveNewVersion = false;

        public string CurrentVersion;
        public string UpdateVersion;

        /// <summary>
        /// Filled only while CheckXmlVersion reads the XML; before that they are null and probing
        /// them returns false.
        /// </summary>
        private string DUrl;
        private string ChinaDUrl;
        private string ZipUrl;

        private string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/version.xml";

        private string versionCode;
        private string versionSize;
        private string versionNote;
        private string downloadUrl;
        private string versionLevel;

        /// <summary>
        /// The download is saved under this name, and ExtractZipAsync looks for the same name.
        /// </summary>
        private string zipFile = "DisplayWidgetCenter.zip";

        public AppUpdate(ApplicationSettings page)
        {
            this.applicationSettings = page;
        }

        /// <summary>
        /// 執行簡易比對版號的動作
        /// </summary>
        public bool CheckXmlVersion()
        {
            // Stays null unless versionName parses; once it is set, the Version comparison at the
            // end decides the result.
            Version version = null;

            try
            {
                string appVerion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                CurrentVersion = appVerion;

                string[] result = appVerion.Split('.');
                string appVersionString = null;
                if(result[0]!=null )
                {
                    appVersionString = result[0];
                }

                for (int i = 1; i < result.Length; i++)
                {
                    appVersionString += result[i];
                }

                int appVersion = Convert.ToInt32(appVersionString);
                Log.Information("[DisplayWidgetCenter::CheckXmlVersion] Current Version: "+CurrentVersion.ToString());
                Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] appVersion = " + appVersion.ToString());

                using (XmlTextReader reader = new XmlTextReader(xmlUrl))
                {
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    // With no resolver and DTDs ignored, the reader fetches only the document
                    // itself and resolves no external entities.
                    reader.XmlResolver = null;
                    reader.MoveToContent();

                    // Only a root named DisplayWidgetCenter is read; any other root is logged and
                    // HaveNewVersion is left as it was.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "DisplayWidgetCenter")
                    {
                        string elementName = "";
                        while (reader.Read())
                        {
                            // Each text node is assigned to the last element start seen, so a
                            // repeated element overwrites its earlier value.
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
                                            // A malformed versionName is logged and leaves version
                                            // null, so the versionCode result below stands.
                                            version = new Version(reader.Value);
                                            UpdateVersion = version.ToString();
                                            Log.Information("[DisplayWidgetCenter::CheckXmlVersion] versionName: " + version.ToString());
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Error parsing versionName: " + reader.Value + ", Error: " + e.Message);
                                        }
                                        break;

                                    case "versionCode":
                                        versionCode = reader.Value;
                                        Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] versionCode: " + versionCode.ToString());
                                        try
                                        {
                                            // Example: with appVersion 20115, a versionCode of
                                            // 20200 sets true. A non-numeric code is logged and
                                            // changes nothing.
                                            int checkCode = Convert.ToInt32(versionCode);
                                            if (checkCode > appVersion)
                                            {
                                                HaveNewVersion = true;
                                            }
                                            else
                                            {
                                                HaveNewVersion = false;
                                            }
                                        }
                                        catch(Exception e)
                                        {
                                            Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Error parsing versionCode: " + versionCode + ", Error: " + e.Message);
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

                                    // downloadLink and downloadLinkGlobal both fill DUrl, so
                                    // whichever comes later in the file wins.
                                    case "downloadLink":
                                        downloadUrl = reader.Value;
                                        DUrl = downloadUrl;
                                        Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadUrl: " + downloadUrl.ToString());
                                        break;

                                    case "downloadLinkGlobal":
                                        downloadUrl = reader.Value;
                                        DUrl = downloadUrl;
                                        Log.Debug("[DisplayWidgetCenter::CheckXmlVersion] downloadLinkGlobal: " + downloadUrl.ToString());
                                        break;

                                    // ChinaDUrl is only probed, never downloaded; it is the second
                                    // of the two addresses that must answer.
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
                            } // textNode
                        } // while

                        if (version != null)
                        {
                            HaveNewVersion = version > new Version(appVerion);
                        }
                    }
                    else
                    {
                        Log.Information("[DisplayWidgetCenter::CheckXmlVersion] NodeType & Name Not Match");
                    } // if(nodeType) else
                }
            }
            catch (Exception ex)
            {
                // Any network, XML or parse failure that reaches here reports no update.
                HaveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::CheckXmlVersion] Check Version Fail: " + ex.Message);
            }

            return HaveNewVersion;
        }

        /// <summary>
        /// 檢查http檔案是否存在
        /// </summary>
        public async Task<bool> IsCDNDisplayWidgetCenterExist()
        {
            try
            {
                // Only DUrl is probed; any failure inside the probe already becomes false.
                return await HttpFileExistAsync(DUrl);
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::IsCDNDisplayWidgetCenterExist] Error: "+ err.ToString());
                return false;
            }
        }

        /// <summary>
        /// 下載DisplayWidgetCenter檔案
        /// </summary>
        public async Task DownloadDisplayWidgetCenter()
        {
            try
            {
                //檢查是否可以下載Global zip
                bool httpBool = await HttpFileExistAsync(DUrl);
                //檢查是否可以下載China zip
                if (httpBool == true)
                {
                    // The same flag carries both probe results, so the download branch below runs
                    // only when DUrl and ChinaDUrl both answered.
                    httpBool = await HttpFileExistAsync(ChinaDUrl);
                }

                if (httpBool == true)
                {
                    // Old setup files go first because ZipFile.ExtractToDirectory throws on a file
                    // that already exists, so a leftover setup.exe or msi with the same name would
                    // stop extraction.
                    DeleteSetupFile();
                    // A failed download is logged inside this call; extraction is still attempted
                    // and returns early when no zip exists.
                    await CheckCurrentFileAndDownloadAsync(ZipUrl);
                    await ExtractZipAsync();
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DownloadDisplayWidgetCenter] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// 檢查http檔案是否存在
        /// </summary>
        /// <param name="http_file_url"></param>
        /// <returns></returns>
        private async Task<bool> HttpFileExistAsync(string http_file_url)
        {
            WebResponse response = null;
            try
            {
                // WebRequest throws on HTTP error statuses and on a null or malformed URL, and the
                // catch turns each of these into false; the finally closes any response so the
                // connection is released.
                response = await WebRequest.Create(http_file_url).GetResponseAsync();
                return response != null;
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::HttpFileExistAsync] Error: " + e.ToString());
                return false;
            }
            finally
            {
                response?.Close();
            }
        }

        /// <summary>
        /// 下載zip檔案
        /// </summary>
        /// <param name="http_file_url"></param>
        private async Task CheckCurrentFileAndDownloadAsync(string http_file_url)
        {
            try
            {
                //本機目前路徑 -> %LocalAppData%\BRIVERIA\DisplayWidget Center\DisplayWidgetCenter.zip
                string pCommonDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // The path is two fixed folder names under LocalApplicationData; ExtractZipAsync,
                // InstallDisplayWidgetCenter and DeleteSetupFile rebuild the same path, so the
                // folder name must match in all four methods.
                string myAppPath = System.IO.Path.Combine(pCommonDir, "BRIVERIA");
                myAppPath = System.IO.Path.Combine(myAppPath, "DisplayWidget Center");

                string download_file = System.IO.Path.Combine(myAppPath, zipFile);
                //檢查擺放路徑存不存在 -> 不存在的話建個資料夾
                if (!Directory.Exists(myAppPath))
                {
                    Directory.CreateDirectory(myAppPath);
                }

                await Task.Delay(50); //延遲一下
                //開始下載
                await DownloadHttpFileAsync(http_file_url, download_file);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::CheckCurrentFileAndDownloadAsync] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// 下載http檔案
        /// </summary>
        /// <param name="httpUrl"></param>
        /// <param name="saveUrl"></param>
        private async Task DownloadHttpFileAsync(string httpUrl, string saveUrl)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // 新增不快取的標頭
                    client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };
                    // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                    // rather than held in memory. EnsureSuccessStatusCode throws on a non-success
                    // status before the file is opened.
                    using (HttpResponseMessage response = await client.GetAsync(httpUrl, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();

                        // With no Content-Length header the progress maximum is 0.
                        long contentLength = response.Content.Headers.ContentLength ?? 0;

                        // 設定進度條最大值
                        applicationSettings.SyncProgressBarMaxValue(contentLength);

                        // FileMode.Create replaces any earlier zip of the same name; the 8192-byte
                        // async file buffer matches the read chunk.
                        using (Stream netStream = await response.Content.ReadAsStreamAsync())
                        using (Stream fileStream = new FileStream(saveUrl, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true))
                        {
                            byte[] buffer = new byte[8192];
                            int bytesRead;
                            long progressBarValue = 0;

                            while ((bytesRead = await netStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                            {
                                await fileStream.WriteAsync(buffer, 0, bytesRead);

                                // 進度條更動UIThread
                                progressBarValue += bytesRead;
                                // The value passed is the running byte total, for example 24576
                                // after three full chunks.
                                applicationSettings.UpdateProgressBarUI(progressBarValue);
                            }
                        }
                    }
                }
                Log.Information("[DisplayWidgetCenter::DownloadHttpFileAsync] Download done !!");
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFileAsync] Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 解壓縮zip檔案
        /// </summary>
        private async Task ExtractZipAsync()
        {
            try
            {
                //本機目前路徑 -> %LocalAppData%\BRIVERIA\DisplayWidget Center\DisplayWidgetCenter.zip
                string pCommonDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string myAppPath = System.IO.Path.Combine(pCommonDir, "BRIVERIA");
                myAppPath = System.IO.Path.Combine(myAppPath, "DisplayWidget Center");
                // This is the zip path, not setup.exe; nothing is extracted when no download was
                // saved.
                string setupPath = System.IO.Path.Combine(myAppPath, zipFile);

                //檢查設定檔是否存在
                if (!File.Exists(setupPath))
                {
                    return;
                }

                //封裝到 Task 中並等待執行
                await Task.Run(() =>
                {
                    try
                    {
                        // 解壓縮文件到指定路徑
                        System.IO.Compression.ZipFile.ExtractToDirectory(setupPath, myAppPath);

                        // 刪除 ZIP 文件
                        File.Delete(setupPath);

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

        public void InstallDisplayWidgetCenter()
        {
            try
            {
                string pCommonDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string myAppPath = System.IO.Path.Combine(pCommonDir, "BRIVERIA");
                myAppPath = System.IO.Path.Combine(myAppPath, "DisplayWidget Center");
                // setup.exe is expected in the folder the zip was extracted into; if it is
                // missing, the method returns without doing anything.
                string setupPath = System.IO.Path.Combine(myAppPath, "setup.exe");

                if (!File.Exists(setupPath))
                {
                    return;
                }

                // The exclusive lock is held from validation until after Process.Start and
                // released when the using block ends.
                using (ExecutableCertificateValidator.LockForExclusiveAccess(setupPath))
                {
                    // Any result other than Success is logged as a warning and the setup is not
                    // started.
                    var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(setupPath, out _);
                    if (validationResult != ExecutableValidationResult.Success)
                    {
                        Log.Warning("[DisplayWidgetCenter::InstallDisplayWidgetCenter] Blocked launch of '" + setupPath + "': " + validationResult);
                        return;
                    }

                    Process processInstall = new Process()
                    {
                        StartInfo = new ProcessStartInfo
                        {
                            FileName = setupPath,
                            UseShellExecute = true,
                            Verb = "runas",
                        }
                    };

                    // UseShellExecute with the runas verb makes Windows ask for elevation;
                    // declining makes Start throw, and the catch logs it.
                    processInstall.Start();
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ExtractZipAsync] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Removes only setup.exe and the msi from the download folder; a File.Delete exception is
        /// not caught here and reaches the caller, which in DownloadDisplayWidgetCenter logs it.
        /// </summary>
        public void DeleteSetupFile()
        {
            string pCommonDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string myAppPath = System.IO.Path.Combine(pCommonDir, "BRIVERIA");
            myAppPath = System.IO.Path.Combine(myAppPath, "DisplayWidget Center");
            string removeSetup = System.IO.Path.Combine(myAppPath, "setup.exe");

            if (File.Exists(removeSetup))
            {
                File.Delete(removeSetup);
            }

            // The same variable is reused for the second installer name.
            removeSetup = System.IO.Path.Combine(myAppPath, "DisplayWidgetCenterSetup.msi");
            if (File.Exists(removeSetup))
            {
                File.Delete(removeSetup);
            }
        }
    }
}
