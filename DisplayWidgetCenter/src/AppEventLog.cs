/*
 * Records usage events in two ways. AppEvent.SendCountEvent filters an event by its type and name,
 * stamps it with a period string and the assembly file version, and hands it to a thread-pool
 * worker. The worker serializes the event to a one-element JSON array, posts it to a remote
 * endpoint and appends a comma-separated line to a local file. AppEventLocalWriter owns that file,
 * AppEventLogs.log, in the folder held by the static AppEventlogPath, and moves it into an
 * ArchivedAppEvent subfolder once it passes 50 MB. SetEventlogPath has to run before events are
 * written, since the writer reads that static path.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net;
using System.Diagnostics;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel.Design;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Appends event lines to AppEventLogs.log and keeps the folder of rolled copies bounded; the
    /// file name is fixed and only the folder varies.
    /// </summary>
    public class AppEventLocalWriter
    {
        /// <summary>
        /// Creates an empty AppEventLogs.log if none exists, and Close releases the handle at once
        /// so later appends can open it. If the folder itself is missing, File.Create throws and
        /// the error is only logged, so during SetEventlogPath it is LogCreateAndRolling that
        /// creates the folder, and the first append that creates the file.
        /// </summary>
        public static void CheckCreateFile(string _logFilePath)
        {
            string temp = System.IO.Path.Combine(_logFilePath, "AppEventLogs.log");
            if (!File.Exists(temp))
            {
                try
                { File.Create(temp).Close();}
                catch (Exception e)
                { Serilog.Log.Error("[DisplayWidgetCenter::WriteLog] Error: " + e.ToString()); }

            }
        }
        /// <summary>
        /// Writes one line in the order version, type, name, the three labels, the period string
        /// and the count, such as appversion,type,name,label_1,label_2,label_3,yyyyMM,1 for a
        /// monthly single event.
        /// </summary>
        public  void WriteEventToLog(string appname , string appversion ,string type, string name, string label_1, string label_2, string label_3, string senddatetime, string count)
        {
            string sLogFormat = appversion + ","  + type + "," + name + "," + label_1 + "," + label_2 + "," + label_3 + "," + senddatetime + "," + count;
            // Uses the static folder rather than a parameter, so SetEventlogPath must have set it;
            // with the empty default, Path.Combine yields a bare file name resolved against the
            // current directory.
            WriteLog(sLogFormat, AppEventlogPath);
        }
        /// <summary>
        /// Opens the file in append mode for each line and disposes the writer at once, so nothing
        /// stays open between events. Any I/O failure, such as a locked file, is logged and that
        /// line is dropped.
        /// </summary>
        private void WriteLog(string logMessage, string _logFilePath)
        {
            string tempLogName = "AppEventLogs.log";
            string tempFilePath = System.IO.Path.Combine(_logFilePath, tempLogName);
            try
            {
                using (StreamWriter sw = new StreamWriter(tempFilePath, true))
                {
                    sw.WriteLine(logMessage);
                }
            }
            catch (Exception e)
            { Serilog.Log.Error("[DisplayWidgetCenter::WriteLog] Error: " + e.ToString()); }
            
        }
        /// <summary>
        /// Folder for AppEventLogs.log, shared by every writer instance and set by
        /// AppEvent.SetEventlogPath.
        /// </summary>
        public static string AppEventlogPath = "";
        /// <summary>
        /// Rolls the log once it passes 50 MB. The live file is moved, not copied, into
        /// ArchivedAppEvent under a timestamped name, and the next append starts a new file. When
        /// the log does not exist, it only makes sure the folder exists.
        /// </summary>
        public static void LogCreateAndRolling(string logPath)
        {
            try
            {
                string filePath = Path.Combine(logPath, "AppEventLogs.log");
                string archiveFolderPath = Path.Combine(logPath, "ArchivedAppEvent");

                if (File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // Decimal division keeps fractions, so 52,428,800 bytes gives exactly 50 and
                    // is not rolled, while one byte more gives a value above 50 and is.
                    decimal fileSizeInMegabytes = fileInfo.Length / (1024.0m * 1024.0m);

                    if (fileSizeInMegabytes > 50)
                    {
                        // A newly created archive folder is empty, so pruning is skipped on this
                        // branch.
                        if (!Directory.Exists(archiveFolderPath))
                        {
                            Directory.CreateDirectory(archiveFolderPath);
                        }
                        else
                        {
                            DirectoryInfo archiveDirectoryInfo = new DirectoryInfo(archiveFolderPath);
                            FileInfo[] files = archiveDirectoryInfo.GetFiles();
                            // At most one file is deleted per roll. With ten archives the lowest
                            // name goes and the moved log makes ten again; with twelve, one goes
                            // and the count stays at twelve.
                            if(files.Length >= 10)
                            {
                                // Archive names embed yyyyMMdd_HHmmss, so for files made by this
                                // method ascending name order is oldest first.
                                FileInfo earliestFile = files.OrderBy(f => f.Name).FirstOrDefault();
                                if (earliestFile != null)
                                {
                                    try { earliestFile.Delete(); }
                                    catch (Exception ex)
                                    { Serilog.Log.Error("[DisplayWidgetCenter::LogCreateAndRolling] Error: " + ex.ToString()); }

                                }
                            }
                        }
                        // Two rolls within the same second produce the same name; File.Move then
                        // throws into the outer catch and the live file stays where it is.
                        string archiveName = "AppEventLogs_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";
                        string archivePath = System.IO.Path.Combine(archiveFolderPath, archiveName);
                        File.Move(filePath, archivePath);
                        Serilog.Log.Debug("[DisplayWidgetCenter::LogCreateAndRolling] Log File over 5MB, delete old one and rename, move: " + archivePath);
                    }
                }
                else
                {
                    // CreateDirectory does nothing when the folder already exists; the log file
                    // itself is left for the first append to create.
                    Directory.CreateDirectory(logPath);
                }
            }
            catch (Exception e) { Log.Error("[DisplayWidgetCenter::LogCreateAndRolling] Error: " + e.ToString()); }
        }

    }


    /// <summary>
    /// Payload used when the count is above one; the lowercase property names become the JSON field
    /// names, since the serializer options set no naming policy.
    /// </summary>
    public class AppInfo
    {
        public string app_name { get; set; }
        public string app_version { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string label_1 { get; set; }
        public string label_2 { get; set; }
        public string label_3 { get; set; }
        public string datetime { get; set; }
        public int count { get; set; }
    }

    /// <summary>
    /// Same fields as AppInfo but without count, so single events are sent with no count field at
    /// all.
    /// </summary>
    public class AppInfoSimple
    {
        public string app_name { get; set; }
        public string app_version { get; set; }
        public string type { get; set; }
        public string name { get; set; }
        public string label_1 { get; set; }
        public string label_2 { get; set; }
        public string label_3 { get; set; }
        public string datetime { get; set; }
    }

    /// <summary>
    /// Builds and sends one event per SendCountEvent call; the send fields carry the event from the
    /// calling thread to the worker.
    /// </summary>
    public class AppEvent
    {
        private static readonly string ServerUrl = "https://app-event-record.example/api/app_event";
        /// <summary>
        /// Sent as the code query parameter of the upload URL and kept out of the debug log.
        /// </summary>
        private static readonly string ServerKey = "YOUR_FUNCTION_KEY";
        private string appName = "DWC_W";
        /// <summary>
        /// Empty means the version has not been read yet; SendCountEvent fills it once per
        /// instance.
        /// </summary>
        private string appVersion = "";
        private string sendType = "";
        private string sendName = "";
        private string sendLabel_1 = "";
        private string sendLabel_2 = "";
        private string sendLabel_3 = "";
        private string sendDatetime = "";
        private int sendCount = 1;
        private AppEventLocalWriter appEventLocalWriter = new AppEventLocalWriter();
        /// <summary>
        /// Global switch read by the worker. While it is false, events are still built and logged
        /// at debug level, but they are neither uploaded nor written to the local file.
        /// </summary>
        public static bool IsSendEventEnable = false;

        /// <summary>
        /// Returns true to skip an event, comparing without regard to case. Type none with name m1
        /// is always sent. Any other type is sent only if it is one of the six listed, so Gaming
        /// passes, while none with another name, or an unlisted type, is dropped.
        /// </summary>
        private bool IsByPassEventUpload(string type, string name)
        {
            if (type.ToLower() == "none" && name.ToLower() == "m1")
            { return false; }
            if (type.ToLower() != "app_installer" && type.ToLower() != "gaming" && type.ToLower() != "mainstream" && 
                type.ToLower() != "portable" && type.ToLower() != "proart" && type.ToLower() != "lightbar")
            { return true; }
            return false;
        }
        /// <summary>
        /// Order matters: the static path is set first so every later write targets it, then the
        /// file is created if possible, then an oversize log is rolled or a missing folder created.
        /// </summary>
        public static void SetEventlogPath(string path)
        {
            AppEventLocalWriter.AppEventlogPath = path;
            AppEventLocalWriter.CheckCreateFile(path);
            AppEventLocalWriter.LogCreateAndRolling(path);
        }
        /// <summary>
        /// Drops the event silently when no network interface reports as available or when the type
        /// and name filter rejects it. Otherwise it copies the arguments into instance fields and
        /// queues a thread-pool worker, so it returns before any serialization or network I/O. The
        /// worker reads those fields when it runs, so if a later call on the same instance sets
        /// them first, the worker sends the later values.
        /// </summary>
        public void SendCountEvent(DateType datetype,string type, string name, string label_1, string label_2, string label_3, int addCount)
        {
            if (!CheckInternet())
            { return; }

            if(IsByPassEventUpload(type,name))
                return;

            sendType = type;
            sendName = name;
            sendLabel_1 = label_1;
            sendLabel_2 = label_2;
            sendLabel_3 = label_3;
            sendCount = addCount;

            // The period string depends on datetype, for example yyyyMM for Month; see
            // GetCurrentDate.
            sendDatetime = GetCurrentDate(datetype);

            if(appVersion == "")
            {
                appVersion = GetAppVersion();
                Log.Debug("[DisplayWidgetCenter::SendCountEvent] FirstTime get App Version: " + appVersion);
            }

            System.Threading.ThreadPool.QueueUserWorkItem(state => MThreadSendEvent());
        }
        /// <summary>
        /// A count above one selects the AppInfo shape with count; one or less selects
        /// AppInfoSimple. For example, addCount 3 sends count 3, while addCount 1 sends no count
        /// field. Either way the body is an indented JSON array holding one object.
        /// </summary>
        private void MThreadSendEvent()
        {
            string eventInfo = "";
            if (sendCount > 1)
            {
                var newInfo = new List<AppInfo>
                {
		            new AppInfo
		            {app_name = appName, app_version = appVersion, type= sendType, name = sendName, label_1 = sendLabel_1,
                        label_2 = sendLabel_2, label_3 = sendLabel_3, datetime = sendDatetime ,count = sendCount},
	            };
                eventInfo = JsonSerializer.Serialize(newInfo, new JsonSerializerOptions { WriteIndented = true });
            }
            else
            {
                var newInfo = new List<AppInfoSimple>
                {
		            new AppInfoSimple
		            {app_name = appName, app_version = appVersion, type= sendType, name = sendName, label_1 = sendLabel_1,
                        label_2 = sendLabel_2, label_3 = sendLabel_3, datetime = sendDatetime },
	            };
                eventInfo = JsonSerializer.Serialize(newInfo, new JsonSerializerOptions { WriteIndented = true });
            }


            Log.Debug("[DisplayWidgetCenter::MThreadSendEvent] json: " + eventInfo);

            if (IsSendEventEnable)
            {
                // The upload result is ignored: the local line is written whether or not the post
                // succeeded, as long as the upload returns rather than throws.
                UpdateAppEventToAzureDB(eventInfo);
                appEventLocalWriter.WriteEventToLog(appName, appVersion, sendType, sendName, sendLabel_1, sendLabel_2, sendLabel_3, sendDatetime, sendCount.ToString());
            }
        }



        /// <summary>
        /// Formats the current local time as a period key with invariant digits. Year gives yyyy,
        /// Month yyyyMM, and Day or any other value yyyyMMdd. Week gives the year, a W and an
        /// unpadded week number, such as yyyyW1 for the first week.
        /// </summary>
        private string GetCurrentDate(DateType type)
        {
            string result = "";
            switch (type)
            {
                case DateType.Year:
                    result = System.DateTime.Now.ToString("yyyy", CultureInfo.InvariantCulture);
                    break;
                case DateType.Month:
                    result = System.DateTime.Now.ToString("yyyyMM", CultureInfo.InvariantCulture);
                    break;
                case DateType.Week:
                    result = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    DateTime tempDatetime ;
                    // The date string is parsed back to get a midnight DateTime for the week
                    // calculation; if parsing fails, the plain yyyyMMdd string is returned
                    // instead.
                    if (DateTime.TryParseExact(result, "yyyyMMdd", null, DateTimeStyles.None, out tempDatetime))
                    {
                        result = string.Format("{0:yyyy}W{1}", tempDatetime, GetWeekNumber(tempDatetime));
                    }
                    else
                    { Log.Debug("[DisplayWidgetCenter::GetCurrentDate] tempDatetime Error"); }
                    break;
                case DateType.Day:
                    result = System.DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    break;
                default:
                    result = System.DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Week 1 is the week that holds the first day of the year, and weeks start on Sunday, so
        /// the number can go above 52. The calendar comes from the current culture, not the
        /// invariant one.
        /// </summary>
        private static int GetWeekNumber(DateTime date)
        {
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(
                date,
                CalendarWeekRule.FirstDay,
                DayOfWeek.Sunday);
        }
        /// <summary>
        /// Reads the file version resource of the assembly that contains this code, which can
        /// differ from its assembly version.
        /// </summary>
        private string GetAppVersion()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
            return fvi.FileVersion;
        }
        /// <summary>
        /// Reports only whether some network interface is up; it does not test whether the endpoint
        /// can be reached.
        /// </summary>
        private bool CheckInternet()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
        /// <summary>
        /// Posts the JSON as UTF-8, with the key appended as the code query parameter.
        /// ContentLength uses the byte count, which exceeds the character count for non-ASCII text,
        /// and the response body is read and discarded. On a WebException with a server response,
        /// the status and body are logged at debug level; with no response, nothing is logged. It
        /// returns true whenever it returns, and it does not catch other exception types.
        /// </summary>
        private bool UpdateAppEventToAzureDB(string json)
        {
            try
            {
                var url = string.Format("{0}?code={1}",
                        ServerUrl,
                        ServerKey);
                Log.Debug("[DisplayWidgetCenter::UpdateAppEventToAzureDB] url: " + ServerUrl);
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);

                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json; charset=UTF-8";
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentLength = bytes.Length;

                // Get the stream for writing the request body
                using (var requestStream = httpWebRequest.GetRequestStream())
                {
                    // Write the byte array to the stream
                    requestStream.Write(bytes, 0, bytes.Length);
                    requestStream.Close();
                }
                var response = httpWebRequest.GetResponse();
                var responseStream = response.GetResponseStream();

                if (responseStream != null)
                {
                    using (StreamReader streamReader = new StreamReader(responseStream))
                    {
                        string result = streamReader.ReadToEnd();
                    }
                }
            }
            catch (System.Net.WebException e)
            {
                HttpWebResponse errorResponse = e.Response as HttpWebResponse;
                if (errorResponse != null)
                {
                    Log.Debug("[DisplayWidgetCenter::UpdateAppEventToAzureDB] HTTP StatusCode: " + errorResponse.StatusCode.ToString());

                    using (StreamReader reader = new StreamReader(errorResponse.GetResponseStream()))
                    {
                        string errorText = reader.ReadToEnd();
                        Log.Debug("[DisplayWidgetCenter::UpdateAppEventToAzureDB] HTTP Error: " + errorText.ToString());

                    }
                }
            }
            return true;
        }



    }
}
