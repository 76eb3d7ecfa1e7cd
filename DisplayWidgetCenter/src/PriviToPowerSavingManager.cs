/*
 * Drives a monitor's battery, power-delivery and idle-dimming features through VCP reads and
 * writes on one monitor handle. The boolean toggles queue thread-pool work that backs up the
 * current hardware value on enable and writes it back on disable. All of them except the
 * refresh-rate toggle also start or stop one shared five-second DispatcherTimer, while the two
 * index properties only map an index to a percentage threshold. Each tick re-evaluates dimming
 * from window and cursor placement on the target screen. The battery features are evaluated on the
 * third tick after the timer starts and then every 60 ticks, using battery levels refreshed just
 * before. SyncDisplayIntptr supplies the handle and model name that every hardware call reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;
using Serilog;
using Serilog.Debugging;
using System.Drawing;
using System.Linq;
using System.Runtime.Remoting.Contexts;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Holds one monitor handle and the backups needed to undo each feature; each instance owns its
    /// own timer, while IsPowerSavingExecutedByPSManager is static and so shared by all instances.
    /// </summary>
    public class PriviToPowerSavingManager
    {
        /// <summary>
        /// Monitor handle passed to every VCP read and write; it stays IntPtr.Zero until
        /// SyncDisplayIntptr is called.
        /// </summary>
        private IntPtr hMonitor;
        private string modelName;
        /// <summary>
        /// True while CheckTimer is running, so repeated enable calls neither reload capabilities
        /// nor restart the timer.
        /// </summary>
        private bool isSetTimer = false;
        /// <summary>
        /// Set when the timer starts so the first battery evaluation happens at tick count 2
        /// instead of waiting for 60; cleared after that first evaluation or when the timer stops.
        /// </summary>
        private bool isFirstEnableCounter = false;
        /// <summary>
        /// Ticks since the last battery evaluation; at five seconds per tick, 60 ticks is five
        /// minutes.
        /// </summary>
        private int checkBatteryCount = 0;
        /// <summary>
        /// Brightness to return to when the target screen is in use again; recorded on dimming
        /// enable and again each time the screen is dimmed.
        /// </summary>
        private uint previousBrightness;
        /// <summary>
        /// Brightness that dimming ramps down to, on the same 0 to 100 scale that
        /// SetStepToTargetBrightness clamps to.
        /// </summary>
        private uint dimBrightness = 10;
        /// <summary>
        /// Index into Screen.AllScreens watched by dimming, captured from
        /// DisplayVariables.ScreenIdx when dimming is enabled and kept until the next enable.
        /// </summary>
        private int targetScreenIndex = -1;
        /// <summary>
        /// Band applied by ActivateBalancedLaptopBattery: 0 for 30 percent or less, 1 for above 30
        /// up to 50, 2 above 50, and -1 when no band is applied, as after charging or disabling.
        /// </summary>
        private int currentBatteryLevelRange = -1;
        /// <summary>
        /// Last screen state acted on by ActivateDimmingBrightness; a tick that sees the same state
        /// again does nothing.
        /// </summary>
        private behavior previousForegroundStatus = behavior.None;
        private VCPAPI vcpAPI = new VCPAPI();
        private HDRInfo getHDRInfo = new HDRInfo();
        private DispatcherTimer CheckTimer = new DispatcherTimer();
        private CapabilityConfigManager capabilityConfig = new CapabilityConfigManager();
        /// <summary>
        /// Win32 flag value telling MonitorFromPoint and MonitorFromWindow to fall back to the
        /// nearest monitor instead of returning null.
        /// </summary>
        private const uint MONITOR_DEFAULTTONEAREST = 2;
        //PD Protocol
        List<uint> pdInSubKey = new List<uint>();
        /// <summary>
        /// This list and pdInSubKey are both cleared and refilled by GetPowerDeliveryCapability
        /// each time the timer starts, keeping the order given in the capability string.
        /// </summary>
        List<uint> pdOutSubKey = new List<uint>();

        //RBL
        private int batteryLevelThreshold;
        /// <summary>
        /// Percentage set through StopPowerDeliveryIndex, where index 0 to 5 gives 10 to 60; at or
        /// below it, PD output is switched to 0. It starts at 0, so before an index is set only a
        /// monitor battery reading of 0 meets it.
        /// </summary>
        private int stopPowerDeliveryLevel;
        /// <summary>
        /// Set while ActivateBatteryMode holds brightness at its cap, and cleared when the cap is
        /// lifted or the feature is disabled; being public and static, it is shared across
        /// instances.
        /// </summary>
        public static bool IsPowerSavingExecutedByPSManager = false;
        /// <summary>
        /// Whether the brightness cap is currently applied; it gates the backup and the restore so
        /// each happens once per transition.
        /// </summary>
        private bool isExecutedPowerSaving = false;
        /// <summary>
        /// Like isExecutedPowerSaving, these two flags record whether a feature's change is in
        /// effect, so the change and its undo each happen once per crossing of the threshold.
        /// </summary>
        private bool isExecutedOptimizedBatteryCharging = false;
        private bool isExecutedStopPowerDelivery = false;

        //Backup Settings
        private uint backupPowerSavingSettings;
        /// <summary>
        /// Brightness to restore when the cap is lifted; taken on feature enable and again just
        /// before the cap is applied.
        /// </summary>
        private uint backupPowerSavingBrightness;
        /// <summary>
        /// PD input value shared by OptimizedBatteryCharging and BalancedLaptopBattery: whichever
        /// is enabled first records it, and it is written back only when the last of the two is
        /// disabled.
        /// </summary>
        private uint backupPowerDeliveryInSettings;
        /// <summary>
        /// PD output value read when StopPowerDelivery is enabled and written back when output is
        /// resumed or the feature is disabled.
        /// </summary>
        private uint backupPowerDeliveryOutSettings;
        /// <summary>
        /// Refresh rate of the screen at DisplayVariables.ScreenIdx, recorded when
        /// ReduceRefreshRate is enabled and restored when it is disabled.
        /// </summary>
        private int backupRefreshRateSettings;
        private int systemBatteryRemaining;
        /// <summary>
        /// System power source and charge percentage, refreshed by
        /// GetSystemBatteryStatusAndSetParameters before each battery evaluation;
        /// ActivateBalancedLaptopBattery decides from them.
        /// </summary>
        private PowerStatus.PowerLineStatus systemPowerLineStatus = PowerStatus.PowerLineStatus.Unknown;
        private float systemBatteryLevel;
        /// <summary>
        /// Monitor battery percentage read over VCP at timer start and before each battery
        /// evaluation; a read that fails on every attempt yields 0.
        /// </summary>
        private uint privitoBatteryLevel = 0;

        #region Defined Parameters
        /// <summary>
        /// Result of the screen checks. None means the screen index was out of range, the monitor
        /// could not be resolved, or a check threw, and ActivateDimmingBrightness takes no action
        /// on it.
        /// </summary>
        private enum behavior
        {
            None = 0,
            NoForegroundWindowActive,
            ForegroundInPriviTo,
            ForegroundInOtherScreen,
            WindowOrMouseInPriviTo,
            WithoutWindowMouseInPriviTo
        }
        #endregion

        #region Properties

        private bool _batteryModeEnable;
        /// <summary>
        /// Setter side effects fire only when the value actually changes, so assigning the same
        /// value twice does not re-run the backup or the restore; every property in this region
        /// follows the same pattern.
        /// </summary>
        public bool BatteryModeEnable
        {
            get => _batteryModeEnable;
            set
            {
                if (_batteryModeEnable != value)
                {
                    _batteryModeEnable = value;
                    BatteryModeChanged();
                }
            }
        }

        private int _remainingBatteryIndex;
        /// <summary>
        /// Assigning an index recomputes batteryLevelThreshold synchronously, unlike the boolean
        /// toggles, which queue their work.
        /// </summary>
        public int RemainingBatteryIndex
        {
            get => _remainingBatteryIndex;
            set
            {
                if (_remainingBatteryIndex != value)
                {
                    _remainingBatteryIndex = value;
                    RemainingBatteryIndexChanged();
                }
            }
        }

        private bool _optimizedBatteryChargingEnable;
        public bool OptimizedBatteryChargingEnable
        {
            get => _optimizedBatteryChargingEnable;
            set
            {
                if (_optimizedBatteryChargingEnable != value)
                {
                    _optimizedBatteryChargingEnable = value;
                    OptimizedBatteryChargingChanged();
                }
            }
        }

        private bool _balancedLaptopBatteryEnable;
        public bool BalancedLaptopBatteryEnable
        {
            get => _balancedLaptopBatteryEnable;
            set
            {
                if (_balancedLaptopBatteryEnable != value)
                {
                    _balancedLaptopBatteryEnable = value;
                    BalancedLaptopBatteryChanged();
                }
            }
        }

        private bool _reduceRefreshRateEnable;
        public bool ReduceRefreshRateEnable
        {
            get => _reduceRefreshRateEnable;
            set
            {
                if (_reduceRefreshRateEnable != value)
                {
                    _reduceRefreshRateEnable = value;
                    ReduceRefreshRateChanged();
                }
            }
        }

        private bool _stopPowerDeliveryEnable;
        public bool StopPowerDeliveryEnable
        {
            get => _stopPowerDeliveryEnable;
            set
            {
                if (_stopPowerDeliveryEnable != value)
                {
                    _stopPowerDeliveryEnable = value;
                    StopPowerDeliveryChanged();
                }
            }
        }

        private int _stopPowerDeliveryIndex;
        public int StopPowerDeliveryIndex
        {
            get => _stopPowerDeliveryIndex;
            set
            {
                if (_stopPowerDeliveryIndex != value)
                {
                    _stopPowerDeliveryIndex = value;
                    StopPowerDeliveryIndexChanged();
                }
            }
        }

        private bool _dimmingBrightnessEnable;
        public bool DimmingBrightnessEnable
        {
            get => _dimmingBrightnessEnable;
            set
            {
                if (_dimmingBrightnessEnable != value)
                {
                    _dimmingBrightnessEnable = value;
                    DimmingBrightnessChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// Only sets the timer's interval and handler; nothing runs until a feature toggle calls
        /// SetCheckTimer(true).
        /// </summary>
        public PriviToPowerSavingManager()
        {
            CheckForegroundStatus_Procedure();
        }

        /// <summary>
        /// Supplies the handle and model name that every VCP, HDR and capability call reads;
        /// features enabled before this call act on IntPtr.Zero.
        /// </summary>
        public void SyncDisplayIntptr(IntPtr ptr, string model)
        {
            hMonitor = ptr;
            modelName = model;
        }

        /// <summary>
        /// Looks up the capability entry by the cleaned model name and refills both PD lists from
        /// its comma-separated hex strings. If the lookup or the logging throws, the error is
        /// logged and the lists keep whatever they held before.
        /// </summary>
        private void GetPowerDeliveryCapability()
        {
            try
            {
                capabilityConfig = CapabilityConfigManager.GetCapConfigByModelName(Utils.ExtractAndCleanString(modelName));
                Log.Information("[DisplayWidgetCenter::GetPowerDeliveryCapability] PowerDeliveryInput: " + capabilityConfig.PowerDeliveryInput);
                Log.Information("[DisplayWidgetCenter::GetPowerDeliveryCapability] PowerDeliveryOutput: " + capabilityConfig.PowerDeliveryOutput);
                ConvertStringToList(capabilityConfig.PowerDeliveryInput, pdInSubKey);
                ConvertStringToList(capabilityConfig.PowerDeliveryOutput, pdOutSubKey);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::GetPowerDeliveryCapability] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Parses a comma-separated list of hex numbers into targetList, replacing its contents.
        /// Tokens are trimmed and parsed with NumberStyles.HexNumber, and tokens that fail to parse
        /// are dropped without a log entry, so "A, 1F, zz" yields [10, 31]. A null or empty string
        /// leaves the list empty.
        /// </summary>
        public void ConvertStringToList(string inputString, List<uint> targetList)
        {
            // Cleared first so an empty input, or one where no token parses, leaves an empty list
            // rather than stale values.
            targetList.Clear();

            if (string.IsNullOrEmpty(inputString))
            {
                Log.Information("[DisplayWidgetCenter::ConvertStringToList] inputString is empty !");
                return;
            }

            try
            {
                var hexValues = inputString.Split(',')
                                    .Select(s => s.Trim());

                foreach (var hex in hexValues)
                {

                    if (uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint value))
                    {
                        targetList.Add(value);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ConvertStringToList] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Enable records the current brightness as the restore point and starts the timer; disable
        /// writes that restore point back, clears both cap flags and asks the timer to stop. The
        /// restore is written on disable even if the cap was never applied, in which case it is the
        /// brightness from enable time.
        /// </summary>
        private void BatteryModeChanged()
        {
            try
            {
                // Queued to the thread pool so the setter returns before the VCP calls, which
                // retry with sleeps.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::PowerSavinChanged] PowerSavingEnable: " + BatteryModeEnable);
                    if (BatteryModeEnable)
                    {
                        backupPowerSavingBrightness = GetCurrentBrightness();
                        SetCheckTimer(true);
                    }
                    else
                    {
                        SetBackBrightness(backupPowerSavingBrightness);
                        isExecutedPowerSaving = false;
                        IsPowerSavingExecutedByPSManager = false;
                        SetCheckTimer(false);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::PowerSavinChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Maps index 0 to 5 onto 10 to 60 percent in steps of 10; for example, index 2 gives 30.
        /// Any other index leaves batteryLevelThreshold unchanged, and the log records that
        /// unchanged value.
        /// </summary>
        private void RemainingBatteryIndexChanged()
        {
            try
            {
                switch (RemainingBatteryIndex)
                {
                    case 0:
                        batteryLevelThreshold = 10;
                        break;
                    case 1:
                        batteryLevelThreshold = 20;
                        break;
                    case 2:
                        batteryLevelThreshold = 30;
                        break;
                    case 3:
                        batteryLevelThreshold = 40;
                        break;
                    case 4:
                        batteryLevelThreshold = 50;
                        break;
                    case 5:
                        batteryLevelThreshold = 60;
                        break;
                }
                Log.Information("[DisplayWidgetCenter::RemainingBatteryIndexChanged] RemainingBatteryIndex: " + RemainingBatteryIndex + ", BatteryLevelThreshold: " + batteryLevelThreshold);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::RemainingBatteryIndexChanged] Error: " + e.ToString());
            }
        }
            
        /// <summary>
        /// Backs up the PD input on enable only when BalancedLaptopBattery is off, because that
        /// feature shares backupPowerDeliveryInSettings, and writes it back on disable only when
        /// BalancedLaptopBattery is off. For example, enabling this, then BalancedLaptopBattery,
        /// then disabling this, then BalancedLaptopBattery writes the value saved in the first step
        /// exactly once, in the last step.
        /// </summary>
        private void OptimizedBatteryChargingChanged()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::OptimizedBatteryChargingChanged] OptimizedBatteryChargingEnable: " + OptimizedBatteryChargingEnable);

                    if (OptimizedBatteryChargingEnable)
                    {
                        // Both BatteryModefunction and OptimizedBatteryCharging need to backup, but only one need to set back
                        if (!BalancedLaptopBatteryEnable)
                        {
                            backupPowerDeliveryInSettings = GetPowerDeliveryInStatus();
                        }

                        SetCheckTimer(true);
                    }
                    else
                    {
                        if (!BalancedLaptopBatteryEnable)
                        {
                            SetPowerDeliveryIn(backupPowerDeliveryInSettings);
                        }

                        // Cleared so that a later enable starts from the not-applied state and can
                        // apply the switch again.
                        isExecutedOptimizedBatteryCharging = false;
                        SetCheckTimer(false);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::OptimizedBatteryChargingChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Mirror of OptimizedBatteryChargingChanged for the shared PD input backup. Disabling also
        /// resets currentBatteryLevelRange to -1, so the next enable treats any system battery
        /// level as a band change and acts on its first evaluation.
        /// </summary>
        private void BalancedLaptopBatteryChanged()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::BalancedLaptopBatteryChanged] BalancedLaptopBatteryEnable: " + BalancedLaptopBatteryEnable);

                    if (BalancedLaptopBatteryEnable)
                    {
                        // Both BatteryModefunction and OptimizedBatteryCharging need to backup, but only one need to set back
                        if (!OptimizedBatteryChargingEnable)
                        {
                            backupPowerDeliveryInSettings = GetPowerDeliveryInStatus();
                        }

                        SetCheckTimer(true);
                    }
                    else
                    {
                        currentBatteryLevelRange = -1;
                        if (!OptimizedBatteryChargingEnable)
                        {
                            SetPowerDeliveryIn(backupPowerDeliveryInSettings);
                        }
                        SetCheckTimer(false);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::BalancedLaptopBatteryChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Only records or restores the refresh rate of the screen at DisplayVariables.ScreenIdx;
        /// it neither starts nor stops the timer.
        /// </summary>
        private void ReduceRefreshRateChanged()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::StopPowerDeliveryChanged] ReduceRefreshRateChanged: " + ReduceRefreshRateEnable);
                    if (ReduceRefreshRateEnable)
                    {
                        // DisplayVariables.ScreenIdx is read separately on enable and on disable,
                        // so both steps use whatever screen it names at that moment.
                        backupRefreshRateSettings = DisplayRefreshRateHelper.GetCurrentRefreshRate(Screen.AllScreens[DisplayVariables.ScreenIdx].DeviceName);
                    }
                    else
                    {
                        DisplayRefreshRateHelper.SetRefreshRate(Screen.AllScreens[DisplayVariables.ScreenIdx].DeviceName, backupRefreshRateSettings);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::StopPowerDeliveryChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Enable records the PD output setting before the timer can switch it off; disable writes
        /// it back, clears the applied flag and asks the timer to stop.
        /// </summary>
        private void StopPowerDeliveryChanged()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::StopPowerDeliveryChanged] StopPowerDeliveryEnable: " + StopPowerDeliveryEnable);
                    if (StopPowerDeliveryEnable)
                    {
                        backupPowerDeliveryOutSettings = GetPowerDeliveryOutputStatus();
                        SetCheckTimer(true);
                    }
                    else
                    {
                        SetPowerDeliveryOutput(backupPowerDeliveryOutSettings);
                        isExecutedStopPowerDelivery = false; 
                        SetCheckTimer(false);
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::StopPowerDeliveryChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Same 0 to 5 onto 10 to 60 percent mapping as RemainingBatteryIndexChanged, feeding
        /// stopPowerDeliveryLevel; any other index keeps the previous level.
        /// </summary>
        private void StopPowerDeliveryIndexChanged()
        {
            try
            {
                switch (StopPowerDeliveryIndex)
                {
                    case 0:
                        stopPowerDeliveryLevel = 10;
                        break;
                    case 1:
                        stopPowerDeliveryLevel = 20;
                        break;
                    case 2:
                        stopPowerDeliveryLevel = 30;
                        break;
                    case 3:
                        stopPowerDeliveryLevel = 40;
                        break;
                    case 4:
                        stopPowerDeliveryLevel = 50;
                        break;
                    case 5:
                        stopPowerDeliveryLevel = 60;
                        break;
                }
                Log.Information("[DisplayWidgetCenter::StopPowerDeliveryIndexChanged] StopPowerDeliveryIndex: " + StopPowerDeliveryIndex + ", StopPowerDeliveryLevel: " + stopPowerDeliveryLevel);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::StopPowerDeliveryIndexChanged] Error: " + e.ToString());
            }
        }


        /// <summary>
        /// Enable fixes the screen to watch, turns HDR off if it is on, and records the brightness
        /// to restore. Disable stops the timer if no other feature needs it and ramps back to that
        /// recorded brightness. The ramp on disable starts from dimBrightness, not from the value
        /// read, and is skipped when the read already matches.
        /// </summary>
        private void DimmingBrightnessChanged()
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Log.Information("[DisplayWidgetCenter::DimmingBrightnessChanged] DimmingBrightnessEnable: " + DimmingBrightnessEnable);

                    if(DimmingBrightnessEnable)
                    {
                        targetScreenIndex = DisplayVariables.ScreenIdx;
                        // HDR is switched off and the thread waits three seconds before brightness
                        // is sampled, so the sample is taken after the switch rather than during
                        // it.
                        if (GetHDRStatus())
                        {
                            DisableHDRStatus();
                            Thread.Sleep(3 * 1000);
                        }
                        previousBrightness = GetCurrentBrightness();
                        SetCheckTimer(true);
                    }
                    else
                    {
                        // The timer stops only if no other feature is enabled; ticks stop dimming
                        // either way because DimmingBrightnessEnable is already false here.
                        SetCheckTimer(false);
                        if(GetCurrentBrightness() != previousBrightness) 
                        {
                            SetStepToTargetBrightness(dimBrightness, previousBrightness);
                        }
                        
                        // Reset to None so the first tick after a later enable acts whatever the
                        // screen state is.
                        previousForegroundStatus = behavior.None;
                    }
                });
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::DimmingBrightnessChanged] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Sets a five-second interval and attaches the tick handler; DispatcherTimer raises Tick
        /// on the dispatcher of the thread that created it, here the constructing thread.
        /// </summary>
        private void CheckForegroundStatus_Procedure()
        {
            CheckTimer.Interval = TimeSpan.FromSeconds(5);

            CheckTimer.Tick += new EventHandler(BatterySavingCheckingProcess);
        }

        /// <summary>
        /// Enable starts the timer only when it is not already running, first reloading PD
        /// capabilities and, if a battery feature is on, taking fresh battery readings. Disable
        /// stops it only when none of the five timer features is still enabled, so each toggle can
        /// call this without checking the others.
        /// </summary>
        public void SetCheckTimer(bool isEnable)
        {
            // Every call resets the counter, including calls that change nothing else, so toggling
            // any feature pushes the next periodic battery evaluation back to 60 ticks unless the
            // first-run evaluation is still pending.
            checkBatteryCount = 0;
            if (isEnable && !isSetTimer)
            {
                GetPowerDeliveryCapability();
                if (BatteryModeEnable || OptimizedBatteryChargingEnable || BalancedLaptopBatteryEnable || StopPowerDeliveryEnable)
                {
                    GetSystemBatteryStatusAndSetParameters(); 
                    privitoBatteryLevel = GetPriviToBatteryLevel();
                }

                CheckTimer.Start();
                isSetTimer = true;
                // Arms the early evaluation: the first battery check runs on the third tick, about
                // 15 seconds after start, instead of after 60 ticks.
                isFirstEnableCounter = true;
                Log.Information("[DisplayWidgetCenter::SetCheckTimer] ZenSreen Battery Setting Timer Start");
            }
            else if (!isEnable && isSetTimer)
            {
                if (BatteryModeEnable || OptimizedBatteryChargingEnable || BalancedLaptopBatteryEnable || StopPowerDeliveryEnable || DimmingBrightnessEnable)
                {
                    return;
                }
                CheckTimer.Stop();
                isSetTimer = false;
                isFirstEnableCounter = false;
                Log.Information("[DisplayWidgetCenter::SetCheckTimer] ZenSreen Battery Setting Timer Stop");
            }
        }

        /// <summary>
        /// Tick handler, run every five seconds on the dispatcher thread; it queues all of its work
        /// to the thread pool so the VCP retries and window scans do not block that thread.
        /// </summary>
        private void BatterySavingCheckingProcess(object sender, EventArgs e)
        {
            try
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    // Dimming is evaluated on every tick, so it follows window and cursor changes
                    // within about five seconds.
                    if (DimmingBrightnessEnable)
                    {
                        ActivateDimmingBrightness();
                    }

                    // Battery features run when the counter reaches 60, or at 2 while the
                    // first-run flag is set. Trace from a fresh start: ticks see 0, 1, then 2 and
                    // evaluate; the counter climbs to 60, that tick evaluates and resets to 0, and
                    // the increment below makes it 1, so later evaluations come every 60 ticks,
                    // about five minutes.
                    if ((checkBatteryCount >= 60) || ((checkBatteryCount == 2) && isFirstEnableCounter))
                    {
                        // Readings are refreshed once here so all four features below decide on
                        // the same snapshot of system and monitor battery levels.
                        if (BatteryModeEnable || OptimizedBatteryChargingEnable || BalancedLaptopBatteryEnable || StopPowerDeliveryEnable)
                        {
                            GetSystemBatteryStatusAndSetParameters(); 
                            privitoBatteryLevel = GetPriviToBatteryLevel();
                        }

                        if (BatteryModeEnable)
                        {
                            ActivateBatteryMode();
                        }

                        if (OptimizedBatteryChargingEnable)
                        {
                            ActivateOptimizedBatteryCharging();
                        }

                        if (BalancedLaptopBatteryEnable)
                        {
                            ActivateBalancedLaptopBattery();
                        }

                        if (StopPowerDeliveryEnable)
                        {
                            ActivateStopPowerDelivery();
                        }

                        // The first-run evaluation does not reset the counter, so it keeps
                        // counting from 2 and the next evaluation comes at 60, 58 ticks later.
                        if (!isFirstEnableCounter)
                        {
                            checkBatteryCount = 0;
                        }
                        else
                        {
                            isFirstEnableCounter = false;
                        }
                    }
                    checkBatteryCount++;
                });
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::BatterySavingCheckingProcess] Error: " + ex.ToString());
                // Reached only if queuing the work item fails; the counter restarts, so the next
                // evaluation is a full 60 ticks away.
                checkBatteryCount = 0;
            }
        }

        /// <summary>
        /// Two-state dimmer driven by screen use. When a visible window or the cursor is on the
        /// target screen, brightness ramps back to previousBrightness; when neither is, or there is
        /// no foreground window, the current brightness is saved and the screen ramps down to
        /// dimBrightness. Each transition acts once because previousForegroundStatus is compared
        /// first.
        /// </summary>
        private void ActivateDimmingBrightness()
        {
            try
            {
                var foregroundStatus = IsForegroundWindowOnPriviTo(targetScreenIndex);

                if (foregroundStatus == behavior.WindowOrMouseInPriviTo)
                {
                    // Skip because has been adjusted.
                    if (previousForegroundStatus == foregroundStatus)
                    {
                        return;
                    }

                    // The restore ramp assumes the screen sits at dimBrightness and climbs from
                    // there; it is skipped when the current reading already equals the saved
                    // value.
                    if (GetCurrentBrightness() != previousBrightness)
                    {
                        SetStepToTargetBrightness(dimBrightness, previousBrightness);
                    }
                    previousForegroundStatus = foregroundStatus;
                }
                else if (foregroundStatus == behavior.WithoutWindowMouseInPriviTo
                    || foregroundStatus == behavior.NoForegroundWindowActive)
                {
                    // Skip because has been adjusted.
                    if (previousForegroundStatus == foregroundStatus)
                    {
                        return;
                    }

                    // Saved just before dimming, so the restore target follows any brightness
                    // change made while the screen was in use.
                    previousBrightness = GetCurrentBrightness();
                    SetStepToTargetBrightness(previousBrightness, dimBrightness);
                    previousForegroundStatus = foregroundStatus;
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivateDimmingBrightness] Error: " + e.ToString());
            }
        }

        // Get Brightness Value
        private uint GetCurrentBrightness()
        {
            // Up to four reads, sleeping Delay_Time between attempts but not before the first. If
            // every read fails it returns 0, which callers treat as a real reading. The other
            // status reads and GetPriviToBatteryLevel below use the same retry shape.
            uint currentValue = 0;
            uint maximumValue = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetBrightness(hMonitor, ref currentValue, ref maximumValue))
                {
                    Log.Information("[DisplayWidgetCenter::CheckForegroundWindowStatus] Get Brightness : " + currentValue);
                    break;
                }
            }

            return currentValue;
        }

        // Set Brightness Value
        private void SetBackBrightness(uint value)
        {
            // Writes the value with the same up-to-four-attempt retry as the reads, stopping at
            // the first success; a value that fails every attempt is dropped without a log entry.
            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.SetBrightness(hMonitor, value))
                {
                    break;
                }
            }
        }

        //Set Brightness Step
        private void SetStepToTargetBrightness(uint curBrightness, uint tarBrightness) // Set Brightness
        {
            // Walks brightness from curBrightness to tarBrightness in steps of 10 with 100 ms
            // between writes, clamping both ends to 100 and ending with an exact write of the
            // target. Example: 75 to 10 writes 65, 55, 45, 35, 25, 15, then 10, since 5 would pass
            // the target; that is seven writes and about 600 ms.
            try
            {
                int sign = tarBrightness > curBrightness ? 1 : -1;
                uint step = 10;

                if (curBrightness > 100)
                {
                    curBrightness = 100;
                }
                else if (curBrightness < 0)
                {
                    sign = 0;
                }

                if (tarBrightness > 100)
                {
                    tarBrightness = 100;
                }
                else if (tarBrightness < 0)
                {
                    tarBrightness = 0;
                }

                uint currentNumber = curBrightness;

                while (true)
                {
                    uint tempValue = (uint)(currentNumber + sign * step);

                    if ((sign > 0 && tempValue >= tarBrightness) ||
                        (sign < 0 && tempValue <= tarBrightness))
                    {
                        tempValue = tarBrightness;
                    }

                    vcpAPI.SetBrightness(hMonitor, tempValue);

                    currentNumber = tempValue;

                    if (currentNumber == tarBrightness)
                    {
                        break;
                    }

                    // The pause spaces the writes so the change is gradual; there is no pause
                    // after the final write because the loop breaks first.
                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SetStepToTargetBrightness] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns WindowOrMouseInPriviTo when the cursor lies inside the screen's working area,
        /// which excludes the taskbar, and WithoutWindowMouseInPriviTo otherwise; an out-of-range
        /// index or an exception yields None.
        /// </summary>
        private behavior IsMouseCursorOnScreen(int screenIndex)
        {
            try
            {
                Screen[] screens = Screen.AllScreens;

                if (screenIndex < 0 || screenIndex >= screens.Length)
                {
                    return behavior.None;
                }

                Screen targetScreen = screens[screenIndex];

                Point currentMousePosition = Control.MousePosition;

                if (targetScreen.WorkingArea.Contains(currentMousePosition))
                {
                    return behavior.WindowOrMouseInPriviTo;
                }
                else
                {
                    return behavior.WithoutWindowMouseInPriviTo;
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::IsMouseCursorOnScreen] Error: " + e.ToString());
                return behavior.None;
            }
        }

        /// <summary>
        /// Classifies the target screen: NoForegroundWindowActive when no window is in the
        /// foreground; otherwise WindowOrMouseInPriviTo if any visible, non-minimized window that
        /// is some process's main window sits on that screen's monitor, falling back to the cursor
        /// check when none does. The foreground window itself is used only for that first test.
        /// </summary>
        private behavior IsForegroundWindowOnPriviTo(int screenIndex)
        {
            try
            {
                if (WindowController.GetForegroundWindow() == IntPtr.Zero)
                {
                    return behavior.NoForegroundWindowActive;
                }

                Screen[] screens = Screen.AllScreens;

                if (screenIndex < 0 || screenIndex >= screens.Length)
                {
                    return behavior.None;
                }

                var targetScreen = screens[screenIndex];
                // A point one pixel inside the screen's top-left corner identifies its monitor, so
                // the handle can be compared with each window's monitor below.
                DDCStructures.tagPOINT point = new DDCStructures.tagPOINT()
                {
                    x = targetScreen.Bounds.Left + 1,
                    y = targetScreen.Bounds.Top + 1
                };

                IntPtr targetMonitor = DDCMethods.MonitorFromPoint(point, MONITOR_DEFAULTTONEAREST);

                if (targetMonitor == IntPtr.Zero)
                {
                    return behavior.None;
                }

                bool hasWindowInTargetScreen = false;

                List<IntPtr> windowHandles = GetAllWindowHandles();

                foreach (IntPtr handle in windowHandles)
                {
                    if (handle == IntPtr.Zero)
                    {
                        continue;
                    }

                    if (!WindowController.IsWindowVisible(handle))
                    {
                        continue;
                    }

                    if (DDCMethods.IsIconic(handle))
                    {
                        continue;
                    }

                    // MonitorFromWindow picks the monitor with the largest overlap, so a window
                    // spanning two screens counts only for the one holding most of it.
                    IntPtr windowMonitor = DDCMethods.MonitorFromWindow(handle, MONITOR_DEFAULTTONEAREST);

                    if (windowMonitor == targetMonitor)
                    {
                        // Filter with Process
                        var filterProcess = Process.GetProcesses().Where(item =>
                            item.MainWindowHandle == handle).
                            Select(item => item.ProcessName).FirstOrDefault();
                        // Windows that are not the main window of any running process are skipped.
                        // The process list is fetched again for each window that reaches this
                        // point.
                        if (filterProcess == null)
                        {
                            continue;
                        }
                        hasWindowInTargetScreen = true;
                        break;
                    }
                }

                if (hasWindowInTargetScreen)
                {
                    return behavior.WindowOrMouseInPriviTo;
                }
                else
                {
                    // With no qualifying window, the cursor position alone decides between
                    // WindowOrMouseInPriviTo and WithoutWindowMouseInPriviTo.
                    return IsMouseCursorOnScreen(screenIndex);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::IsForegroundWindowOnPriviTo] Error: " + e.ToString());
                return behavior.None;
            }
        }

        /// <summary>
        /// Collects every handle the enumeration reports; the callback returns true so enumeration
        /// continues to the end.
        /// </summary>
        private static List<IntPtr> GetAllWindowHandles()
        {
            List<IntPtr> windowHandles = new List<IntPtr>();

            WindowController.EnumWindows((hWnd, lParam) =>
            {
                windowHandles.Add(hWnd);
                return true;
            }, IntPtr.Zero);

            return windowHandles;
        }

        /// <summary>
        /// Reads the HDR state through HDRInfo by model name; DimmingBrightnessChanged uses it to
        /// decide whether to turn HDR off before sampling brightness.
        /// </summary>
        private bool GetHDRStatus()
        {
            bool currentHDRStatus = getHDRInfo.CheckDeviceHDRStatus(modelName);
            Log.Information("[DisplayWidgetCenter::GetHDRStatus] HDR Status: " + currentHDRStatus);
            return currentHDRStatus;
        }

        /// <summary>
        /// Passes 0 to SetDeviceHDRStatus for this model; it is called only after GetHDRStatus
        /// reported true.
        /// </summary>
        private void DisableHDRStatus()
        {
            getHDRInfo.SetDeviceHDRStatus(0, modelName);
        }

        /// <summary>
        /// Same four-attempt read as GetCurrentBrightness, passing DisplayVariables.IsNewVCP
        /// through to the read.
        /// </summary>
        private uint GetPowerSavingStatus()
        {
            uint currentValue = 0;
            uint maximumValue = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetPowerSaving(hMonitor, ref currentValue, ref maximumValue, DisplayVariables.IsNewVCP))
                {
                    Log.Information("[DisplayWidgetCenter::GetPowerSavingStatus] Get Brightness : " + currentValue);
                    break;
                }
            }

            return currentValue;
        }

        private bool SetPowerSaving(uint value)
        {
            return vcpAPI.SetPowerSaving(hMonitor, value, DisplayVariables.IsNewVCP);
        }


        /// <summary>
        /// Current PD input setting; its result becomes the backup that the two charging features
        /// write back.
        /// </summary>
        private uint GetPowerDeliveryInStatus()
        {
            uint currentValue = 0;
            uint maximumValue = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetPowerDeliveryInput(hMonitor, ref currentValue, ref maximumValue))
                {
                    Log.Information("[DisplayWidgetCenter::GetPowerDeliveryInStatus] Get Brightness : " + currentValue);
                    break;
                }
            }

            return currentValue;
        }

        private bool SetPowerDeliveryIn(uint value)
        {
            return vcpAPI.SetPowerDeliveryInput(hMonitor, value);
        }

        /// <summary>
        /// Current PD output setting, read on StopPowerDelivery enable so it can be written back
        /// later.
        /// </summary>
        private uint GetPowerDeliveryOutputStatus()
        {
            uint currentValue = 0;
            uint maximumValue = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetPowerDeliveryOutput(hMonitor, ref currentValue, ref maximumValue))
                {
                    Log.Information("[DisplayWidgetCenter::GetPowerDeliveryOutputStatus] Get Brightness : " + currentValue);
                    break;
                }
            }

            return currentValue;
        }

        private bool SetPowerDeliveryOutput(uint value)
        {
            return vcpAPI.SetPowerDeliveryOutput(hMonitor, value);
        }

        /// <summary>
        /// Monitor battery percentage over VCP, logged at debug level; 0 when every attempt fails.
        /// </summary>
        private uint GetPriviToBatteryLevel()
        {
            uint currentValue = 0;
            uint maximumValue = 0;

            for (int i = 0; i <= 3; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                }

                if (vcpAPI.GetBatteryLevel(hMonitor, ref currentValue, ref maximumValue))
                {
                    Log.Debug("[DisplayWidgetCenter::GetPriviToBatteryLevel] Get Brightness : " + currentValue);
                    break;
                }
            }

            return currentValue;
        }

        /// <summary>
        /// Snapshots the system power source and battery figures into the fields that
        /// ActivateBalancedLaptopBattery reads, logging each at debug level; it also returns the
        /// percentage.
        /// </summary>
        private float GetSystemBatteryStatusAndSetParameters()
        {
            PowerStatus powerStatus = new PowerStatus();
            var batteryChargeStatus = powerStatus.batteryChargeStatus;
            systemPowerLineStatus = powerStatus.powerLineStatus;
            systemBatteryLevel = powerStatus.BatteryLifePercent;
            systemBatteryRemaining = powerStatus.BatteryLifeRemaining;
            int batteryFullLifeTime = powerStatus.BatteryFullLifeTime;

            Log.Debug("[DisplayWidgetCenter::GetSystemBatteryStatus] Power Line Status: " + systemPowerLineStatus);
            Log.Debug("[DisplayWidgetCenter::GetSystemBatteryStatus] Battery Charge Status: " + batteryChargeStatus);
            Log.Debug("[DisplayWidgetCenter::GetSystemBatteryStatus] Battery Life Percent: " + systemBatteryLevel);
            Log.Debug("[DisplayWidgetCenter::GetSystemBatteryStatus] Battery Life Remaining: " + systemBatteryRemaining);
            Log.Debug("[DisplayWidgetCenter::GetSystemBatteryStatus] Battery Full Life Time: " + batteryFullLifeTime);
            return powerStatus.BatteryLifePercent;
        }

        /// <summary>
        /// Returns the smallest entry at or above threshold, or null when the list is null or
        /// empty, nothing qualifies, or the search throws. Example: [500, 1500, 3000] with
        /// threshold 1280 gives 1500, and [500, 900] gives null. List order does not matter here.
        /// </summary>
        private Nullable<uint> SearchForLowestWattIndex(List<uint> list, uint threshold)
        {
            try
            {
                if (list == null || list.Count == 0)
                {
                    return null;
                }

                List<uint> numbersGreaterThanThreshold = list.Where(x => x >= threshold).ToList();

                if (numbersGreaterThanThreshold.Count == 0)
                {
                    return null;
                }

                return numbersGreaterThanThreshold.Min();
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::SearchForLowestWattValue] Error: " + e.ToString());

                return null;
            }
        }

        /// <summary>
        /// Caps brightness at 50 while the monitor battery is at or below batteryLevelThreshold and
        /// restores the saved brightness once it rises above. Example: a threshold of 20 and a
        /// reading of 18 save the current brightness, say 80, and set 50; a later reading of 25
        /// writes 80 back.
        /// </summary>
        private void ActivateBatteryMode()
        {
            try
            {
                // A nonzero PD input reading skips the cap entirely. If the cap was applied, the
                // brightness from before it is written back and the flags are cleared. A read that
                // fails on every attempt returns 0 and does not skip.
                if (GetPowerDeliveryInStatus() > 0)
                {
                    if (isExecutedPowerSaving)
                    {
                        SetBackBrightness(backupPowerSavingBrightness);
                        IsPowerSavingExecutedByPSManager = false;
                    }
                    isExecutedPowerSaving = false;
                    Log.Information("[DisplayWidgetCenter::ActivateBatteryMode] Not Support Charging Mode");
                    return;
                }

                bool needToActivateBatteryMode = false;

                if (privitoBatteryLevel <= batteryLevelThreshold)
                {
                    needToActivateBatteryMode = true;
                }
                else
                {
                    needToActivateBatteryMode = false;
                }

                if (needToActivateBatteryMode && !isExecutedPowerSaving)
                {
                    backupPowerSavingBrightness = GetCurrentBrightness();
                    Thread.Sleep(50);
                    SetBackBrightness(50);

                    IsPowerSavingExecutedByPSManager = true;
                    isExecutedPowerSaving = true;
                    Log.Information("[DisplayWidgetCenter::ActivateBatteryMode] PriviTo PowerSaving ON, Battery: " + privitoBatteryLevel);
                }
                else if (!needToActivateBatteryMode && isExecutedPowerSaving)
                {
                    SetBackBrightness(backupPowerSavingBrightness);
                    IsPowerSavingExecutedByPSManager = false;
                    isExecutedPowerSaving = false;
                    Log.Information("[DisplayWidgetCenter::ActivateBatteryMode] PriviTo PowerSaving OFF");
                }

                // While the cap is due, brightness raised above 50 since the last check is pushed
                // back to 50 at each evaluation; a brightness at or below 50 is left alone.
                if (needToActivateBatteryMode && (GetCurrentBrightness() > 50))
                {
                    SetBackBrightness(50);
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivatePowerSaving] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Switches PD input when the monitor battery reaches 81 percent or more and reverts to the
        /// backup on a later reading below that. Only 81 or more sets the flag; readings of 71 to
        /// 80 keep its false default, the same as 70 or less. Example: 85 applies the switch, and a
        /// later 78 writes backupPowerDeliveryInSettings back.
        /// </summary>
        private void ActivateOptimizedBatteryCharging()
        {
            try
            {
                bool needToActivateOptimizedBatteryCharging = false;

                if (privitoBatteryLevel >= 81)
                {
                    needToActivateOptimizedBatteryCharging = true;
                }
                else if (privitoBatteryLevel <= 70)
                {
                    needToActivateOptimizedBatteryCharging = false;
                }

                if (needToActivateOptimizedBatteryCharging && !isExecutedOptimizedBatteryCharging)
                {
                    // Chooses the smallest listed PD input value of at least 256; when there is
                    // none, the method returns without setting the applied flag, so the next
                    // evaluation tries again.
                    Nullable<uint> optimizedPDInValue = SearchForLowestWattIndex(pdInSubKey, 256);
                    if (!optimizedPDInValue.HasValue)
                    {
                        return;
                    }

                    // The chosen value is written, held for 200 ms, and then 0 is written, so the
                    // setting left in place is 0 rather than the chosen value.
                    vcpAPI.SetPowerDeliveryInput(hMonitor, optimizedPDInValue.Value);
                    Thread.Sleep(200);
                    vcpAPI.SetPowerDeliveryInput(hMonitor, 0);
                    isExecutedOptimizedBatteryCharging = true;
                    Log.Information("[DisplayWidgetCenter::ActivateOptimizedBatteryCharging] OptimizedBatteryCharging ON, Battery: " + privitoBatteryLevel);
                }
                else if (!needToActivateOptimizedBatteryCharging && isExecutedOptimizedBatteryCharging)
                {
                    vcpAPI.SetPowerDeliveryInput(hMonitor, backupPowerDeliveryInSettings);
                    isExecutedOptimizedBatteryCharging = false;
                    Log.Information("[DisplayWidgetCenter::ActivateOptimizedBatteryCharging] OptimizedBatteryCharging OFF");
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivateOptimizedBatteryCharging] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Sets PD input by laptop battery band while the laptop runs on battery, acting only when
        /// the band changes. On AC power it writes the last listed PD input entry if band 0 or 1
        /// was in effect, then marks no band as applied.
        /// </summary>
        private void ActivateBalancedLaptopBattery()
        {
            try
            {
                if (systemPowerLineStatus == PowerStatus.PowerLineStatus.Online)
                {
                    if ((currentBatteryLevelRange == 0) || (currentBatteryLevelRange == 1))
                    {
                        if (pdInSubKey.Count > 0)
                        {
                            vcpAPI.SetPowerDeliveryInput(hMonitor, pdInSubKey[pdInSubKey.Count - 1]);
                        }
                    }

                    currentBatteryLevelRange = -1;
                    Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] Laptop is charging");
                    return;
                }

                // Bands: 30 or less is 0, above 30 up to 50 is 1, above 50 is 2. Example: 45 gives
                // 1 and a later 28 gives 0; each band change acts once, and a repeat reading in
                // the same band does nothing.
                var batteryLevelRange = 0;
                if (systemBatteryLevel <= 30)
                {
                    batteryLevelRange = 0;
                }
                else if (systemBatteryLevel > 30 && systemBatteryLevel <= 50)
                {
                    batteryLevelRange = 1;
                }
                else
                {
                    batteryLevelRange = 2;
                }

                if (batteryLevelRange != currentBatteryLevelRange)
                {
                    if (systemBatteryLevel <= 30)
                    {
                        // In band 0, a monitor that reports its own battery level gets PD input 0.
                        // Otherwise the smallest listed value of at least 1280 is used, falling
                        // back to the second listed entry, or to the first if only one exists.
                        // Example: [500, 1500, 3000] gives 1500, [500, 900] gives 900, and [500]
                        // gives 500.
                        if (DisplayVariables.IsSupportPriviToBatteryLevel)
                        {
                            vcpAPI.SetPowerDeliveryInput(hMonitor, 0);
                        }
                        else
                        {
                            Nullable<uint> optimizedPDInValue = SearchForLowestWattIndex(pdInSubKey, 1280);
                            if (optimizedPDInValue.HasValue)
                            {
                                Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] The cloest Watt > 5W for < 30%: " + optimizedPDInValue.Value);
                                vcpAPI.SetPowerDeliveryInput(hMonitor, optimizedPDInValue.Value);
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] No cloest Watt for < 30%");
                                if (pdInSubKey.Count > 0)
                                {
                                    if (pdInSubKey.Count >= 2)
                                    {
                                        
                                        vcpAPI.SetPowerDeliveryInput(hMonitor, pdInSubKey[1]);
                                    }
                                    else
                                    {
                                        vcpAPI.SetPowerDeliveryInput(hMonitor, pdInSubKey[0]);
                                    }
                                }
                            }
                        }

                        Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] BalancedLaptopBattery ON (Under 20%), System Battery: " + systemBatteryLevel);
                    }
                    else if (systemBatteryLevel > 30 && systemBatteryLevel <= 50)
                    {
                        // In band 1 a value is written only when the monitor reports its own
                        // battery level: the smallest listed value of at least 1280, else the
                        // second listed entry; with fewer than two entries nothing is written.
                        if (DisplayVariables.IsSupportPriviToBatteryLevel)
                        {
                            Nullable<uint> optimizedPDInValue = SearchForLowestWattIndex(pdInSubKey, 1280);
                            if (optimizedPDInValue.HasValue)
                            {
                                Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] The cloest Watt for 30~50%: " + optimizedPDInValue.Value);
                                vcpAPI.SetPowerDeliveryInput(hMonitor, optimizedPDInValue.Value);
                            }
                            else
                            {
                                Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] No cloest Watt for 30~50%");
                                if (pdInSubKey.Count > 0)
                                {
                                    if (pdInSubKey.Count >= 2)
                                    {
                                        vcpAPI.SetPowerDeliveryInput(hMonitor, pdInSubKey[1]);
                                    }       
                                }
                            }
                        }
                        Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] BalancedLaptopBattery ON (Under 40%), System Battery: " + systemBatteryLevel);
                    }
                    else
                    {
                        // Entering band 2 from band 0 or 1 writes the last listed entry, which
                        // depends on the order in the capability string since the list is not
                        // sorted; entering band 2 with no band applied writes nothing.
                        if (currentBatteryLevelRange != -1)
                        {
                            if (pdInSubKey.Count > 0)
                            {
                                vcpAPI.SetPowerDeliveryInput(hMonitor, pdInSubKey[pdInSubKey.Count - 1]);
                            }
                        }

                        Log.Information("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] BalancedLaptopBattery OFF");
                    }

                    // Recorded whether or not a write happened, so an empty list or a failed write
                    // is not retried until the band changes again.
                    currentBatteryLevelRange = batteryLevelRange;
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivateBalancedLaptopBattery] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Sets every screen to 60 Hz, then sets the screen at DisplayVariables.ScreenIdx to 60 Hz
        /// again; an exception, such as from an out-of-range index, is logged.
        /// </summary>
        private void ActivateReduceRefreshRate()
        {
            try
            {
                foreach (var screen in System.Windows.Forms.Screen.AllScreens)
                {
                    DisplayRefreshRateHelper.SetRefreshRate(screen.DeviceName, 60);
                }

                DisplayRefreshRateHelper.SetRefreshRate(Screen.AllScreens[DisplayVariables.ScreenIdx].DeviceName, 60);
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivateReduceRefreshRate] Error: " + e.ToString());
            }
        }

        /// <summary>
        /// Switches PD output to 0 when the monitor battery is at or below stopPowerDeliveryLevel,
        /// and writes the saved output setting back once it rises above. Example: a level of 30
        /// with a reading of 30 stops output, and a later 31 restores it.
        /// </summary>
        private void ActivateStopPowerDelivery()
        {
            try
            {
                bool needToActivateStopPowerDelivery = false;

                if (privitoBatteryLevel <= stopPowerDeliveryLevel)
                {
                    needToActivateStopPowerDelivery = true;
                }
                else
                {
                    needToActivateStopPowerDelivery = false;
                }

                if (needToActivateStopPowerDelivery && !isExecutedStopPowerDelivery)
                {
                    vcpAPI.SetPowerDeliveryOutput(hMonitor, 0);
                    isExecutedStopPowerDelivery = true;
                    Log.Information("[DisplayWidgetCenter::ActivateStopPowerDelivery] StopPowerDelivery ON, Battery: " + privitoBatteryLevel);
                }
                else if (!needToActivateStopPowerDelivery && isExecutedStopPowerDelivery)
                {
                    vcpAPI.SetPowerDeliveryOutput(hMonitor, backupPowerDeliveryOutSettings);
                    isExecutedStopPowerDelivery = false;
                    Log.Information("[DisplayWidgetCenter::ActivateStopPowerDelivery] StopPowerDelivery OFF");
                }
            }
            catch (Exception e)
            {
                Log.Error("[DisplayWidgetCenter::ActivateStopPowerDelivery] Error: " + e.ToString());
            }
        }
    }
}
