/*
 * Checks a remote XML manifest for a newer release, downloads the matching installer, and for the
 * exe route validates and starts it. CheckXmlVersion fills the version and link fields. A caller
 * then passes a link to DownloadSetupForMsi or DownloadSetupForExe, which clears the old file and
 * hands off to DownloadHttpFile. DownloadHttpFile copies the response on a thread-pool thread and
 * moves UpdateStatus forward through the progress setters. When the exe copy finishes, ExtractApp
 * validates and starts it, and the status field is the only completion signal shown here.
 */
using DisplayWidgetCenter.Security;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Cache;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace DisplayWidgetCenter
{
    public class AppUpdate
    {
        /// <summary>
        /// The manifest is fetched straight from this address by XmlTextReader every time
        /// CheckXmlVersion runs.
        /// </summary>
        private string xmlUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/version.xml";

        /// <summary>
        /// Numeric values match the codes documented on UpdateStatus, which stores them as uint
        /// casts.
        /// </summary>
        public enum UpdateStep
        {
            Initial = 0,
            MsiDownloadReady = 1,
            MsiDownloadDone = 2,
            ExeDownloadReady = 3,
            ExeDownloadDone = 4,
            ExeExecuteReady = 5,
            ExeExecuteDone = 6,
        }

        public uint UpdateStatus; // 0:初始值(initial), 1:Msi即將更新(readyUpdateMsi), 2:Msi更新完成(doneUpdateMsi), 3:Exe即將更新(readyUpdateExe), 4:Exe更新完成(doneUpdateExe), 5:Exe正在解壓縮(readyExtract), 6:解壓完成(doneExtract)

        /// <summary>
        /// Set from whichever of downloadLink or downloadLinkGlobal appears later in the manifest.
        /// </summary>
        public string DUrl;
        public string ChinaDUrl;

        public string CurrentVersion;
        public string UpdateVersion;
        /// <summary>
        /// Written by both DownloadSetup methods and read later by ExtractApp, so it reflects the
        /// most recent download call.
        /// </summary>
        private string currentDirectory;
        private string zipFile;
        private string exeFile;
        private string versionCode;
        private string versionSize;
        private string versionNote;
        private string downloadUrl;
        private string versionLevel;
        /// <summary>
        /// Kept as a field, so a manifest whose root does not match leaves the result from the
        /// previous call in place.
        /// </summary>
        private bool haveNewVersion;

        /// <summary>
        /// Returns true when the manifest advertises a newer version. Any exception, such as a
        /// network, XML, version or number-format error, is caught and yields false. Fields parsed
        /// before the failure keep their new values.
        /// </summary>
        public bool CheckXmlVersion()
        {
            System.Version xmlVersion = null;
            XmlTextReader rssReader = null;

            try
            {
                // Reads the file version of the running assembly. If it is null, the Split below
                // throws and the catch returns false.
                var appVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                CurrentVersion = appVersion;
                var versionSplit = appVersion.Split('.');
                String versionSplitString = null;
                if (versionSplit[0] != null)  versionSplitString = versionSplit[0];
                for (int i = 1; i < versionSplit.Length; i++)
                {
                    versionSplitString += versionSplit[i];
                }
                int appVersionInt = Convert.ToInt32(versionSplitString);

                string NowNodeName;
                Log.Debug("[DisplayWidgetCenter::CheckVersion] appVersion = " + appVersionInt);
                // Constructing the reader with a URL makes it download the manifest itself; the
                // content is read as the loop below advances.
                rssReader = new XmlTextReader(xmlUrl);
                rssReader.DtdProcessing = DtdProcessing.Ignore;

                //move content
                rssReader.MoveToContent();
                // MoveToContent has skipped any declaration, so only a root element named
                // DisplayWidgetCenter is accepted.
                NowNodeName = "";
                if (rssReader.NodeType == XmlNodeType.Element && rssReader.Name == "DisplayWidgetCenter")
                {
                    while (rssReader.Read())
                    {
                        // Remembers the latest element name so the next text node is assigned to
                        // that field; text in unknown elements is ignored.
                        if (rssReader.NodeType == XmlNodeType.Element) NowNodeName = rssReader.Name;
                        else if (rssReader.NodeType == XmlNodeType.Text && rssReader.HasValue)
                        {
                            switch (NowNodeName)
                            {
                                case "versionName":
                                    xmlVersion = new System.Version(rssReader.Value);
                                    UpdateVersion = xmlVersion.ToString();
                                    Log.Information("[DisplayWidgetCenter::CheckVersion] versionName: " + xmlVersion.ToString());
                                    break;
                                case "versionCode":
                                    versionCode = rssReader.Value;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] versionCode: " + versionCode.ToString());
                                    // This integer comparison only holds if no version element
                                    // follows; the versionName check after the loop replaces it
                                    // whenever versionName was present.
                                    if (Convert.ToInt32(versionCode) > appVersionInt) haveNewVersion = true;
                                    else haveNewVersion = false;
                                    break;
                                case "versionNote":
                                    versionNote = rssReader.Value;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] versionNote: " + versionNote);
                                    break;

                                case "sizeBytes":
                                    versionSize = rssReader.Value;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] sizeBytes: " + versionSize.ToString());
                                    break;

                                case "downloadLink":
                                    downloadUrl = rssReader.Value;
                                    DUrl = downloadUrl;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] downloadUrl: " + downloadUrl.ToString());
                                    break;

                                case "downloadLinkGlobal":
                                    downloadUrl = rssReader.Value;
                                    DUrl = downloadUrl;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] downloadLinkGlobal: " + downloadUrl.ToString());
                                    break;

                                case "downloadLinkChina":
                                    // downloadUrl ends up holding whichever of the three links
                                    // came last, while DUrl and ChinaDUrl keep their own.
                                    downloadUrl = rssReader.Value;
                                    ChinaDUrl = downloadUrl;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] downloadLinkChina: " + downloadUrl.ToString());
                                    break;
                                case "updateLevel":
                                    versionLevel = rssReader.Value;
                                    Log.Debug("[DisplayWidgetCenter::CheckVersion] versionContent: " + versionLevel);
                                    break;
                            }
                        }
                    }
                    if (xmlVersion != null) haveNewVersion = xmlVersion > new System.Version(appVersion);
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::CheckVersion] NodeType & Name Not Match");
                }
            }
            catch
            {
                haveNewVersion = false;
                Log.Error("[DisplayWidgetCenter::CheckVersion] Check Version Fail");
            }
            return haveNewVersion;
        }

        /// <summary>
        /// Any response counts as present. For HTTP, WebRequest throws on error status codes such
        /// as 404, so those return false.
        /// </summary>
        public Boolean HttpFileExist(String http_file_url)
        {
            WebResponse response = null;
            Boolean result = false;

            try
            {
                response = WebRequest.Create(http_file_url).GetResponse();
                result = response != null;
            }
            catch
            {
                result = false;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }

            return result;
        }

        /// <summary>
        /// Sets status 1 before the download starts. Status 2 is only reached later, from the
        /// background copy through SetMsiProgress.
        /// </summary>
        public void DownloadSetupForMsi(String http_file_url)
        {
            try
            {
                UpdateStatus = (uint)UpdateStep.MsiDownloadReady;
                currentDirectory = Directory.GetCurrentDirectory();
                zipFile = System.IO.Path.Combine(currentDirectory, "DisplayWidgetCenterSetup.msi");
                // Removing the earlier installer first means a failed request leaves no stale file
                // under this name.
                if (File.Exists(zipFile))
                    File.Delete(zipFile);
                DownloadHttpFile(http_file_url, zipFile);
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::DownloadSetup] DownloadSetup Fail");
            }
        }

        /// <summary>
        /// Same flow as the msi path but targets setup.exe. A finished copy here leads on to
        /// ExtractApp.
        /// </summary>
        public void DownloadSetupForExe(String http_file_url)
        {
            try
            {
                UpdateStatus = (uint)UpdateStep.ExeDownloadReady;
                currentDirectory = Directory.GetCurrentDirectory();
                exeFile = System.IO.Path.Combine(currentDirectory, "setup.exe");
                if (File.Exists(exeFile))
                {
                    File.Delete(exeFile);
                }
                DownloadHttpFile(http_file_url, exeFile);
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::DownloadSetup] DownloadSetup Fail");
            }
        }

        /// <summary>
        /// Returns as soon as the response headers arrive; the body is copied on a pool thread. The
        /// response is captured by the lambda, so it must stay open until that thread reads it.
        /// </summary>
        public void DownloadHttpFile(String http_url, String save_url)
        {
            WebResponse response;
            double totalLength;
            try
            {
                response = null;
                // Sets a process-wide default, then overrides this request with NoCacheNoStore so
                // the installer is always taken from the server.
                HttpWebRequest.DefaultCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Default);
                WebRequest webRequest = WebRequest.Create(http_url);
                HttpRequestCachePolicy noCachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                webRequest.CachePolicy = noCachePolicy;
                response = webRequest.GetResponse();

                if (response == null)
                    return;

                // ContentLength is -1 when the server omits it. Progress then never reaches 100
                // and the status stays at its Ready value.
                totalLength = response.ContentLength;
                // 執行緒方法
                if (save_url.Contains("DisplayWidgetCenterSetup"))
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        try
                        {
                            Stream stream = response.GetResponseStream();
                            Stream fileStream = new FileStream(save_url, FileMode.Create);
                            byte[] bArr = new byte[1024];
                            long downloadSize = 0;
                            // Copies in 1 KB chunks and reports the running total after each
                            // write.
                            int size = stream.Read(bArr, 0, (int)bArr.Length);
                            while (size > 0)
                            {
                                fileStream.Write(bArr, 0, size);
                                downloadSize += size;
                                SetMsiProgress(downloadSize, totalLength);
                                size = stream.Read(bArr, 0, (int)bArr.Length);
                            }
                            stream.Close();
                            fileStream.Close();
                        }
                        catch (Exception e)
                        {
                            Log.Error("[DisplayWidgetCenter::DownloadHttpFile] DownloadHttpFile Fail" + e.ToString());
                        }
                    }, null);
                }
                else if (save_url.Contains("setup"))
                {
                    ThreadPool.QueueUserWorkItem(obj =>
                    {
                        try
                        {
                            Stream stream = response.GetResponseStream();
                            Stream fileStream = new FileStream(save_url, FileMode.Create);
                            byte[] bArr = new byte[1024];
                            long downloadSize = 0;
                            int size = stream.Read(bArr, 0, (int)bArr.Length);
                            while (size > 0)
                            {
                                fileStream.Write(bArr, 0, size);
                                downloadSize += size;
                                SetExeProgress(downloadSize, totalLength);
                                size = stream.Read(bArr, 0, (int)bArr.Length);
                            }
                            stream.Close();
                            fileStream.Close();
                            // Launching depends on SetExeProgress having already set status 4
                            // during the final chunk, before this check runs.
                            if (UpdateStatus == (uint)UpdateStep.ExeDownloadDone)
                                ExtractApp();
                        }
                        catch (Exception e)
                        {
                            Log.Error("[DisplayWidgetCenter::DownloadHttpFile] DownloadHttpFile Fail" + e.ToString());
                        }
                    }, null);
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::DownloadHttpFile] DownloadHttpFile Fail");
            }
        }

        // 設定progressBar進度方法
        public void SetMsiProgress(double value, double maxValue)
        {
            try
            {
                // Truncation means only a complete download reaches 100. For example, 1023 of 1024
                // bytes gives 99.9, which becomes 99. These are doubles, so a zero total does not
                // throw.
                if ((int)((value / maxValue * 100)) == 100)
                {
                    UpdateStatus = (uint)UpdateStep.MsiDownloadDone;
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetProgressBar] SetProgressBar Fail");
            }
        }

        public void SetExeProgress(double value, double maxValue)
        {
            try
            {
                // Uses the same 100 percent test as SetMsiProgress but sets status 4, which
                // DownloadHttpFile checks before calling ExtractApp.
                if ((int)((value / maxValue * 100)) == 100)
                {
                    UpdateStatus = (uint)UpdateStep.ExeDownloadDone;
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::SetProgressBar] SetProgressBarExe Fail");
            }
        }

        /// <summary>
        /// Runs as async void from the pool thread, so every failure is caught and logged here
        /// rather than returned. Status 6 is only set once setup.exe has been started.
        /// </summary>
        private async void ExtractApp()
        {
            string extractPath = null;
            try
            {
                UpdateStatus = (uint)UpdateStep.ExeExecuteReady;
                Log.Information("[DisplayWidgetCenter::ExtractApp] Start to ExtractZip");
                bool ret = await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // Points at the directory stored by the last DownloadSetup call, which is
                        // where setup.exe was saved.
                        extractPath = currentDirectory;
                        Log.Information("[DisplayWidgetCenter::ExtractApp] Extract Done");
                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractApp] Update Fail" + e.ToString());
                        return false;
                    }
                });
                if (ret)
                {
                    try
                    {
                        string setupPath = System.IO.Path.Combine(extractPath, "setup.exe");
                        // Validation and Process.Start both run inside the same lock scope, so the
                        // check and the launch happen under one hold on the file.
                        using (ExecutableCertificateValidator.LockForExclusiveAccess(setupPath))
                        {
                            var validationResult = ExecutableCertificateValidator.ValidateBriveriaExecutable(setupPath, out _);
                            // Any result other than Success stops here, leaving UpdateStatus at 5
                            // and the file on disk.
                            if (validationResult != ExecutableValidationResult.Success)
                            {
                                Log.Warning("[DisplayWidgetCenter::ExtractApp] Blocked launch of '" + setupPath + "': " + validationResult);
                                return;
                            }

                            Process.Start(setupPath);
                            Log.Information("[DisplayWidgetCenter::ExtractApp] Execute Setup File Done");
                            UpdateStatus = (uint)UpdateStep.ExeExecuteDone;
                        }
                    }
                    catch
                    {
                        Log.Error("[DisplayWidgetCenter::ExtractApp] Execute & Setup File Fail");
                    }
                }
                else
                {
                    Log.Information("[DisplayWidgetCenter::ExtractApp] Extract Fail!");
                }
            }
            catch
            {
                Log.Error("[DisplayWidgetCenter::ExtractApp] Crash!");
            }
        }

        /// <summary>
        /// Uses the current directory at call time rather than the stored field, and removes both
        /// installer names if they exist.
        /// </summary>
        public void DeleteSetupFile()
        {
            String dir = Directory.GetCurrentDirectory();
            String setFile = System.IO.Path.Combine(dir, "setup.exe");
            if (File.Exists(setFile))
                File.Delete(setFile);

            setFile = System.IO.Path.Combine(dir, "DisplayWidgetCenterSetup.msi");
            if (File.Exists(setFile))
                File.Delete(setFile);
        }
    }
}
