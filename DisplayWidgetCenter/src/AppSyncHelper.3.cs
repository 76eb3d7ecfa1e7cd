/*
 * Persists two ten-slot lists of app assignments as JSON in a UserConfig folder under the working
 * directory, one for the display set and one for the light bar set, and downloads a remote game
 * list into a static field. It also builds the list of launchable apps the user can pick from:
 * Start Menu shortcuts from the all-users and roaming folders plus packaged apps registered for
 * the current user, which are then filtered, de-duplicated, sorted and numbered. The load methods
 * create a default file when none exists and rebuild it when it holds the JSON literal null.
 * Shortcut scanning passes each resolved target through the instance field targetExEPath, so
 * IsAppShortcutToExe must run before the description and icon helpers read it.
 */
using DisplayWidgetCenter;
using IWshRuntimeLibrary;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Xml;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Management.Deployment;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Instances serve as the persisted slot records, and System.Text.Json writes only their public
    /// properties. The instance methods build AppItem pick lists using the private scanning state
    /// declared below.
    /// </summary>
    public class AppSyncHelper
    {

        //非從CDN獲得
        public int AppSetID { get; set; }
        /// <summary>
        /// These slot fields are stored in both JSON files, and the default slots leave them empty
        /// with SplendidGroup.None.
        /// </summary>
        public string AppName { get; set; }
        public SplendidGroup ModeName { get; set; }
        public string AppExeName { get; set; }
        public string AppExePath { get; set; }
        /// <summary>
        /// Holds the target path of the shortcut being examined. IsAppShortcutToExe and one special
        /// case in GetAppShortcuts write it, and the description and icon helpers and the new
        /// AppItem read it, so its value only holds right after IsAppShortcutToExe returns true.
        /// </summary>
        private string targetExEPath = "";
        /// <summary>
        /// Collects every shortcut item accepted during one GetAllAppShortcutData call, across all
        /// recursion levels and both Start Menu roots. GetAppShortcuts checks new items against it
        /// to skip or rename duplicates.
        /// </summary>
        private List<AppItem> tempAppList = new List<AppItem>();  

        /// <summary>
        /// System.Text.Json uses this parameterless constructor when deserializing, then fills the
        /// properties from the JSON.
        /// </summary>
        public AppSyncHelper()
        {

        }
        /// <summary>
        /// Builds the default slots by copying the arguments unchanged into the properties.
        /// </summary>
        public AppSyncHelper(int appSetID, string appName, SplendidGroup modeName, string appExeName, string appExePath)
        {
            AppSetID = appSetID;
            AppName = appName;
            ModeName = modeName;
            AppExeName = appExeName; 
            AppExePath = appExePath;
        }

        /// <summary>
        /// The path is resolved from the process working directory, not the executable folder, so
        /// starting from another directory gives another file. The folder is created on demand, but
        /// the file is not.
        /// </summary>
        private static string GetAppSyncFilePath()
        {
            // 在檔案系統中創建一個儲存配置的目錄
            string configDirectory = Path.Combine(Directory.GetCurrentDirectory(), "UserConfig");
            string appSyncFilePath = Path.Combine(configDirectory, "DisplayAppSync.json");
            if (!Directory.Exists(configDirectory))
            {
                Directory.CreateDirectory(configDirectory);
            }
            return appSyncFilePath;
        }

        /// <summary>
        /// Writes ten empty slots numbered 1 to 10 and sets the first-time flag. LoadAppSync
        /// ignores the returned list and re-reads the file. A failed save is only logged, so the
        /// read that follows in LoadAppSync throws and is caught there.
        /// </summary>
        private static List<AppSyncHelper> CreateAppSyncFile()
        {
            List<AppSyncHelper> appSyncList = new List<AppSyncHelper>()
            {
                new AppSyncHelper(1,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(2,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(3,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(4,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(5,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(6,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(7,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(8,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(9,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(10, "", SplendidGroup.None, "", ""),
            };
            IsFirstTimeCreateDisplayAppSyncJsonFile = true;
            SaveAppSyncSettings(appSyncList);
            return appSyncList;
        }


        /// <summary>
        /// Returns the display slot list and creates the ten defaults on first use. Any failure is
        /// logged and yields the empty list made here.
        /// </summary>
        public static List<AppSyncHelper> LoadAppSync()
        {
            List<AppSyncHelper> appSyncList = new List<AppSyncHelper>();
            try
            {
                string appSyncFilePath = GetAppSyncFilePath();
                // The flag is reset on every load, so it ends up true only when this call had to
                // create the file.
                IsFirstTimeCreateDisplayAppSyncJsonFile = false;
                if (!File.Exists(appSyncFilePath))
                {
                    CreateAppSyncFile();
                }
                string json = File.ReadAllText(appSyncFilePath);
                // A file holding the JSON literal null, which is what serializing a null list
                // writes, would deserialize to null, so the file is replaced with the default
                // slots.
                if (json == "null")
                {
                    if (File.Exists(appSyncFilePath))
                    {
                        File.Delete(appSyncFilePath);
                    }
                    CreateAppSyncFile();
                    json = File.ReadAllText(appSyncFilePath);
                }
                // Any read or parse failure lands in the catch, and the method then returns the
                // empty list created above.
                appSyncList = JsonSerializer.Deserialize<List<AppSyncHelper>>(json);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LoadAppSync] Error: " + ex.ToString());
            }
            return appSyncList;
        }


        /// <summary>
        /// Overwrites the whole file with the serialized list. Errors are logged and not rethrown,
        /// so callers cannot tell whether the save succeeded.
        /// </summary>
        public static void SaveAppSyncSettings(List<AppSyncHelper> appsyncList)
        {
            string appSyncFilePath = GetAppSyncFilePath();
            try
            {
                string json = JsonSerializer.Serialize(appsyncList);
                File.WriteAllText(appSyncFilePath, json);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::SaveAppSyncSettings] Error: " + ex.ToString());
            }
        }



        //////////////////////////////////////////////////////// LightBar APPSYNC SETTİNGS ////////////////////////////////////////////////////////

        private static string LBGetAppSyncFilePath()
        {
            // 在檔案系統中創建一個儲存配置的目錄
            string configDirectory = Path.Combine(Directory.GetCurrentDirectory(), "UserConfig");
            // Uses the same folder as the display settings but a separate file, so the two slot
            // sets are stored and loaded independently.
            string appSyncFilePath = Path.Combine(configDirectory, "LightBarAppSync.json");
            if (!Directory.Exists(configDirectory))
            {
                Directory.CreateDirectory(configDirectory);
            }

            return appSyncFilePath;
        }


        /// <summary>
        /// Mirrors CreateAppSyncFile for the light bar file and sets the same static first-time
        /// flag. After both loads run, the flag reflects whichever one ran last.
        /// </summary>
        private static List<AppSyncHelper> LBCreateAppSyncFile()
        {
            List<AppSyncHelper> appSyncList = new List<AppSyncHelper>()
            {
                new AppSyncHelper(1,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(2,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(3,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(4,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(5,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(6,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(7,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(8,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(9,  "", SplendidGroup.None, "", ""),
                new AppSyncHelper(10, "", SplendidGroup.None, "", ""),
            };
            IsFirstTimeCreateDisplayAppSyncJsonFile = true;
            LBSaveAppSyncSettings(appSyncList);
            return appSyncList;
        }


        /// <summary>
        /// Applies the same creation, null-literal recovery and error handling as LoadAppSync to
        /// the light bar file.
        /// </summary>
        public static List<AppSyncHelper> LBLoadAppSync()
        {
            List<AppSyncHelper> appSyncList = new List<AppSyncHelper>();
            try
            {
                string appSyncFilePath = LBGetAppSyncFilePath();
                IsFirstTimeCreateDisplayAppSyncJsonFile = false;
                if (!File.Exists(appSyncFilePath))
                {
                    LBCreateAppSyncFile();
                }
                string json = File.ReadAllText(appSyncFilePath);
                if (json == "null")
                {
                    if (File.Exists(appSyncFilePath))
                    {
                        File.Delete(appSyncFilePath);
                    }
                    LBCreateAppSyncFile();
                    json = File.ReadAllText(appSyncFilePath);
                }
                appSyncList = JsonSerializer.Deserialize<List<AppSyncHelper>>(json);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LBLoadAppSync] Error: " + ex.ToString());
            }
            return appSyncList;
        }


        /// <summary>
        /// Light bar counterpart of SaveAppSyncSettings, with the same overwrite-and-log behavior.
        /// </summary>
        public static void LBSaveAppSyncSettings(List<AppSyncHelper> appsyncList)
        {
            string appSyncFilePath = LBGetAppSyncFilePath();
            try
            {
                string json = JsonSerializer.Serialize(appsyncList);
                File.WriteAllText(appSyncFilePath, json);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LBSaveAppSyncSettings] Error: " + ex.ToString());
            }
        }



        /// <summary>
        /// Declared async void, so callers cannot await it. GameList keeps its previous contents,
        /// initially the empty list, until the download finishes, and then the whole reference is
        /// replaced.
        /// </summary>
        public static async void LoadGameListFromCDN()
        {
            GameList = await FetchAndDeserializeJson("https://cdn.displaywidget.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/AiGameVisual/GameList.json");
        }
        /// <summary>
        /// Set true by either create method and reset at the start of either load, so it reports
        /// whether the most recent load created its file.
        /// </summary>
        public static bool IsFirstTimeCreateDisplayAppSyncJsonFile = false;
        // 用於存儲 Deserialize 後的 JSON objects 的 Generic List
        public static List<AppSyncHelper> GameList = new List<AppSyncHelper>();


        /// <summary>
        /// Returns an empty list when no network interface is up, or when the request or parsing
        /// throws, so the caller never sees an exception. The availability check only reports a
        /// connected adapter, not that the server is reachable.
        /// </summary>
        private static async Task<List<AppSyncHelper>> FetchAndDeserializeJson(string url)
        {
            // 檢查網路是否連線
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                // 網路未連線，回傳空清單
                // Empty Game List
                return new List<AppSyncHelper>();
            }

            // A new HttpClient is made for each call and disposed when the block ends.
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // 發送 HTTP GET 請求並獲得回應
                    string jsonResponse = await client.GetStringAsync(url);

                    if (jsonResponse != null)
                    {
                        // Deserialize JSON objects
                        List<AppSyncHelper> deserializedObjects = JsonSerializer.Deserialize<List<AppSyncHelper>>(jsonResponse);
                        return deserializedObjects;
                    }
                    else
                    {
                        // Return an empty List<AppSyncHelper> when jsonResponse is null
                        return new List<AppSyncHelper>();
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error("[DisplayWidgetCenter::FetchAndDeserializeJson] Error: " + ex.ToString());
                    // A failure becomes an empty list, which the caller cannot tell apart from a
                    // download that held no entries.
                    return new List<AppSyncHelper>();
                }
            }
        }




        //Help Function for GetAllAppShortcutData()
        string GetRoamingProgramsPath()
        {
            // This is the per-user roaming AppData folder, whose Start Menu Programs subfolder
            // holds shortcuts installed for the current user only.
            string roamingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string programsFolderPath = Path.Combine(roamingPath, @"Microsoft\Windows\Start Menu\Programs");
            return programsFolderPath;
        }

        /// <summary>
        /// Builds the list in stages: all-users shortcuts, then roaming ones, then packaged apps.
        /// These are sorted by Description, a placeholder entry is put in front, and every item is
        /// numbered by position. Returns null if any stage throws outside its own handler.
        /// </summary>
        public List<AppItem> GetAllAppShortcutData()
        {
            try
            {
                // The all-users Start Menu location is a fixed drive and folder rather than a
                // special-folder lookup.
                string localAllUserStartMenuProgramsPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs";
                string roamingStartMenuProgramsPath = GetRoamingProgramsPath();
                // Cleared first so duplicate checks cover only this call. The all-users folder is
                // scanned before the roaming one, so its entries win over roaming duplicates.
                tempAppList.Clear();

                // The placeholder text comes from the current language dictionary, and its "none"
                // fields mark that it points at no program.
                string appItemTitle = DeviceStatus.DeviceLanguageDictionary["ChooseApp_String"] as string;
                List<AppItem> extraList = new List<AppItem>();
                AppItem extraItem = new AppItem();
                extraItem.Description = appItemTitle;
                extraItem.IconImage = null;
                extraItem.OriginDescription = appItemTitle;
                extraItem.ShortcutFileName = "none";
                extraItem.TargetExeName = "none";
                extraItem.TargetExePath = "none";
                extraItem.TargetIconPath = "none";
                extraList.Add(extraItem);

                List<AppItem> localAllUserAppDataList = GetAppShortcuts(localAllUserStartMenuProgramsPath);
                List<AppItem> roamingAppDataList = GetAppShortcuts(roamingStartMenuProgramsPath);

                // Combine and remove duplicates
                List<AppItem> combinedAppDataList = localAllUserAppDataList.Concat(roamingAppDataList).Distinct().ToList();

                // Add UWP
                List<AppItem> UWPDataList = CheckUWPIsInstalled();
                // A null result means the package enumeration failed as a whole, so only shortcut
                // apps are offered.
                if (UWPDataList != null)
                {
                    // Distinct uses default equality, and AppItem overrides no Equals, so only the
                    // same instance listed twice is removed. Duplicates by content are handled
                    // earlier in GetAppShortcuts.
                    combinedAppDataList = combinedAppDataList.Concat(UWPDataList).Distinct().ToList(); // combinedAppDataList add Element
                }

                // Sort
                combinedAppDataList.Sort((x, y) => x.Description.CompareTo(y.Description));

                // Sorrt Add Choose App Element
                combinedAppDataList = extraList.Concat(combinedAppDataList).Distinct().ToList();

                // Set Index
                combinedAppDataList = AssignIndexToList(combinedAppDataList);

                // The placeholder is added after sorting, so it stays first whatever its text. For
                // example, with apps "Zip" and "Browser", the placeholder gets index 0, Browser 1
                // and Zip 2.
                return combinedAppDataList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetAllAppShortcutData] Error: " + ex.ToString());
                // A null return, unlike the empty lists from the helpers, signals that the whole
                // scan failed.
                return null;
            }

        }

        /// <summary>
        /// Walks the folder recursively. A shortcut is kept only if it targets an existing .exe,
        /// has an icon, and has no installer or uninstaller markers in its description or exe name.
        /// A subfolder that returns null is skipped; an exception in this folder itself returns null.
        /// </summary>
        private List<AppItem> GetAppShortcuts(string directory)
        {
            try
            {
                List<AppItem> appDataList = new List<AppItem>();

                // find and process all .lnk files (shortcuts)
                foreach (string shortcutPath in Directory.GetFiles(directory, "*.lnk"))
                {
                    // IsAppShortcutToExe must run first, because it sets targetExEPath, which the
                    // following lines read.
                    if (IsAppShortcutToExe(shortcutPath))
                    {
                        string targetDescription = GetTargetFileDescription(shortcutPath);
                        // Taken from the resolved target before the special cases below, which may
                        // override it.
                        string targetExeName = Path.GetFileNameWithoutExtension(targetExEPath);

                        if (string.IsNullOrEmpty(targetDescription))
                        {
                            // When the exe has no version description, the shortcut's own name is
                            // used, e.g. "Notes.lnk" gives "Notes".
                            targetDescription = Path.GetFileNameWithoutExtension(shortcutPath);
                        }

                        // Special Treatment
                        if (targetDescription.ToLower().Contains("displaywidget center" ))
                        {
                            // Points this program's own shortcut at the copy in the working
                            // directory, wherever the shortcut pointed. The icon below is then
                            // read from that copy.
                            targetExEPath = Path.Combine(Directory.GetCurrentDirectory(), "DisplayWidgetCenter.exe");
                            targetExeName = "DisplayWidgetCenter";
                        }
                        if (targetDescription.ToLower().Contains("microsoft teams classic"))
                        {
                            // When the description contains this fixed name, the stored exe name
                            // is replaced with a fixed value, whatever the shortcut target is.
                            targetExeName = "ms-teams";
                        }

                        // The lowercased comparisons make the exclusion words match in any letter
                        // case. The installer and uninstall words are checked in both the
                        // description and the exe name, the shell word only in the description.
                        if (!string.IsNullOrWhiteSpace(targetDescription) && !targetDescription.ToLower().Contains("uninstall") && !targetDescription.ToLower().Contains("powershell") && !targetDescription.ToLower().Contains("installer") && !targetExeName.ToLower().Contains("installer") && !targetExeName.ToLower().Contains("uninstall"))
                        {
                            BitmapSource iconImage = GetShortcutIcon(shortcutPath);
                            // A shortcut whose target yields no icon is dropped entirely, leaving
                            // only a debug log entry.
                            if(iconImage != null)
                            {
                                // TargetIconPath repeats the exe path, because that is the file
                                // the icon was just extracted from.
                                AppItem appData = new AppItem
                                {
                                    Description = targetDescription,
                                    IconImage = iconImage,
                                    OriginDescription = targetDescription,
                                    ShortcutFileName = Path.GetFileNameWithoutExtension(shortcutPath),
                                    TargetExeName = targetExeName,
                                    TargetExePath = targetExEPath,
                                    TargetIconPath = targetExEPath,
                                };
                                bool exists = false;

                                // Do not add the same AppName but the same ExeName        
                                // Detect Same AppName but different ExeName

                                foreach (AppItem item in tempAppList)
                                {
                                    // Same name and same exe, compared case-insensitively, counts
                                    // as a true duplicate, and the new item is dropped.
                                    if (appData.OriginDescription.ToLower() == item.OriginDescription.ToLower() &&  appData.TargetExeName.ToLower() == item.TargetExeName.ToLower())
                                    {
                                        exists = true;
                                        break;
                                    }

                                    // Same name with a different exe keeps both and appends the
                                    // exe name to each, e.g. "Editor" from edit32 and edit64
                                    // becomes "Editor (edit32)" and "Editor (edit64)". Comparing
                                    // against OriginDescription keeps a name from being suffixed
                                    // twice.
                                    if (appData.OriginDescription.ToLower() == item.OriginDescription.ToLower() && appData.TargetExeName.ToLower() != item.TargetExeName.ToLower())
                                    {
                                        if(appData.Description == appData.OriginDescription)
                                        {
                                            appData.Description = appData.OriginDescription + " (" + appData.TargetExeName + ")";
                                        }
                                        if (item.Description == item.OriginDescription)
                                        {
                                            // item is the same instance held in the lists already
                                            // collected, so renaming it here also changes an entry
                                            // gathered from an earlier folder.
                                            item.Description = item.OriginDescription + " (" + item.TargetExeName + ")";
                                        }
                                    }

                                }

                                if (!exists)
                                {
                                    appDataList.Add(appData);
                                    // Added both to the local result, which is returned up the
                                    // recursion, and to the shared list, so later folders and the
                                    // roaming root are checked against it.
                                    tempAppList.Add(appData);
                                }
                            }
                            else
                            {
                                Serilog.Log.Debug("[DisplayWidgetCenter::GetAppShortcuts] No Icon !!!");
                            }

                        }
                    }
                }

                // Recursively process subdirectories
                foreach (string subDir in Directory.GetDirectories(directory))
                {
                    // A subfolder that fails is skipped, and the results already gathered for this
                    // folder are kept.
                    List<AppItem> subList = GetAppShortcuts(subDir);
                    if (subList != null)
                    {
                        appDataList.AddRange(subList);
                    }
                }

                return appDataList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetAppShortcuts] Error: " + ex.ToString());
                return null;
            }

        }

        /// <summary>
        /// Resolves the shortcut through the Windows Script Host COM object and stores its target
        /// in targetExEPath. It then applies a Program Files fallback and accepts only .exe targets
        /// other than the system cmd.exe.
        /// </summary>
        private bool IsAppShortcutToExe(string shortcutPath)
        {
            try
            {
                WshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);

                // Set before any check, so targetExEPath holds this shortcut's target even when
                // the method returns false.
                targetExEPath = shortcut.TargetPath;
                if (!File.Exists(targetExEPath))
                {

                    // When the target is missing, the two Program Files folders are swapped, e.g.
                    // "C:\Program Files (x86)\Tool\tool.exe" becomes "C:\Program
                    // Files\Tool\tool.exe" if that file exists. The (x86) form is tested first
                    // because "Program Files" is also a prefix of it.
                    int index = targetExEPath.IndexOf("Program Files (x86)", StringComparison.OrdinalIgnoreCase);
                    if (index != -1)
                    {
                        string correctedPath = targetExEPath.Substring(0, index) + "Program Files" + targetExEPath.Substring(index + "Program Files (x86)".Length);
                        // If the swapped path does not exist either, the original path is kept and
                        // the extension checks below still decide the result.
                        if (File.Exists(correctedPath))
                        {
                            targetExEPath = correctedPath;
                        }
                    }
                    else
                    {
                        index = targetExEPath.IndexOf("Program Files", StringComparison.OrdinalIgnoreCase);
                        if (index != -1)
                        {
                            string correctedPath = targetExEPath.Substring(0, index) + "Program Files (x86)" + targetExEPath.Substring(index + "Program Files".Length);
                            if (File.Exists(correctedPath))
                            {
                                targetExEPath = correctedPath;
                            }
                        }
                        else
                        {
                            // A missing target outside both Program Files folders, including an
                            // empty target, is rejected here.
                            return false;
                        }
                    }
                }

                if (string.IsNullOrEmpty(targetExEPath))
                {
                    return false;
                }

                // The comparison ignores case, so "TOOL.EXE" passes, while documents, folders and
                // URLs are rejected.
                if (!Path.GetExtension(targetExEPath).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // Prevent cmd.exe from adding to list becouse some val file with .lnk setting execute cmd.exe file
                if (string.Equals(targetExEPath, Environment.SystemDirectory + @"\cmd.exe", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the copy in the system directory is matched, compared
                    // case-insensitively.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::IsAppShortcutToExe] Error: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads the FileDescription version resource of the file in targetExEPath. Returns null
        /// when that path is empty or the read fails, and the value may also be empty when the exe
        /// has no such resource, in which case the caller uses the shortcut name instead.
        /// </summary>
        private string GetTargetFileDescription(string shortcutPath)
        {
            try
            {
                if (string.IsNullOrEmpty(targetExEPath))
                {
                    return null;
                }
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(targetExEPath).FileDescription;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetTargetFileDescription] Error: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Extracts the icon associated with the exe in targetExEPath and turns its handle into a
        /// WPF BitmapSource covering the whole icon, since Int32Rect.Empty selects no sub-area.
        /// Returns null for an empty or non-.exe path or on failure.
        /// </summary>
        private BitmapSource GetShortcutIcon(string shortcutPath)
        {
            try
            {
                if (string.IsNullOrEmpty(targetExEPath))
                {
                    return null;
                }

                if (Path.GetExtension(targetExEPath).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(targetExEPath);
                    if (icon != null)
                    {
                        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetShortcutIcon] Error: " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Does the same extraction as GetShortcutIcon, but from the path passed in, which for
        /// packaged apps comes from the manifest.
        /// </summary>
        private BitmapSource GetUWPShortcutIcon(string shortcutPath)
        {
            try
            {
                if (string.IsNullOrEmpty(shortcutPath))
                {
                    return null;
                }

                if (Path.GetExtension(shortcutPath).Equals(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(shortcutPath);
                    if (icon != null)
                    {
                        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetShortcutIcon] Error: " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Numbers the items in place by their position and returns the same list, so the
        /// placeholder always gets AppIndex 0.
        /// </summary>
        private List<AppItem> AssignIndexToList(List<AppItem> appList)
        {
            for (int i = 0; i < appList.Count; i++)
            {
                appList[i].AppIndex = i;
            }
            return appList;
        }

        /// <summary>
        /// Reads each package installed for the current user. A package is offered only if its
        /// AppxManifest.xml has both an Application Executable attribute and a VisualElements
        /// Square150x150Logo attribute. Returns null only if the enumeration itself fails.
        /// </summary>
        private List<AppItem> CheckUWPIsInstalled()
        {
            try
            {
                List<AppItem> appDataList = new List<AppItem>();

                // FindPackagesForUser takes the SID string of the current Windows identity, so
                // only that user's registrations are listed.
                var currentUserSid = WindowsIdentity.GetCurrent().User.Value;
                var packageManager = new PackageManager();
                foreach (var package in packageManager.FindPackagesForUser(currentUserSid))
                {
                    try
                    {
                        // A failure for one package, such as an inaccessible install location or a
                        // malformed manifest, is swallowed by the empty catch below, so
                        // enumeration moves on to the next package.
                        string installLocation = package.InstalledLocation.Path;
                        string appXManifest = Path.Combine(package.InstalledLocation.Path, "AppxManifest.xml");

                        if (File.Exists(appXManifest))
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.Load(appXManifest);

                            XmlNamespaceManager nsMgr = new XmlNamespaceManager(xmlDoc.NameTable);
                            // The foundation and uap namespaces must be registered for the
                            // prefixed XPath queries below to match manifest elements.
                            nsMgr.AddNamespace("appx", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
                            nsMgr.AddNamespace("uap", "http://schemas.microsoft.com/appx/manifest/uap/windows10");

                            // SelectSingleNode returns the first match in document order, so when
                            // a package declares several applications, only the first one's
                            // executable is used.
                            XmlNode executableNode = xmlDoc.SelectSingleNode("//appx:Application/@Executable", nsMgr);
                            XmlNode iconNode = xmlDoc.SelectSingleNode("//uap:VisualElements/@Square150x150Logo", nsMgr);

                            if (executableNode != null && iconNode != null)
                            {
                                string executableNodeString = executableNode.Value;
                                // The manifest's Executable value is relative to the package
                                // install folder.
                                string exeLocation = Path.Combine(package.InstalledLocation.Path, executableNodeString);
                                executableNodeString = GetApplicationName(executableNodeString);

                                string iconString = iconNode.Value;
                                string iconLocation = Path.Combine(package.InstalledLocation.Path, iconString);
                                // The manifest names an unqualified logo file, while the folder
                                // may hold only variants such as scale-qualified files. Each file
                                // whose name contains Square150x150Logo replaces the path, so the
                                // last one returned wins. A missing folder throws, which the
                                // per-package catch absorbs.
                                foreach (string file in Directory.GetFiles(GetParentFolder(iconLocation), "*Square150x150Logo*"))
                                {
                                    iconLocation = file;
                                }

                                // DisplayName supplies both the visible text and ShortcutFileName.
                                // These items skip the name-and-exe duplicate checks done in
                                // GetAppShortcuts.
                                AppItem appData = new AppItem
                                {
                                    Description = package.DisplayName,
                                    OriginDescription = package.Description,
                                    ShortcutFileName = package.DisplayName,
                                    TargetExeName = executableNodeString,
                                    TargetExePath = exeLocation,
                                    TargetIconPath = iconLocation
                                };

                                // An empty display name falls back to the shortened exe name.
                                if (appData.Description == "")
                                {
                                    appData.Description = appData.TargetExeName;
                                }

                                // The icon comes from the exe file, not from the logo path found
                                // above, and it may be null.
                                BitmapSource iconImage = GetUWPShortcutIcon(exeLocation);
                                appData.IconImage = iconImage;


                                // for ArmoryCrate Special Special Treatment
                                if (appXManifest.ToLower().Contains("armourycrate"))
                                {
                                    // For a manifest path containing one fixed lowercase marker,
                                    // the item is redirected to the system frame host exe. Its
                                    // icon is loaded from the logo file, falling back to the exe
                                    // icon when that load fails.
                                    appData.TargetExeName = "ApplicationFrameHost";
                                    appData.TargetExePath = @"C:\Windows\System32\ApplicationFrameHost.exe";
                                    BitmapSource bitmapSource = LoadBitmap(iconLocation);
                                    appData.IconImage = bitmapSource;
                                    if (bitmapSource == null)
                                    {
                                        appData.IconImage = iconImage;
                                    }
                                }


                                // Entries whose shortened exe name is empty are dropped.
                                if (appData.TargetExeName != "")
                                {
                                    appDataList.Add(appData);
                                }

                            }
                        }
                    }
                    catch { }
                }


                return appDataList;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::GetAppShortcuts] Error: " + ex.ToString());
                return null;
            }

        }


        private string GetParentFolder(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Examples: "App\Tool.exe" gives "App", the text before the last backslash; "Tool.exe"
        /// gives "Tool"; and "Tool" is returned unchanged.
        /// </summary>
        private string GetApplicationName(string input)
        {
            int lastIndex = input.LastIndexOf('\\');
            if (lastIndex != -1)
            {
                return input.Substring(0, lastIndex);
            }
            int lastDotIndex = input.LastIndexOf('.');
            if (lastDotIndex != -1)
            {
                return input.Substring(0, lastDotIndex);
            }
            return input;
        }


        /// <summary>
        /// OnLoad caching decodes the whole image during EndInit, so the file is not held
        /// afterwards. new Uri needs an absolute path, and a bad path or an undecodable image is
        /// logged and returns null.
        /// </summary>
        private BitmapSource LoadBitmap(string path)
        {
            BitmapImage bitmapImage = new BitmapImage();
            try
            {
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = new Uri(path);
                bitmapImage.EndInit();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error("[DisplayWidgetCenter::LoadBitmap] Error loading image: " + ex.ToString());
                return null;
            }
            return bitmapImage;
        }

        /// <summary>
        /// One entry in the app pick list, built from a shortcut, a packaged app or the
        /// placeholder. The save methods in this file do not store it.
        /// </summary>
        public class AppItem
        {
            /// <summary>
            /// The text shown to the user, which may gain an " (exe name)" suffix when two apps
            /// share a name.
            /// </summary>
            public string Description { get; set; }
            public BitmapSource IconImage { get; set; }
            /// <summary>
            /// The unsuffixed name used in duplicate checks. For packaged apps it holds the package
            /// description instead.
            /// </summary>
            public string OriginDescription { get; set; }
            public string ShortcutFileName { get; set; }
            /// <summary>
            /// For shortcuts, the exe name without extension; for packaged apps, a shortened
            /// manifest value; a fixed value for the special cases; "none" for the placeholder.
            /// </summary>
            public string TargetExeName { get; set; }
            public string TargetExePath { get; set; }
            /// <summary>
            /// For shortcuts, the same as TargetExePath; for packaged apps, the logo file.
            /// </summary>
            public string TargetIconPath { get; set; }

            /// <summary>
            /// The item's position in the final list, set by AssignIndexToList.
            /// </summary>
            public int AppIndex { get; set; }

            public AppItem()
            {

            }
        }
    }

}
