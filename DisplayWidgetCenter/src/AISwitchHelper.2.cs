/*
 * Drives automatic picture-mode switching for one monitor from AI classifier scores, and doubles
 * as the per-mode setting record stored as JSON. The static methods load and save the list of
 * modes with their enabled and default flags under UserConfig in the working directory, writing
 * defaults when the file is missing. An instance first receives the monitor handle and that list;
 * then an EMA tracker per category smooths the scores, IsPScoreOverThreshold decides, and the Over
 * and Below methods apply a mode through VCPAPI. previousMode, noGroupCnt and isSetToDefault carry
 * state between calls, so one instance should follow one monitor's stream of results.
 */
using System;
using System.Collections.Generic;

using Serilog;
using System.Text.Json;
using System.IO;

namespace DisplayWidgetCenter
{
    public class AISwitchHelper
    {
        /// <summary>
        /// Counts consecutive BelowThresholdProcess calls that did not stay in the current mode;
        /// once it exceeds nThreshold the default mode is applied.
        /// </summary>
        private int noGroupCnt = 0;
        private int nThreshold = 5;
        private VCPAPI vcpAPI = new VCPAPI();
        private IntPtr hMonitor = IntPtr.Zero;

        /// <summary>
        /// Set by SyncAiModeEnableSettings; isTargetModeEnabled reads it, so that call must come
        /// before any over-threshold processing.
        /// </summary>
        private List<AISwitchHelper> aiModeEnableSettingsList;
        /// <summary>
        /// First entry flagged IsSetDefault, or None when no entry is flagged.
        /// </summary>
        private SplendidGroup DefaultMode = SplendidGroup.None;
        private SplendidGroup previousMode = SplendidGroup.None;

        private bool isSetToDefault = false;

        /// <summary>
        /// Only these public properties go into the JSON file; the private switching state is never
        /// saved.
        /// </summary>
        public int Index { get; set; }
        public SplendidGroup Name { get; set; }
        public Boolean IsEnable { get; set; }
        public bool IsSetDefault { get; set; }

        public AISwitchHelper() { }
        public AISwitchHelper(int index, SplendidGroup name, Boolean isEnable, bool isSetDefault)
        {
            Index = index;
            Name = name;
            IsEnable = isEnable;
            IsSetDefault = isSetDefault;
        }

        /// <summary>
        /// Creates UserConfig when needed so later reads and writes do not fail on a missing
        /// directory.
        /// </summary>
        private static string GetAiVisualFilePath()
        {
            var directory = Path.Combine(Directory.GetCurrentDirectory(), @"UserConfig");
            var filePath1 = Path.Combine(directory, @"DisplayAiVisual.json");

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return filePath1;
        }

        /// <summary>
        /// Writes the eight default modes, with Cinema and User disabled and none marked as
        /// default, and returns them.
        /// </summary>
        private static List<AISwitchHelper> CreateAiVisualFile()
        {
            //建立預設檔案
            List<AISwitchHelper> aiSwitchList = new List<AISwitchHelper>()
            {
                new AISwitchHelper(1, SplendidGroup.RTS, true, false),
                new AISwitchHelper(2, SplendidGroup.FPS, true, false),
                new AISwitchHelper(3, SplendidGroup.Cinema, false, false),
                new AISwitchHelper(4, SplendidGroup.Scenery, true, false),
                new AISwitchHelper(5, SplendidGroup.Racing, true, false),
                new AISwitchHelper(6, SplendidGroup.sRGB, true, false),
                new AISwitchHelper(7, SplendidGroup.MOBA, true, false),
                new AISwitchHelper(8, SplendidGroup.User, false, false),
            };

            SaveAiVisualModeSettings(aiSwitchList);


            return aiSwitchList;
        }

        public static List<AISwitchHelper> LoadAiVisualModeSettings()
        {
            List<AISwitchHelper> aiVisualConfigList = new List<AISwitchHelper>();

            try
            {
                var filePath = GetAiVisualFilePath();

                // The list returned by CreateAiVisualFile is ignored; the file just written is
                // read back below.
                if (!File.Exists(filePath)) { CreateAiVisualFile(); }

                //讀取檔案
                var readData = File.ReadAllText(filePath);

                // Serialising a null list writes the literal null, which would deserialise to
                // null, so such a file is replaced by the defaults.
                if (readData == "null") // 檔案內容為 null 時，視同沒有檔案重新建立
                {
                    if (File.Exists(filePath)) { File.Delete(filePath); }
                    CreateAiVisualFile();
                    readData = File.ReadAllText(filePath);
                }

                aiVisualConfigList = JsonSerializer.Deserialize<List<AISwitchHelper>>(readData);

            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::LoadAiVisual] Error: " + err.ToString());
            }

            // On a read or parse error the empty list created above is returned instead.
            return aiVisualConfigList;
        }

        public static void SaveAiVisualModeSettings(List<AISwitchHelper> aiList)
        {
            var filePath = GetAiVisualFilePath();

            try
            {
                // Errors are only logged; the caller gets no signal that the save failed.
                var writeJson = JsonSerializer.Serialize(aiList);
                File.WriteAllText(filePath, writeJson);
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::SaveAiVisualSettings] Error: " + err.ToString());
            }
        }

        public void SyncTargetMonitorHandler(IntPtr ptr)
        {
            hMonitor = ptr;
        }

        public void SyncAiModeEnableSettings(List<AISwitchHelper> aiModeEnableSettings)
        {
            aiModeEnableSettingsList = aiModeEnableSettings;
            // DefaultMode is recomputed on every call, so a change of the default entry takes
            // effect only after this call.
            DefaultMode = GetDefaultModeFromList(aiModeEnableSettingsList);
        }

        private SplendidGroup GetDefaultModeFromList(List<AISwitchHelper> list)
        {
            if (list == null)
            {
                return SplendidGroup.None;
            }

            // The first flagged entry wins when several are flagged.
            foreach (var item in list)
            {
                Log.Debug("[DisplayWidgetCenter::GetDefaultModeFromList] GetDefaultModeFromList: " + item.Name.ToString() + ",  IsSetDefault: " + item.IsSetDefault.ToString());
                if (item.IsSetDefault)
                {
                    return item.Name;
                }
            }

            return SplendidGroup.None;
        }

        /// <summary>
        /// Returns fresh trackers with every score at zero. Alpha is the weight of the newest
        /// score, so a higher Alpha reacts faster; several scene trackers map to Scenery with
        /// threshold 60, while the Scenery tracker itself uses 75.
        /// </summary>
        public List<EMA> InitialEMAListToDefault()
        {
            List<AISwitchHelper.EMA> emaInitVaule = new List<AISwitchHelper.EMA>()
            {
                new AISwitchHelper.EMA { Name = "FPS", ModeName = SplendidGroup.FPS, Threshold = 65.0, Alpha =0.6, Value = 0.0, CurrentPS= 0.0, PreviousPS = 0.0, CurrentRawS=0.0, PreviousRawS=0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Moba", ModeName = SplendidGroup.MOBA, Threshold =75.0, Alpha =0.65, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},

                new AISwitchHelper.EMA { Name = "Office", ModeName = SplendidGroup.sRGB, Threshold =70.0, Alpha =0.55, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Racing", ModeName = SplendidGroup.Racing, Threshold =65.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                // rts 
                new AISwitchHelper.EMA { Name = "RPG", ModeName = SplendidGroup.RTS, Threshold =65.0, Alpha =0.55, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},

                // sence
                new AISwitchHelper.EMA { Name = "Sky", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Sea", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Forest", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Mountain", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Snow", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "City", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Country", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Aurora", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
                new AISwitchHelper.EMA { Name = "Undersea", ModeName = SplendidGroup.Scenery, Threshold =60.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},

                new AISwitchHelper.EMA { Name = "Scenery", ModeName = SplendidGroup.Scenery, Threshold =75.0, Alpha =0.6, Value=0.0, CurrentPS=0.0, PreviousPS=0.0, CurrentRawS = 0.0, PreviousRawS = 0.0, IsSetMode = false},
            };

            return emaInitVaule;
        }

        /// <summary>
        /// Smooths as Alpha times the new score plus (1 - Alpha) times the previous value; with
        /// Alpha 0.6, starting from 0, two scores of 80 give 48 and then 67.2. The result is kept
        /// in both CurrentPS and PreviousPS for the next call, and IsSetMode is cleared until a
        /// mode is applied again.
        /// </summary>
        public double GetEMA(EMA ema, double currentScore)
        {
            try
            {
                ema.CurrentPS = (ema.Alpha * currentScore) + ((1 - ema.Alpha) * ema.PreviousPS);
                ema.PreviousPS = ema.CurrentPS;

                ema.IsSetMode = false;

                return ema.Value;
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::GetEMA] Error: " + err.ToString());
                return ema.Value;
            }
        }

        /// <summary>
        /// Same smoothing as GetEMA on the separate raw track, CurrentRawS and PreviousRawS, which
        /// BelowThresholdProcess compares with 50.
        /// </summary>
        public double GetRawEMA(EMA ema, double currentScore)
        {
            try
            {
                // A NaN history would make every later value NaN, so it is reset to 0 before
                // smoothing.
                if (double.IsNaN(ema.PreviousRawS))
                {
                    ema.PreviousRawS = 0;
                }
                ema.CurrentRawS = (ema.Alpha * currentScore) + ((1 - ema.Alpha) * ema.PreviousRawS);
                ema.PreviousRawS = ema.CurrentRawS;

                ema.IsSetMode = false;

                return ema.Value;
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::GetRawEMA] Error: " + err.ToString());
                return ema.Value;
            }
        }

        /// <summary>
        /// Applies the tracker's mode when the settings enable it, otherwise the default mode, and
        /// resets the below-threshold count. Unlike OverThresholdProcess, previousMode changes only
        /// when the tracker's own mode is applied, and the default is returned when it is not. On
        /// an exception the last recorded mode is returned.
        /// </summary>
        public SplendidGroup OverThresholdRawProcess(EMA ema)
        {
            try
            {
                noGroupCnt = 0;
                if (isTargetModeEnabled(ema.ModeName))
                {
                    // target mode //
                    vcpAPI.SetGameVisualByGroup(hMonitor, ema.ModeName, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    ema.IsSetMode = true;

                    isSetToDefault = false;

                    previousMode = ema.ModeName;
                    return previousMode;
                }
                else
                {
                    // target default //
                    vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                    isSetToDefault = true;

                    return DefaultMode;
                }


            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::OverThresholdProcess] Error: " + err.ToString());
                return previousMode;
            }


        }

        /// <summary>
        /// Applies DefaultMode at once, without waiting for repeated misses, and resets the miss
        /// counter.
        /// </summary>
        public SplendidGroup NoOverThresholdRawProcess()
        {
            try
            {
                // target default //
                vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);
                noGroupCnt = 0;
                isSetToDefault = true;

                return DefaultMode;
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::NoOverThresholdRawProcess] Error: " + err.ToString());
                return previousMode;
            }


        }

        /// <summary>
        /// Both the smoothed and the current score must reach the threshold, so one high score
        /// after low ones does not pass: for FPS at 65 with Alpha 0.6, a first score of 80 gives a
        /// smoothed 48 and false, a second gives 67.2 and true.
        /// </summary>
        public bool IsPScoreOverThreshold(EMA ema, double currentScore)
        {
            bool isOverThreshold = false;

            if (ema.CurrentPS >= ema.Threshold && currentScore >= ema.Threshold)
            {
                isOverThreshold = true;
            }
            else
            {
                isOverThreshold = false;
            }

            Log.Debug("[DisplayWidgetCenter::IsPScoreOverThreshold] Is Over Threshold: " + isOverThreshold.ToString());

            return isOverThreshold;
        }

        /// <summary>
        /// Records the tracker's mode as previousMode even when that mode is disabled and the
        /// default is applied instead, so BelowThresholdProcess can later treat it as the current
        /// mode.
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

                previousMode = ema.ModeName;

                noGroupCnt = 0;
                return previousMode;
            }
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::OverThresholdProcess] Error: " + err.ToString());
                return previousMode;
            }
        }

        /// <summary>
        /// Keeps the present mode while its raw score is 50 or above and it matches previousMode.
        /// Otherwise each call raises noGroupCnt until it passes nThreshold: from 0, six calls
        /// raise it to 6 and the seventh resets it and applies the default, or does nothing further
        /// when no default is set.
        /// </summary>
        public void BelowThresholdProcess(EMA ema)
        {
            try
            {
                if (ema.CurrentRawS >= 50 && previousMode == ema.ModeName)
                {
                    Log.Debug("[DisplayWidgetCenter::BelowThresholdProcess] Stay in Current Mode !! ");
                }
                else
                {
                    if (noGroupCnt > nThreshold)
                    {
                        noGroupCnt = 0;
                        if (DefaultMode == SplendidGroup.None)
                        {
                            return;
                        }

                        vcpAPI.SetGameVisualByGroup(hMonitor, DefaultMode, ProductLine.Gaming, DisplayVariables.IsSRGBCalibration, true);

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
            catch (Exception err)
            {
                Log.Error("[DisplayWidgetCenter::BelowThresholdProcess] Error: " + err.ToString());
            }

        }

        /// <summary>
        /// True after the last switch went to the default mode, false after a tracker's own mode
        /// was applied.
        /// </summary>
        public bool GetDefaultModeFlag()
        {
            return isSetToDefault;
        }

        public void ResetPreviousMode()
        {
            vcpAPI.ResetPreviousSetMode();
        }

        /// <summary>
        /// Modes absent from the list count as disabled; the first matching entry decides.
        /// </summary>
        private bool isTargetModeEnabled(SplendidGroup mode)
        {
            foreach (var model in aiModeEnableSettingsList)
            {
                if (model.Name == mode)
                {
                    return model.IsEnable;
                }
            }
            return false;
        }


        /// <summary>
        /// Per-category tracker: Threshold and Alpha are fixed settings, the PS and RawS pairs hold
        /// two independently smoothed scores, and IsSetMode marks that this tracker's mode was the
        /// one just applied.
        /// </summary>
        public class EMA
        {
            public string Name { get; set; }
            public SplendidGroup ModeName { get; set; }
            public double Threshold { get; set; }
            public double Alpha { get; set; }
            public double Value { get; set; }
            public double CurrentPS { get; set; }
            public double PreviousPS { get; set; }

            public double CurrentRawS { get; set; }
            public double PreviousRawS { get; set; }

            public bool IsSetMode { get; set; }
        }
    }
}
