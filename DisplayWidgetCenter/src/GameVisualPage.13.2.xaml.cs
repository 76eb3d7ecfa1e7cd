/*
 * Handles two jobs for the game-visual page: scrolling the preset-mode strip, and carrying out
 * monitor setting requests that come from the AI advisor. ExecuteVCPCommandFromAiAdvisor either
 * writes a value through SetVCPFromAiAdvisor or reads one through GetVCPFromAiAdvisorAndReply. A
 * write first passes IsCurrentModeSupportCommand, which reads the monitor's current display mode
 * and matches the item name against that mode's capability record. Only then does it call the
 * matching vcpAPI setter. The outcome travels back through the shared errorCode field, which the
 * caller turns into a success or failure reply to the main window. Page controls are changed
 * through the Dispatcher, and Thread.Sleep blocks the calling thread between monitor commands.
 */
using DisplayWidget.AIGameVisual;
using HID.Devices;
using Serilog;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;
using static DisplayWidgetCenter.MainWindow;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Interaction logic for GameVisualPage.xaml
    /// </summary>
    /// 
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// 螢幕轉動
        /// </summary>
        /// <param name="isLeftEnd"></param>
        private void SetGameVisualLeftEndSide(bool isLeftEnd)
        {
            // The arrows are always enabled opposite to the end just reached, so only the
            // direction that still has content can be clicked; for example, after scrolling to the
            // right end only ArrowLeft stays usable.
            if (isLeftEnd)
            {
                this.GameVisual_ScrollViewer.ScrollToLeftEnd();
                ArrowLeft.IsEnabled = false;
                ArrowRight.IsEnabled = true;
            }
            else
            {
                this.GameVisual_ScrollViewer.ScrollToRightEnd();
                ArrowLeft.IsEnabled = true;
                ArrowRight.IsEnabled = false;
            }
        }

        /// <summary>
        /// Scrolls to the right end only when a checked mode button belongs to the list for the
        /// device's series; in every other case, including series other than ProArt and TUF_ROG,
        /// the scroll position and arrows are left unchanged.
        /// </summary>
        private void SetPresetModeIconPosition()
        {
            if (DeviceStatus.Series == ProductLine.ProArt)
            {
                // IsChecked is a nullable bool, so comparing with true treats a null state as
                // unchecked.
                if (User2.IsChecked == true ||
                    User3.IsChecked == true ||
                    this.HDRPQDCI.IsChecked == true ||
                    this.HDRPQBT2020.IsChecked == true ||
                    this.HDRHLGBT2100.IsChecked == true ||
                    this.HDRHLGDCI.IsChecked == true ||
                    this.HDRDolbyVision.IsChecked == true)
                {
                    SetGameVisualLeftEndSide(false);
                }

            }
            else if (DeviceStatus.Series == ProductLine.TUF_ROG)
            {
                if (User.IsChecked == true ||
                    this.HDR.IsChecked == true ||
                    this.HDRDolbyVision.IsChecked == true)
                {
                    SetGameVisualLeftEndSide(false);
                }
            }
        }

        #region AiAdvisor sync status by PipeLineService
        
        /// <summary>
        /// The incoming handle arrives as a 32-bit unsigned value and is cast to IntPtr before use;
        /// isSetVCP chooses between the write path and the read-and-reply path.
        /// </summary>
        public void ExecuteVCPCommandFromAiAdvisor(uint ptr, uint value, string modelName,  string item, Boolean isSetVCP)
        {
            try
            {
                IntPtr _ptr = (IntPtr)ptr;

                if (isSetVCP)
                {
                   
                    // The reply below is chosen from the errorCode field, which
                    // SetVCPFromAiAdvisor resets to NoError on entry and then updates, not from
                    // its bool result.
                    SetVCPFromAiAdvisor(_ptr, modelName, item, value);

                    // NoError is reported as success, while CommandError and NotSupport are
                    // reported as failure; the item name is echoed back in each reply. Any other
                    // status value sends no reply from here.
                    switch (errorCode)
                    {
                        case ReturnStatus.NoError:
                            mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.AiAdvisor, (uint)errorCode, 0, item, "", true);                         
                            break;
                        case ReturnStatus.CommandError:
                            mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.AiAdvisor, (uint)errorCode, 0, item, "", false);                   
                            break;
                        case ReturnStatus.NotSupport:
                            mainWindow.CallFromPage(ControlBehavior.GameVisual, ControlBehavior.AiAdvisor, (uint)errorCode, 0, item, "", false);
                            break;
                        default:                         
                            break;
                    }
                }
                else
                {
                    GetVCPFromAiAdvisorAndReply(_ptr, modelName, item);
                }
 
            
            }
            catch
            {
                // An exception from either path, including a null item reaching ToLower, is logged
                // without its details and is not rethrown.
                Log.Error("[DisplayWidgetCenter::SyncSettingsFromAiAdvisor] Error !!");
            }
        }
     
        /// <summary>
        /// Reads the power-saving state with up to six attempts. If the display power mode reads 1,
        /// it writes 0, with a Delay_Time pause before and after the write. It works on the
        /// hMonitor field.
        /// </summary>
        private bool IsDeactivatePowerSaving(IntPtr ptr, string modelName, string item, uint value)
        {
            bool isCorrect = true;

            uint getDisplayPowerMode_retVal = 0;
            uint getPowerSavingStatus_retVal = 0;
       

            // i runs from 0 to 5, which gives six attempts. The loop stops at the first successful
            // read and sleeps after each failure. If every read fails, the mode value stays 0 and
            // nothing is written.
            for (int i = 0; i <= 5; i++)
            {
                //Get current power saving status
                if (vcpAPI.GetPowerSaving(hMonitor, ref getDisplayPowerMode_retVal, ref getPowerSavingStatus_retVal, DisplayVariables.IsNewVCP))
                {
                    break;
                }

                Thread.Sleep(PresentMonitor.Delay_Time);
            }

            if (getDisplayPowerMode_retVal == 1)
            {                    
                Thread.Sleep(PresentMonitor.Delay_Time);
                vcpAPI.SetPowerSaving(hMonitor, 0, DisplayVariables.IsNewVCP);
                Thread.Sleep(PresentMonitor.Delay_Time);
            }

            return isCorrect;
        }

        /// <summary>
        /// 確認由AI advisor來的指令是否最為當下模式可執行的指令
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="modelName"></param>
        /// <param name="item"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsCurrentModeSupportCommand(IntPtr ptr, string modelName, string item, uint value)
        {
            // Starts as false, so an item name with no case below and a mode with no capability
            // record both give a result of unsupported.
            bool isSupport = false;

            uint GetPresetModeNative_act = 0;
            uint getDisplayMode_retVal = 0;
          
            // The product line comes from the modelName argument rather than DeviceStatus.Series,
            // so the checks follow the model that the advisor named.
            var pm = Utils.GetProductLine(modelName);

            // Uses the same six-attempt retry as the power-saving read. If every attempt fails,
            // the mode code stays 0 and the lookup below is made for mode 0.
            for (int i = 0; i <= 5; i++)
            {
                if (vcpAPI.GetDisplayModeByProduct(pm, ptr, ref GetPresetModeNative_act, ref getDisplayMode_retVal))
                {
                    break;
                }

                Thread.Sleep(PresentMonitor.Delay_Time);
            }

            if (pm != ProductLine.ProArt)
            {
                // Outside ProArt only the low byte of the mode code is kept; for example 0x0103
                // becomes 0x03. ProArt keeps the full value for the lookup.
                GetPresetModeNative_act = GetPresetModeNative_act & 0xFF;
            }

            // The capability record is keyed by model name and mode code. A null result is logged
            // and ends the check as unsupported before the delay below.
            DisplayModeSupportManager.ModeCapability currentModeCap =  DisplayModeSupportManager.GetSpecificModeCapability(modelName, GetPresetModeNative_act);

            if (currentModeCap == null)
            {
                Log.Information("[DisplayWidgetCenter::IsCurrentModeSupportCommand] Get CurrentModeCap null ");
                return isSupport;
            }

            Thread.Sleep(PresentMonitor.Delay_Time);

            // The item is lower-cased, so matching ignores case. The capability flags, though, are
            // strings compared exactly with "True", so a flag reading "true" counts as
            // unsupported.
            switch (item.ToLower())
            {
                // A display-mode change is accepted in any mode without consulting the record.
                case "displaymode":
                    isSupport = true;
                    break;
                case "brightness":
                    if (currentModeCap.Brightness == "True")
                        isSupport = true;
                    break;
                case "contrast":
                    if (currentModeCap.Contrast == "True")
                        isSupport = true;
                    break;
                case "saturation":
                    if (currentModeCap.Saturation == "True")
                        isSupport = true;
                    break;
                case "hue":
                    if (currentModeCap.Hue == "True")
                        isSupport = true;
                    break;
                case "overdrive":
                    if (currentModeCap.OverDrive == "True")
                        isSupport = true;
                    break;
                case "shadowboost":
                    if (currentModeCap.ShadowBoost == "True")
                        isSupport = true;
                    break;
                case "sharpness":
                    if (currentModeCap.Sharpness == "True")
                        isSupport = true;
                    break;
                case "ascr":
                    if (currentModeCap.ASCR == "True")
                        isSupport = true;
                    break;
                case "gamma":
                    if (currentModeCap.Gamma == "True")
                        isSupport = true;
                    break;
                case "bluelightfilter":
                    if (currentModeCap.BlueLightFilter == "True")
                        isSupport = true;
                    break;
                case "colortemperature":
                    if (currentModeCap.ColorTemperature == "True")
                    {
                        isSupport = true;
                    }
     
                    //判斷特殊色溫是否可被設置 : PA需判斷
                    if (isSupport == true && modelName.ToLower().Contains("pa"))
                    {
                        isSupport = CheckColorTempSupportStatus(currentModeCap, value);
                    }
                   
                    break;
                case "redgain":
                    if (currentModeCap.RedGain == "True")
                        isSupport = true;
                    break;
                case "greengain":
                    if (currentModeCap.GreenGain == "True")
                        isSupport = true;
                    break;
                case "bluegain":
                    if (currentModeCap.BlueGain == "True")
                        isSupport = true;
                    break;
                case "redoffset":
                    if (currentModeCap.RedOffset == "True")
                        isSupport = true;
                    break;
                case "greenoffset":
                    if (currentModeCap.GreenOffset == "True")
                        isSupport = true;
                    break;
                case "blueoffset":
                    if (currentModeCap.BlueOffset == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationr":
                    if (currentModeCap.SixAxisSaturationR == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationg":
                    if (currentModeCap.SixAxisSaturationG == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationb":
                    if (currentModeCap.SixAxisSaturationB == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationc":
                    if (currentModeCap.SixAxisSaturationC == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationm":
                    if (currentModeCap.SixAxisSaturationM == "True")
                        isSupport = true;
                    break;
                case "sixaxissaturationy":
                    if (currentModeCap.SixAxisSaturationY == "True")
                        isSupport = true;
                    break;
                case "dynamicdimming":
                    if (currentModeCap.DynamicDimming == "True")
                        isSupport = true;
                    break;
                case "rotation":
                    if (currentModeCap.Rotation == "True")
                        isSupport = true;
                    break;
                case "inputrange":
                    if (currentModeCap.InputRange == "True")
                        isSupport = true;
                    break;
                case "blacksignal":
                    if (currentModeCap.BlackSignal == "True")
                        isSupport = true;
                    break;
                case "blackbacklight":
                    if (currentModeCap.BlackBacklight == "True")
                        isSupport = true;
                    break;
                // Volume is accepted without any capability check.
                case "volume":
                    isSupport = true;
                    break;
                case "hdrsettings":
                    // HDR support depends only on the model, not on the current mode.
                    isSupport = getHDRInfo.IsDeviceHDRSupport(modelName);
                    break;
                case "aivisual":
                    // This item and the game-feature items after it are allowed only for the
                    // TUF_ROG line, whatever the current mode is.
                    if (pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "crosshair":
                    if (pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "fpscounter":
                    if (pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "gameplustimer":
                    if (pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "displayalignment":
                    if (pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "screenmove":
                    // Needs both an OLED model and the TUF_ROG line; either one alone gives
                    // unsupported.
                    if (Utils.IsOledDevice(modelName) && pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                case "pixelcleaningreminder":
                    if (Utils.IsOledDevice(modelName) && pm == ProductLine.TUF_ROG)
                    {
                        isSupport = true;
                    }
                    else
                    {
                        isSupport = false;
                    }
                    break;
                default:
                    break;

            }

            return isSupport;
        }

        /// <summary>
        /// Starts from supported and returns false only when the mode name is in one of the listed
        /// groups and the value is one of that group's excluded codes. Mode names not listed here
        /// allow every value. For example, DCI-P3 with 0x04 returns false, while Native with 0x04
        /// returns true. Mode names are compared exactly, so case matters.
        /// </summary>
        private bool CheckColorTempSupportStatus(DisplayModeSupportManager.ModeCapability currentModeCap, uint value)
        {
            bool isSupport = true;

            if (currentModeCap.ModeName == "Native" ||
                currentModeCap.ModeName == "BT.2020" ||
                currentModeCap.ModeName == "Rec.709" ||
                currentModeCap.ModeName == "UserMode1" ||
                currentModeCap.ModeName == "UserMode2" ||
                currentModeCap.ModeName == "UserMode3")
            {
                if (value == 0x0F || value == 0x11)
                    return false;
            }
            else if (currentModeCap.ModeName == "DICOM")
            {
                if ( value == 0x0F || value == 0x11)
                    return false;
            }
            else if (currentModeCap.ModeName == "DCI-P3")
            {
                if (value == 0x08 || value == 0x04 || value == 0x0E)
                    return false;
            }

            return isSupport;
        }

        private bool SetVCPFromAiAdvisor(IntPtr ptr, string modelName, string item, uint value)
        {
            bool success = false;
            // Resetting errorCode first keeps a status left from an earlier command from being
            // reported for this one.
            errorCode = ReturnStatus.NoError;
            var pm = Utils.GetProductLine(modelName);

            // An unsupported item is rejected as NotSupport before anything is written to the
            // monitor.
            if (!IsCurrentModeSupportCommand(ptr, modelName, item, value))
            {
                errorCode = ReturnStatus.NotSupport;
                return success;
            }

            switch (item.ToLower())
            {
                case "displaymode":

                    success = vcpAPI.SetDisplayModeByProduct(ptr, value, pm);

                    // A successful mode change blocks for this fixed wait plus the Delay_Time
                    // pause at the end of the method.
                    if (pm == ProductLine.ProArt)
                    {
                        //PA要延遲久一點讓色溫模式可以設置
                        Thread.Sleep(3000);
                    }
                    else
                    {
                        Thread.Sleep(1500);
                    }
                    break;

                case "brightness":
                    success = vcpAPI.SetBrightness(ptr, value);
                    break;
                case "contrast":
                    success = vcpAPI.SetContrast(ptr, value);
                    break;
                case "saturation":
                    success = vcpAPI.SetSaturation(ptr, value);
                    break;
                case "hue":
                    success = vcpAPI.SetHue(ptr, value);
                    break;
                case "overdrive":
                    success = vcpAPI.SetOD(ptr, value);
                    break;
                case "shadowboost":
                    success = vcpAPI.SetShadowBoost(ptr, value);
                    break;
                case "sharpness":
                    success = vcpAPI.SetSharpness(ptr, value);
                    break;
                case "ascr":
                    success = vcpAPI.SetASCR(ptr, value, DisplayVariables.IsNewVCP);
                    break;
                case "gamma":
                    success = vcpAPI.SetGamma(ptr, value);
                    break;
                case "bluelightfilter":
                    success = vcpAPI.SetBlueLightFilter(ptr, value);
                    break;
                case "colortemperature":
                    success = vcpAPI.SetColorPreset(ptr, value);
                    break;
                case "redgain":
                    success = vcpAPI.SetRed(ptr, value);
                    break;
                case "greengain":
                    success = vcpAPI.SetGreen(ptr, value);
                    break;
                case "bluegain":
                    success = vcpAPI.SetBlue(ptr, value);
                    break;
                case "redoffset":
                    success = vcpAPI.SetBlackLevelRed(ptr, value);
                    break;
                case "greenoffset":
                    success = vcpAPI.SetBlackLevelGreen(ptr, value);
                    break;
                case "blueoffset":
                    success = vcpAPI.SetBlackLevelBlue(ptr, value);
                    break;
                case "sixaxissaturationr":
                    success = vcpAPI.SetRedSaturation(ptr, value);
                    break;
                case "sixaxissaturationg":
                    success = vcpAPI.SetGreenSaturation(ptr, value);
                    break;
                case "sixaxissaturationb":
                    success = vcpAPI.SetBlueSaturation(ptr, value);
                    break;
                case "sixaxissaturationc":
                    success = vcpAPI.SetCyanSaturation(ptr, value);
                    break;
                case "sixaxissaturationm":
                    success = vcpAPI.SetMagentaSaturation(ptr, value);
                    break;
                case "sixaxissaturationy":
                    success = vcpAPI.SetYellowSaturation(ptr, value);
                    break;
                case "dynamicdimming":
                    success = vcpAPI.SetDynamicDimming(ptr, value);
                    break;
                case "inputrange":
                    success = vcpAPI.SetInputSelect(ptr, value);
                    break;
                case "blacksignal":
                    success = vcpAPI.SetBlackLevelSignal(ptr, value);
                    break;
                case "blackbacklight":
                    success = vcpAPI.SetBacklight(ptr, value);
                    break;
                case "aivisual":
                    // Value 0 restores the page: BackUp is checked, then a mode button is chosen
                    // from CurrentSettings.PresentMode 1 to 8, and any other code falls back to
                    // Racing. Success requires Ai to end up unchecked. Dispatcher.Invoke runs this
                    // synchronously on the UI thread, so success is already set when it returns.
                    if (value == 0)
                    {
                        //setting all item value to orignel
                        Action action = () =>
                        {
                            BackUp.IsChecked = true;

                            switch (CurrentSettings.PresentMode)
                            {
                                case 1: Cinema.IsChecked = true; break;
                                case 2: Scenery.IsChecked = true; break;
                                case 3: SRGB.IsChecked = true; break;
                                case 4: User.IsChecked = true; break;
                                case 5: Racing.IsChecked = true; break;
                                case 6: RTS.IsChecked = true; break;
                                case 7: FPS.IsChecked = true; break;
                                case 8: MOBA.IsChecked = true; break;
                                default: Racing.IsChecked = true; break;
                            }

                            if (Ai.IsChecked == false)
                            {
                                success = true;
                            }                               
                        }; this.Dispatcher.Invoke(action);
                    }
                    else if (value == 1)
                    {
                        Action action = () =>
                        {
                            // Value 1 checks Ai and reports success if it stays checked. errorCode
                            // then depends on whether the AI engine exists. With no engine,
                            // success is still true, so NotSupport survives the final check and
                            // the reply reports failure.
                            Ai.IsChecked = true;

                            if (Ai.IsChecked == true)
                            {
                                success = true;
                            }

                            if (aiEngineUpdater.IsAiEngineExist)
                            {
                                errorCode = ReturnStatus.NoError;
                            }
                            else
                            {
                                errorCode = ReturnStatus.NotSupport;
                            }
                        }; this.Dispatcher.Invoke(action);
                    }
                    else
                        break;

                    break;
                case "hdrsettings":
                    // Values 0 and 1 are passed straight to the HDR status of
                    // DeviceStatus.DeviceName. Any other value switches the HDR status to 1, waits
                    // 500 ms, and then uses the value as a display mode. For example, value 5
                    // gives HDR status 1 followed by display mode 5, and only the mode write sets
                    // success.
                    if (value == 0 || value == 1)
                    {
                        success = getHDRInfo.SetDeviceHDRStatus(value, DeviceStatus.DeviceName);
                    }
                    else
                    {
                        getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                        Thread.Sleep(500);
                        success = vcpAPI.SetDisplayModeByProduct(ptr, value, pm);
                    }
                    break;

                case "crosshair":
                    // Any nonzero value turns the crosshair on. The code sent is 7 when
                    // IsNewCrosshair is set and 1 otherwise, so values 1 and 3 give the same
                    // result.
                    if (value == 0)
                    {
                        success = vcpAPI.SetCrosshair(ptr, 0);
                    }
                    else
                    {
                        if (DisplayVariables.IsNewCrosshair)
                        {
                            success = vcpAPI.SetCrosshair(ptr, 7);
                        }
                        else
                        {
                            success = vcpAPI.SetCrosshair(ptr, 1);
                        }
                    }

                    break;

                case "fpscounter":
                    // Nonzero values become 1, so the advisor's value only chooses between off and
                    // on.
                    if (value == 0)
                    {
                        success = vcpAPI.SetFPSCounter(ptr, 0);
                    }
                    else
                    {
                        success = vcpAPI.SetFPSCounter(ptr, 1);
                    }

                    break;

                case "gameplustimer":

                    // The value is forwarded unchanged, as it is for screen move and the pixel
                    // cleaning reminder.
                    success = vcpAPI.SetGamePlusTimer(ptr, value);

                    break;

                case "displayalignment":
                    // Nonzero values become 1, the same mapping used for the FPS counter.
                    if (value == 0)
                    {
                        success = vcpAPI.SetDisplayAlignment(ptr, 0);
                    }
                    else
                    {
                        success = vcpAPI.SetDisplayAlignment(ptr, 1);
                    }

                    break;

                case "screenmove":

                    success = vcpAPI.SetOLEDScreenMove(ptr, value);

                    break;

                case "pixelcleaningreminder":

                    success = vcpAPI.SetOLEDReminder(ptr, value);

                    break;


                // Items with no case here, such as volume and rotation, leave success false and
                // therefore end as CommandError even after passing the support check.
                default:
                    break;
            }

            // A false result overwrites any earlier errorCode with CommandError. A true result
            // keeps errorCode as it is and adds a Delay_Time pause before the next monitor command
            // can start.
            if (success == false)
            {
                //Command error,stop process command
                errorCode = ReturnStatus.CommandError;
            }
            else
            {
                Thread.Sleep(PresentMonitor.Delay_Time);
            }

            return success;
        }
     
        #endregion
    }
}
