/*
 * Picks a monitor picture mode from per-scene scores in a classifier result, and keeps the
 * per-mode enable settings in a JSON file. The class is both a settings row (Index, Name,
 * IsEnable, IsSetDefault), read and written as a JSON list, and the switcher, whose private state
 * is not written. A caller loads the list and passes it to SyncAiModeEnableSettings. It also sets
 * the monitor handle with SyncTargetMonitorHandler, builds smoothing entries with
 * InitialEMAListToDefault, and then feeds each result to ProcessInference. Each call updates two
 * exponential averages per entry and picks the entry with the highest smoothed score. It then
 * either applies that entry's mode through VCPAPI or falls back to the default mode after a run of
 * weak results.
 */
using H.Pipes;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text.Json;
using System.Windows;
using DisplayWidget.AIGameVisual;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Instances read back from the JSON file carry only the four public properties. JsonSerializer
    /// writes public properties only, so the counter, default mode, monitor handle and other
    /// switching state are left out and live only in the instance that runs ProcessInference.
    /// </summary>
    public class AISwitchHelper
    {

        #region EMA
        /// <summary>
        /// Smoothing state for one classifier scene. Name is matched case-insensitively against the
        /// scene names in a result, and several entries can share one ModeName. The PS pair and the
        /// RawS pair are two separately kept averages of the same scores. The first decides the top
        /// entry and the threshold test; the second decides whether a weak entry may keep its mode.
        /// </summary>
        public class EMA
        {
            public string Name { get; set; }
            public SplendidGroup ModeName { get; set; }
            public double Threshold { get; set; }
            public double Alpha { get; set; }
            /// <summary>
            /// GetEMA and GetRawEMA return this, but neither changes it, so it stays at the 0 the
            /// initial list gives it.
            /// </summary>
            public double Value { get; set; }
            public double CurrentPS { get; set; }
            public double PreviousPS { get; set; }
            public double CurrentRawS { get; set; }
            public double PreviousRawS { get; set; }
            /// <summary>
            /// Set true when this entry's mode is applied, and cleared again by each averaging
            /// call.
            /// </summary>
            public bool IsSetMode { get; set; }

        }

        #endregion

        #region Ai EnableSettings

        /// <summary>
        /// These four settings properties are what the JSON file stores for each mode.
        /// </summary>
        public int Index { get; set; }
        public SplendidGroup Name { get; set; }
        public bool IsEnable { get; set; }
        public bool IsSetDefault { get; set; }

        #endregion


        /// <summary>
        /// Counts weak results in a row that did not keep the current mode. Any over-threshold or
        /// no-scene result resets it.
        /// </summary>
        private int noGroupCnt = 0;
        /// <summary>
        /// BelowThresholdProcess restores the default only once the counter exceeds this, which is
        /// on the seventh weak result in a row.
        /// </summary>
        private int nThreshold = 5;
        VCPAPI vcpAPI = new VCPAPI();
        /// <summary>
        /// The list given by SyncAiModeEnableSettings. isTargetModeEnabled reads it, so it must be
        /// set before any over-threshold step.
        /// </summary>
        List<AISwitchHelper> aiModeEnableSettingsList;
        /// <summary>
        /// Passed to every SetGameVisualByGroup call; it stays zero until SyncTargetMonitorHandler
        /// is called.
        /// </summary>
        IntPtr hMonitor = IntPtr.Zero;
        /// <summary>
        /// The first mode flagged IsSetDefault in the synced list, or None when no row is flagged.
        /// </summary>
        SplendidGroup DefaultMode = SplendidGroup.None;        
        /// <summary>
        /// The mode last recorded as chosen; it is returned when a step fails or makes no change.
        /// </summary>
        SplendidGroup previousMode = SplendidGroup.None;

        /// <summary>
        /// True when the last applied mode was the default; read through GetDefaultModeFlag.
        /// </summary>
        bool isSetToDefault = false;

        public AISwitchHelper()
        {
        }
        /// <summary>
        /// Fills the four settings properties. The parameterless constructor above is what lets
        /// JsonSerializer create rows while reading the file.
        /// </summary>
        public AISwitchHelper(int index, SplendidGroup name, bool isEnable, bool isSetDefault)
        {
            Index = index;
            Name = name;
            IsEnable = isEnable;
            IsSetDefault = isSetDefault;
        }

        #region Load/Save
        /// <summary>
        /// Returns the settings path under the ProgramData folder, creating its UserConfig folder.
        /// When no file is there yet, it copies one from UserConfig under the current directory.
        /// Errors are only logged, so the path comes back even if the folder or the copy failed,
        /// and callers still check that the file exists.
        /// </summary>
        private static string GetAiVisualFilePath()
        {
            // 舊路徑（專案目錄）
            string oldPath = System.IO.Path.Combine(
                Directory.GetCurrentDirectory(),
                "UserConfig",
                "DisplayAiVisual.json"
            );

            string directory = Path.Combine(CommonPathProvider.DWCInProgramDataFolderPath, "UserConfig");
            string fileName = Path.Combine(directory, "DisplayAiVisual.json");

            // 確保資料夾存在
            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::GetAiVisualFilePath] CreateDirectory Error: " + ex.ToString());
                }
            }

            // 如果新路徑已有檔案，直接回傳
            if (File.Exists(fileName))
                return fileName;

            // 如果舊檔存在 → 自動搬移
            if (File.Exists(oldPath))
            {
                try
                {
                    // The old file is left in place, so later runs find the new copy first and
                    // skip this step.
                    File.Copy(oldPath, fileName, true);
                }
                catch (Exception ex)
                {
                    Log.Error("[DisplayWidgetCenter::GetAiVisualFilePath] Copy Error: " + ex.ToString());
                }
            }

            return fileName;
        }

        /// <summary>
        /// Writes the built-in list and returns it: eight modes, Index 1 to 8, with Cinema and User
        /// disabled. No row is marked default, so after a fresh create DefaultMode becomes None.
        /// </summary>
        private static List<AISwitchHelper> CreateAiVisualFile()
        {
            List<AISwitchHelper> aiVisualModeSettings = new List<AISwitchHelper>()
            {
                //Index = 1 尚未實現的Mode ，先用RTS代替
                new AISwitchHelper(){
                    Index = 1,
                    Name = SplendidGroup.RTS,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 2,
                    Name = SplendidGroup.FPS,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 3,
                    Name = SplendidGroup.Cinema,
                    IsEnable = false,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 4,
                    Name = SplendidGroup.Scenery,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 5,
                    Name = SplendidGroup.Racing,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 6,
                    Name = SplendidGroup.sRGB,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 7,
                    Name = SplendidGroup.MOBA,
                    IsEnable = true,
                    IsSetDefault = false
                },
                new AISwitchHelper(){
                    Index = 8,
                    Name = SplendidGroup.User,
                    IsEnable = false,
                    IsSetDefault = false
                }

            };
            SaveAiVisualModeSettings(aiVisualModeSettings);
            return aiVisualModeSettings;

        }

        /// <summary>
        /// Reads the saved list, creating it first when it is missing. Any failure, such as an
        /// unreadable file or bad JSON, is logged and an empty list is returned rather than null.
        /// </summary>
        public static List<AISwitchHelper> LoadAiVisualModeSettings()
        {
            List<AISwitchHelper> aiVisualModeSettings = new List<AISwitchHelper>();
            try
            {
                string filePath = AISwitchHelper.GetAiVisualFilePath();
                if (!File.Exists(filePath))
                {
                    // The returned list is not kept; the file is read back below, so both paths
                    // parse the same text.
                    AISwitchHelper.CreateAiVisualFile();
                }

                string SettingsJSONString = File.ReadAllText(filePath);
                // JsonSerializer writes the text null for a null list. A file holding just that is
                // rebuilt from the defaults instead of being parsed into a null list.
                if (SettingsJSONString == "null")
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    AISwitchHelper.CreateAiVisualFile();
                    SettingsJSONString = File.ReadAllText(filePath);
                }
                aiVisualModeSettings = JsonSerializer.Deserialize<List<AISwitchHelper>>(SettingsJSONString);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoadAiVisual] Error: " + ex.ToString());
            }
            return aiVisualModeSettings;
        }


        /// <summary>
        /// Overwrites the whole file with the list as JSON; a null list writes the text null, which
        /// the loader later replaces. Write errors are logged and swallowed.
        /// </summary>
        public static void SaveAiVisualModeSettings(List<AISwitchHelper> aiList)
        {
            string filePath = AISwitchHelper.GetAiVisualFilePath();
            try
            {
                string SettingsJSON = JsonSerializer.Serialize(aiList);
                File.WriteAllText(filePath, SettingsJSON);
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::SaveAiVisualSettings] Error: " + ex.ToString());
            }
        }

        #endregion

        #region Sync
        public void SyncTargetMonitorHandler(IntPtr ptr)
        {
            hMonitor = ptr;
        }

        /// <summary>
        /// Keeps the caller's list itself, so later edits to its rows change which modes are
        /// enabled. DefaultMode, however, is worked out only here, so a change of the default flag
        /// needs another sync.
        /// </summary>
        public void SyncAiModeEnableSettings(List<AISwitchHelper> aiModeEnableSettings)
        {
            aiModeEnableSettingsList = aiModeEnableSettings;
            DefaultMode = GetDefaultModeFromList(aiModeEnableSettingsList);
        }

        /// <summary>
        /// The first row with IsSetDefault wins and rows after it are not checked. A null list, or
        /// one with no flagged row, gives None.
        /// </summary>
        private SplendidGroup GetDefaultModeFromList(List<AISwitchHelper> list)
        {
            if (list == null)
            {
                return SplendidGroup.None;
            }

            foreach (var item in list)
            {
                Log.Debug("[DisplayWidgetCenter::GetDefaultModeFromList] GetDefaultModeFromList: " + item.Name + ",  IsSetDefault: " + item.IsSetDefault.ToString());
                if (item.IsSetDefault)
                {
                    return item.Name;
                }
            }
            return SplendidGroup.None;
        }

        #endregion

        #region Initial
        /// <summary>
        /// Fresh entries with all averages at zero. Many scene names share the Scenery mode, and
        /// some names map to other modes (Office to sRGB, RPG to RTS). List order also settles ties
        /// in ProcessInference's top-entry search.
        /// </summary>
        public List<EMA> InitialEMAListToDefault()
        {
            return new List<EMA>
            {
                new EMA(){Name = "FPS",        ModeName = SplendidGroup.FPS,        Threshold = 65, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Moba",       ModeName = SplendidGroup.MOBA,       Threshold = 75, Alpha = 0.65, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Office",     ModeName = SplendidGroup.sRGB,       Threshold = 70, Alpha = 0.55, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Racing",     ModeName = SplendidGroup.Racing,     Threshold = 65, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "RPG",        ModeName = SplendidGroup.RTS,        Threshold = 65, Alpha = 0.55, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Sky",        ModeName = SplendidGroup.Scenery,        Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Sea",        ModeName = SplendidGroup.Scenery,        Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Forest",     ModeName = SplendidGroup.Scenery,     Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Mountain",   ModeName = SplendidGroup.Scenery,   Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Snow",       ModeName = SplendidGroup.Scenery,       Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "City",       ModeName = SplendidGroup.Scenery,       Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Country",    ModeName = SplendidGroup.Scenery,    Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Aurora",     ModeName = SplendidGroup.Scenery,     Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Undersea",   ModeName = SplendidGroup.Scenery,   Threshold = 60, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false},
                new EMA(){Name = "Scenery",    ModeName = SplendidGroup.Scenery,    Threshold = 75, Alpha = 0.6, Value = 0, CurrentPS = 0, PreviousPS = 0, CurrentRawS = 0, PreviousRawS = 0,IsSetMode = false}
            };
        }

        #endregion

        #region Get EMA Value
        /// <summary>
        /// Computes CurrentPS = Alpha·score + (1−Alpha)·PreviousPS. With Alpha 0.6 and a start at
        /// 0, a score of 80 gives 48, and a second 80 gives 0.6·80 + 0.4·48 = 67.2. Callers read
        /// the result from CurrentPS, since the return value is Value.
        /// </summary>
        public double GetEMA(EMA ema, double currentScore)
        {
            try
            {
                ema.CurrentPS = ema.Alpha * currentScore + (1 - ema.Alpha) * ema.PreviousPS;
                // Storing the result as PreviousPS lets the next call build on it, so the two
                // fields are equal between calls.
                ema.PreviousPS = ema.CurrentPS;
                ema.IsSetMode = false;
                return ema.Value;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetEMA] Error: " + ex.ToString());
                return ema.Value;
            }
        }

        public double GetRawEMA(EMA ema, double currentScore)
        {
            try
            {
                
                // A NaN would otherwise stay in the average for good, since every later value
                // computed from it would also be NaN.
                if (double.IsNaN(ema.PreviousRawS))
                {
                    ema.PreviousRawS = 0;
                }
                // Same formula as GetEMA in separate fields; BelowThresholdProcess compares this
                // average with 50.
                ema.CurrentRawS = ema.Alpha * currentScore + (1 - ema.Alpha) * ema.PreviousRawS;
                ema.PreviousRawS = ema.CurrentRawS;
                ema.IsSetMode = false;
                return ema.Value;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetRawEMA] Error: " + ex.ToString());
                return ema.Value;
            }
        }
        #endregion

        #region Threshold


        // EMA算法截取最大類別分數，就直接套用Over Threshold的功能
        public SplendidGroup OverThresholdRawProcess(EMA ema)
        {
            // Applies the entry's mode when it is enabled and records it. Otherwise it applies the
            // default and returns it without changing previousMode. The counter is reset either
            // way.
            try
            {
                noGroupCnt = 0;
                if (isTargetModeEnabled(ema.ModeName))
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, ema.ModeName, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    ema.IsSetMode = true;
                    isSetToDefault = false;
                    previousMode = ema.ModeName;
                }
                else
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    isSetToDefault = true;
                    return DefaultMode;
                }
                return previousMode;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::OverThresholdProcess] Error: " + ex.ToString());
                return previousMode;

            }
        }

        /// <summary>
        /// Applies DefaultMode at once with no waiting count, passing it as it is, None included,
        /// and reports it as chosen. previousMode is left unchanged.
        /// </summary>
        public SplendidGroup NoOverThresholdRawProcess()
        {
            try
            {
                vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                noGroupCnt = 0;
                isSetToDefault = true;
                return DefaultMode;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::NoOverThresholdRawProcess] Error: " + ex.ToString());
                return previousMode;
            }
        }


        /// <summary>
        /// Both the smoothed score and this result's score must reach the threshold, so neither one
        /// high frame nor a high average left by earlier frames can switch alone. With FPS at
        /// threshold 65, a smoothed 67.2 with score 80 passes, while a first frame's 48 fails even
        /// with score 80.
        /// </summary>
        public bool IsPScoreOverThreshold(EMA ema, double currentScore)
        {
            bool overthreshold = false;
            if (ema.CurrentPS >= ema.Threshold && currentScore >= ema.Threshold)
            {
                overthreshold =  true;
            }
            else
            {
                overthreshold =  false;
            }
            Log.Debug("[DisplayWidgetCenter::IsPScoreOverThreshold] Is Over Threshold: " + overthreshold.ToString());
            return overthreshold;
        }

        /// <summary>
        /// Applies the entry's mode if the user enabled it, and the default mode otherwise.
        /// </summary>
        public SplendidGroup OverThresholdProcess(EMA ema)
        {
            try
            {
                if (isTargetModeEnabled(ema.ModeName))
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, ema.ModeName, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    ema.IsSetMode = true;
                    isSetToDefault = false;
                }
                else
                {
                    vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    isSetToDefault = true;
                }
                // previousMode takes the detected mode in both branches, so a disabled mode still
                // counts as current for BelowThresholdProcess's stay rule.
                previousMode = ema.ModeName;
                noGroupCnt = 0;
                return previousMode;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::OverThresholdProcess] Error: " + ex.ToString());
                return previousMode;

            }
        }
        /// <summary>
        /// Handles a top entry that failed the threshold test, either keeping the mode or counting
        /// toward a return to the default.
        /// </summary>
        public void BelowThresholdProcess(EMA ema)
        {
            try
            {
                // The mode is kept while its raw average is at least 50 and it is the mode last
                // recorded.
                if (ema.CurrentRawS >= 50 && previousMode == ema.ModeName)
                {
                    Log.Debug("[DisplayWidgetCenter::BelowThresholdProcess] Stay in Current Mode !! ");
                }
                else
                {
                    // With nThreshold 5, calls one to six raise the counter from 0 to 6. The
                    // seventh call sees 6 > 5, resets it and applies the default. With no default
                    // mode the reset still happens but nothing is applied.
                    if (noGroupCnt > nThreshold)
                    {
                        noGroupCnt = 0;
                        if (DefaultMode == SplendidGroup.None)
                        {
                            return;
                        }
                        vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true); ;
                        previousMode = DefaultMode;
                        isSetToDefault = true;
                    }
                    else if (noGroupCnt <= nThreshold)
                    {
                        noGroupCnt++;
                    }
                    Log.Debug("[DisplayWidgetCenter::BelowThresholdProcess] Set to Default Mode !! ");
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::BelowThresholdProcess] Error: " + ex.ToString());
            }
        }

        #endregion

        #region Inference
        /// <summary>
        /// One engine result. Every scene's score goes into both averages; the scene with the
        /// highest smoothed score switches the mode when it and its score pass its threshold, else
        /// the below-threshold rule keeps or restores the mode. A result without scenes (no group)
        /// restores the default mode. Returns the mode now chosen.
        /// </summary>
        public SplendidGroup ProcessInference(List<EMA> emaList, AIGameVisualResult result)
        {
            // A missing or empty scene list is the no-group case. The default is applied at once
            // without the counter, and the averages are not updated.
            if (result?.ClassifierResult == null || result.ClassifierResult.Count == 0)
            {
                return NoOverThresholdRawProcess();
            }

            EMA top = null;
            double topScore = 0;
            foreach (EMA ema in emaList)
            {
                // Entries whose name is absent from this result are fed 0, so their averages
                // decay; with Alpha 0.6, a value of 67.2 drops to 26.88.
                ImageClassifierResult scene = result.ClassifierResult.Find(r => string.Equals(r.Mode, ema.Name, StringComparison.OrdinalIgnoreCase));
                double score = scene?.Score ?? 0;
                GetEMA(ema, score);
                GetRawEMA(ema, score);
                // Strict greater-than keeps the earlier entry on ties, so list order decides.
                // topScore is the top entry's score in this result, not the highest score in it.
                if (top == null || ema.CurrentPS > top.CurrentPS)
                {
                    top = ema;
                    topScore = score;
                }
            }

            // Reached only when emaList is empty.
            if (top == null)
            {
                return previousMode;
            }
            if (IsPScoreOverThreshold(top, topScore))
            {
                return OverThresholdProcess(top);
            }
            // BelowThresholdProcess may change previousMode, so it is read after the call.
            BelowThresholdProcess(top);
            return previousMode;
        }
        #endregion

        #region Set Default Mode

        /// <summary>
        /// Tells the caller whether the last mode applied was the default.
        /// </summary>
        public bool GetDefaultModeFlag()
        {
            return isSetToDefault;
        }

        /// <summary>
        /// Passes the reset to the VCPAPI instance this helper sends all mode changes through.
        /// </summary>
        public void ResetPreviousMode()
        {
            vcpAPI.ResetPreviousSetMode();
        }

        #endregion

        #region Check User Enable Mode
        /// <summary>
        /// Uses the first settings row with that mode, and a mode with no row counts as disabled.
        /// The list must have been synced first: a null list throws, which the calling step
        /// catches, logs, and answers with previousMode.
        /// </summary>
        private bool isTargetModeEnabled(SplendidGroup mode)
        {
            foreach (var item in aiModeEnableSettingsList)
            {
                if (item.Name == mode)
                {
                    return item.IsEnable;
                }
            }
            return false;

        }
        #endregion

    }

}
