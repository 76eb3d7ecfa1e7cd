/*
 * Handles monitor setting requests from the AI advisor and several ACE and gaming controls on the
 * game visual page. SetVCPFromAiAdvisor and GetVCPFromAiAdvisorAndReply each check
 * IsCurrentModeSupportCommand first, then map a lower-cased item name to one vcpAPI call on the
 * given monitor handle. Both record their outcome in the shared errorCode field. The getter sends
 * its own reply through mainWindow.CallFromPage, while the setter returns a bool. The combo and
 * slider handlers write straight to hMonitor, but skip the write while CurrentSettings.InitialFlag
 * is set. When they do write, they set UserVariables.UIsSettingsChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.IO.Pipes;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DisplayWidgetCenter

{
	/// <summary>
	/// GameVisualPage.xaml 的交互逻辑
	/// </summary>
	public partial class GameVisualPage : BasePage
	{
        /// <summary>
        /// Decides whether a color-temperature value is allowed under the mode named in
        /// currentModeCap. The name match is exact and case-sensitive. For example, "DCI-P3" with
        /// value 4 gives false, while "DICOM" with value 4 gives true.
        /// </summary>
        private bool CheckColorTempSupportStatus(DisplayModeSupportManager.ModeCapability currentModeCap, uint value)
        {
            bool status = true;
            // The six listed mode names and DICOM reject the same two values, 15 and 17. The two
            // branches are kept separate but behave the same.
            if (currentModeCap.ModeName == "Native" ||
                currentModeCap.ModeName == "BT.2020" ||
                currentModeCap.ModeName == "Rec.709" ||
                currentModeCap.ModeName == "UserMode1" ||
                currentModeCap.ModeName == "UserMode2" ||
                currentModeCap.ModeName == "UserMode3")
            {
                if (value == 15 || value == 17)
                {
                    return false;
                }
            }
            else if (currentModeCap.ModeName == "DICOM")
            {
                if (value == 15 || value == 17)
                {
                    return false;
                }
            }
            else if (currentModeCap.ModeName == "DCI-P3")
            {
                // DCI-P3 rejects a different set of values: 8, 4 and 14.
                if (value == 8 || value == 4 || value == 14)
                {
                    return false;
                }
            }
            // Any mode name not listed, and any value not rejected above, falls through to true.
            return status;
        }

        /// <summary>
        /// Applies one setting requested by the AI advisor and returns whether the write succeeded.
        /// The caller reads the errorCode field for the reason when the write fails. Item names are
        /// matched case-insensitively, and value is passed to the device mostly unchanged. The
        /// exceptions are aivisual, hdrsettings, crosshair, fpscounter and displayalignment, where
        /// the value selects a branch instead.
        /// </summary>
        private bool SetVCPFromAiAdvisor(IntPtr ptr, string modelName, string item, uint value)
        {
            bool success = false;
            // Reset here so that a code left by an earlier request does not leak into this one.
            // Later steps overwrite it only on NotSupport or a failed write.
            errorCode = ReturnStatus.NoError;
            ProductLine currentSeries = Utils.GetProductLine(modelName);

            // The support check runs before any device call. An unsupported item never touches the
            // monitor and returns false with NotSupport.
            if (!IsCurrentModeSupportCommand(ptr, modelName, item, value))
            {
                errorCode = ReturnStatus.NotSupport;
                return success;
            }

            // An item name that matches no case leaves success false, so it ends as a CommandError
            // below.
            switch (item.ToLower())
            {
                // A display-mode change blocks the calling thread: 3000 ms on ProArt, 1500 ms
                // otherwise. The success path below then adds Delay_Time on top.
                case "displaymode":
                    success = vcpAPI.SetDisplayModeByProduct(ptr, value, currentSeries);
                    if (currentSeries == ProductLine.ProArt)
                    {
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
                    success = vcpAPI.SetOverDrive(ptr, value);
                    break;
                case "shadowboost":
                    success = vcpAPI.SetShadowBoost(ptr, value);
                    break;
                case "sharpness":
                    success = vcpAPI.SetSharpness(ptr, value);
                    break;
                case "ascr":
                    // ASCR takes the IsNewVCP flag in addition to the value, unlike the other
                    // plain setters here.
                    success = vcpAPI.SetASCR(ptr, value, DisplayVariables.IsNewVCP);
                    break;
                case "gamma":
                    success = vcpAPI.SetGamma(ptr, value);
                    break;
                case "bluelightfilter":
                    success = vcpAPI.SetBlueLightFilter(ptr, value);
                    break;
                case "colortemperature":
                    // The colortemperature item is written through SetColorPreset.
                    success = vcpAPI.SetColorPreset(ptr, value);
                    break;
                case "redgain":
                    success = vcpAPI.SetRedGain(ptr, value);
                    break;
                case "greengain":
                    success = vcpAPI.SetGreenGain(ptr, value);
                    break;
                case "bluegain":
                    success = vcpAPI.SetBlueGain(ptr, value);
                    break;
                case "redoffset":
                    success = vcpAPI.SetRedOffset(ptr, value);
                    break;
                case "greenoffset":
                    success = vcpAPI.SetGreenOffset(ptr, value);
                    break;
                case "blueoffset":
                    success = vcpAPI.SetBlueOffset(ptr, value);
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
                    // The inputrange item is written through SetInputSource.
                    success = vcpAPI.SetInputSource(ptr, value);
                    break;
                case "blacksignal":
                    success = vcpAPI.SetBlackLevelSignal(ptr, value);
                    break;
                case "blackbacklight":
                    // The blackbacklight item is written through SetBacklightLevelWhite.
                    success = vcpAPI.SetBacklightLevelWhite(ptr, value);
                    break;
                case "volume":
                    success = vcpAPI.SetAudioVolume(ptr, value);
                    break;
                // aivisual changes page radio buttons instead of writing a VCP value.
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so success is
                // set before the break. A value other than 0 or 1 leaves success false.
                case "aivisual":
                    if (value == 0)
                    {
                        // Value 0 checks BackUp and then the radio button for the stored preset
                        // mode.
                        this.Dispatcher.Invoke(() =>
                        {
                            BackUp.IsChecked = true;
                            // PresentMode 1 to 8 each select one preset button. Any other number,
                            // including 0, selects Racing.
                            switch (CurrentSettings.PresentMode)
                            {
                                case 1:
                                    Cinema.IsChecked = true;
                                    break;
                                case 2:
                                    Scenery.IsChecked = true;
                                    break;
                                case 3:
                                    SRGB.IsChecked = true;
                                    break;
                                case 4:
                                    User.IsChecked = true;
                                    break;
                                case 5:
                                    Racing.IsChecked = true;
                                    break;
                                case 6:
                                    RTS.IsChecked = true;
                                    break;
                                case 7:
                                    FPS.IsChecked = true;
                                    break;
                                case 8:
                                    MOBA.IsChecked = true;
                                    break;
                                default:
                                    Racing.IsChecked = true;
                                    break;
                            }
                            // Success here means the Ai toggle ended up unchecked after the preset
                            // was selected.
                            if (Ai.IsChecked != true)
                            {
                                success = true;
                            }
                        });
                    }
                    else if (value == 1)
                    {
                        // Value 1 checks the Ai toggle, and success is reported if it really is
                        // checked afterward.
                        this.Dispatcher.Invoke(() =>
                        {
                            Ai.IsChecked = true;
                            if (Ai.IsChecked == true)
                            {
                                success = true;
                            }
                            
                            // This sets errorCode even when success is true. Because the success
                            // path below leaves errorCode alone, the method can return true with
                            // NotSupport when aiEngineUpdater reports no engine.
                            if (aiEngineUpdater.IsAiEngineExist)
                            {
                                errorCode = ReturnStatus.NoError;
                            }
                            else
                            {
                                errorCode = ReturnStatus.NotSupport;
                            }
                        });
                    }
                    break;
                case "hdrsettings":
                    // Only Display Mode is From MG, we need to change HDR to On first
                    if (value == 0 || value == 1)
                    {
                        // Values 0 and 1 go to getHDRInfo.SetDeviceHDRStatus for the current
                        // device name, not to vcpAPI.
                        success = getHDRInfo.SetDeviceHDRStatus(value, DeviceStatus.DeviceName);
                    }
                    else
                    {
                        // Any other value is treated as a display mode. HDR is turned on first and
                        // that call's result is ignored. After a 500 ms pause, only the
                        // display-mode write decides success.
                        getHDRInfo.SetDeviceHDRStatus(1, DeviceStatus.DeviceName);
                        Thread.Sleep(500);
                        success = vcpAPI.SetDisplayModeByProduct(ptr, value, currentSeries);
                    }
                    break;
                case "crosshair":
                    // Crosshair value 0 turns it off. Any nonzero value is sent as 7 when
                    // IsNewCrosshair is set and as 1 otherwise. For example, a request of 3
                    // becomes 7 or 1, never 3.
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
                    // The FPS counter is reduced to on or off: 0 stays 0 and every other value is
                    // sent as 1.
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
                    success = vcpAPI.SetGamePlusTimer(ptr, value);
                    break;
                case "displayalignment":
                    // Display alignment is also reduced to 0 or 1, in the same way as the FPS
                    // counter.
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
           }
            // Only a failed write changes errorCode here. A successful one keeps whatever the
            // aivisual branch may have set.
            if (!success)
            {
                errorCode = ReturnStatus.CommandError;
            }
            else
            {
                // After a successful write, the method waits the monitor's Delay_Time before
                // returning, so back-to-back requests are spaced out.
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            }
            return success;
        }
        /// <summary>
        /// Get current VCP status and back to AIAdvisor
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="modelName"></param>
        /// <param name="item"></param>
        private void GetVCPFromAiAdvisorAndReply(IntPtr ptr, string modelName, string item)
        {
            // maxValue stays 0 for items whose getter does not fill it, such as ascr and aivisual,
            // so the reply then carries a max of 0.
            bool success = false;
            uint currentValue = 0;
            uint maxValue = 0;
            errorCode = ReturnStatus.NoError;
            ProductLine currentSeries = Utils.GetProductLine(modelName);

            // Value 0 is passed because a read has no target value. Only the mode and item are
            // being checked.
            if (!IsCurrentModeSupportCommand(ptr, modelName, item, 0))
            {
                errorCode = ReturnStatus.NotSupport;
                // On NotSupport the reply carries the numeric error code in the value slot, 0 as
                // max and false as the success flag. The method then returns without touching the
                // device.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AiAdvisor, (uint)errorCode, 0, item, "", false, false);
                return;
            }
            switch (item.ToLower())
            {
                case "displaymode":
                    // The read is tried up to four times (i = 0 to 3), with a Delay_Time pause
                    // after each failure, including the last one. Every device-read case below
                    // repeats this pattern.
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetDisplayModeByProduct(currentSeries, ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }

                    // For model names that do not contain "pa" (compared in lower case), only the
                    // low byte is kept. For example, 0x1203 becomes 0x03, while a name containing
                    // "pa" gets the full value.
                    if (!modelName.ToLower().Contains("pa"))
                    {
                        currentValue &= 0xff;
                    }
                    break;
                case "brightness":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBrightness(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "contrast":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetContrast(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "saturation":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "hue":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetHue(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "overdrive":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetOverDrive(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "shadowboost":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetShadowBoost(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sharpness":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetSharpness(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "ascr":
                    for (int i = 0; i <= 3; i++)
                    {
                        // GetASCR takes IsNewVCP and fills no max value, so maxValue stays 0 in
                        // the reply.
                        success = vcpAPI.GetASCR(ptr, ref currentValue,DisplayVariables.IsNewVCP);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "gamma":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetGamma(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "bluelightfilter":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBlueLightFilter(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "colortemperature":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetColorPreset(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "redgain":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetRedGain(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "greengain":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetGreenGain(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "bluegain":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBlueGain(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "redoffset":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetRedOffset(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "greenoffset":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetGreenOffset(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "blueoffset":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBlueOffset(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationr":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetRedSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationg":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetGreenSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationb":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBlueSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationc":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetCyanSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationm":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetMagentaSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "sixaxissaturationy":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetYellowSaturation(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "dynamicdimming":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetDynamicDimming(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "inputrange":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetInputSource(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "blacksignal":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBlackLevelSignal(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "blackbacklight":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetBacklightLevelWhite(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "volume":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetAudioVolume(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "aivisual":
                    // Reported from the Ai toggle's checked state with no device read. Because no
                    // device call is made, success is set directly.
                    currentValue = (uint)(Ai.IsChecked == true ? 1 : 0);
                    success = true;
                    break;
                case "hdrsettings":
                    // On ProArt the current display mode is read into currentValue. Any of the
                    // five listed mode codes is returned as is, and any other result is replaced
                    // by 1 or 0 from CheckDeviceHDRStatus. For example, 0x1401 is returned
                    // unchanged, while 0x0005 becomes 1 if HDR is reported on.
                    if (currentSeries == ProductLine.ProArt)
                    {
                        for (int i = 0; i <= 3; i++)
                        {
                            success = vcpAPI.GetDisplayModeByProduct(currentSeries, ptr, ref currentValue, ref maxValue);
                            if (success)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                            }
                        }
                        // Other modes might need add to here if new mode is added.
                        if ((currentValue != 0x1400) &&
                            (currentValue != 0x1401) &&
                            (currentValue != 0x1402) &&
                            (currentValue != 0x1303) &&
                            (currentValue != 0x1304))
                        {
                            // The replacement also runs when all four reads failed, since 0 is not
                            // in the list. The reply is still a CommandError, because success
                            // stays false.
                            if (getHDRInfo.CheckDeviceHDRStatus(modelName))
                            {
                                currentValue = 1;
                            }
                            else
                            {
                                currentValue = 0;
                            }
                        }
                    }
                    else if (currentSeries == ProductLine.Gaming)
                    {
                        // Gaming models read through GetHDR with the IsNewVCP flag, which also
                        // fills maxValue. The seven listed codes are kept, and every other value
                        // is replaced by 1 or 0 from the device HDR status.
                        for (int i = 0; i <= 3; i++)
                        {
                            success = vcpAPI.GetHDR(ptr, ref currentValue, ref maxValue, DisplayVariables.IsNewVCP);
                            if (success)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                            }
                        }
                        if ((currentValue != 0x101) &&
                                (currentValue != 0x102) &&
                                (currentValue != 0x103) &&
                                (currentValue != 0x104) &&
                                (currentValue != 0x205) &&
                                (currentValue != 0x206) &&
                                (currentValue != 0x207))
                        {
                            if (getHDRInfo.CheckDeviceHDRStatus(modelName))
                            {
                                currentValue = 1;
                            }
                            else
                            {
                                currentValue = 0;
                            }
                        }
                    }
                    // A product line that is neither ProArt nor Gaming enters neither branch, so
                    // success stays false and a CommandError reply is sent.
                    break;
                case "crosshair":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetCrosshair(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    // The raw crosshair value is reduced to 1 or 0. This way the advisor sees the
                    // same on/off form it sends, even though the setter may write 7.
                    if (currentValue != 0)
                    {
                        currentValue = 1;
                    }
                    else
                    {
                        currentValue = 0;
                    }
                    break;

                case "fpscounter":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetFPSCounter(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    // Same 0 or 1 reduction as the crosshair, applied to the FPS counter value.
                    if (currentValue != 0)
                    {
                        currentValue = 1;
                    }
                    else
                    {
                        currentValue = 0;
                    }
                    break;
                case "gameplustimer":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetGamePlusTimer(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "displayalignment":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetDisplayAlignment(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "screenmove":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetOLEDScreenMove(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
                case "pixelcleaningreminder":
                    for (int i = 0; i <= 3; i++)
                    {
                        success = vcpAPI.GetOLEDReminder(ptr, ref currentValue, ref maxValue);
                        if (success)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                    }
                    break;
            }

            // Even after a successful read, Delay_Time passes again before the reply is sent.
            if (!success)
            {
                errorCode = ReturnStatus.CommandError;
            }
            else
            {
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
            }

            // At this point errorCode can only be NoError or CommandError, because NotSupport
            // returned early. So exactly one of these two replies is sent.
            if (errorCode == ReturnStatus.NoError)
            {
                // A success reply carries the read value, its max, the item name and the success
                // flag true.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AiAdvisor, currentValue, maxValue, item, "", true, false);
            }
            else if (errorCode == ReturnStatus.CommandError)
            {
                // A failure reply puts the numeric CommandError code in the value slot, with a max
                // of 0 and the flag false.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual, MainWindow.ControlBehavior.AiAdvisor, (uint)errorCode, 0, item, "", false, false);
            }
        }

        /// <summary>
        /// Shows the one introduction image that matches DeviceStatus.DeviceTheme, or hides all
        /// three when isVisible is false. Hidden, unlike Collapsed, keeps each image's layout
        /// space.
        /// </summary>
        private void SetIntroductionImage(bool isVisible)
        {
            if (isVisible)
            {
                // A theme outside the three listed ones hits the default case and leaves the
                // current visibilities unchanged.
                switch (DeviceStatus.DeviceTheme)
                {
                    case ThemeStyle.ROG:
                        IntroductionROGImage.Visibility = Visibility.Visible;
                        IntroductionProArtImage.Visibility = Visibility.Hidden;
                        IntroductionStandardImage.Visibility = Visibility.Hidden;
                        break;
                    case ThemeStyle.ProArt:
                        IntroductionROGImage.Visibility = Visibility.Hidden;
                        IntroductionProArtImage.Visibility = Visibility.Visible;
                        IntroductionStandardImage.Visibility = Visibility.Hidden;
                        break;
                    case ThemeStyle.Standard:
                        IntroductionROGImage.Visibility = Visibility.Hidden;
                        IntroductionProArtImage.Visibility = Visibility.Hidden;
                        IntroductionStandardImage.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                IntroductionROGImage.Visibility = Visibility.Hidden;
                IntroductionProArtImage.Visibility = Visibility.Hidden;
                IntroductionStandardImage.Visibility = Visibility.Hidden;
            }
        }

        private void Introduction_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
        private void Introduction_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
         }

        /// <summary>
        /// Stores the chosen ACE color richness index and re-sends the display mode with that
        /// richness folded in. The result of SetDisplayMode is not checked.
        /// </summary>
        private void AceColorRichnessCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // InitialFlag guards against the page's own population of the combo during loading.
            // Without it, loading would write to the monitor and mark settings as changed.
            if (CurrentSettings.InitialFlag)
                return;

            // SelectedIndex is -1 when the combo has no selection, and that must not be cast to
            // uint.
            if (AceColorRichnessCombo.SelectedIndex < 0)
                return;

            uint colorRichness = (uint)AceColorRichnessCombo.SelectedIndex;

            CurrentSettings.ColorRichness = colorRichness;

            UserVariables.UIsSettingsChanged = true;

            // Richness goes in bits 8 and up, and the present mode in the low bits. For example,
            // richness 2 with PresentMode 5 gives (2 << 8) | 5 = 0x205.
            uint currentMode = (colorRichness << 8) | CurrentSettings.PresentMode;
            vcpAPI.SetDisplayMode(hMonitor, currentMode, DeviceStatus.Series, DisplayVariables.IsSRGBCalibration);
        }

        /// <summary>
        /// Maps the ACE gamma combo index to a device gamma value and writes it to hMonitor.
        /// </summary>
        private void AceGammaCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
                return;

            if (AceGammaCombo.SelectedIndex < 0)
                return;

            // Settings are marked changed only when the index differs from the stored one. Picking
            // the current entry again does not count as a change.
            if (CurrentSettings.AceGamma != AceGammaCombo.SelectedIndex)
                UserVariables.UIsSettingsChanged = true;

            CurrentSettings.AceGamma = (uint)AceGammaCombo.SelectedIndex;

            uint gammaValue = 0;

            // Indices 0 to 4 map to 0x5000 through 0xA000, rising by 0x1400 per step; for example,
            // index 2 gives 0x7800. An index above 4 leaves gammaValue at 0, and that is what gets
            // written.
            switch (AceGammaCombo.SelectedIndex)
            {
                case 0:
                    gammaValue = 0x5000;
                    break;
                case 1:
                    gammaValue = 0x6400;
                    break;
                case 2:
                    gammaValue = 0x7800;
                    break;
                case 3:
                    gammaValue = 0x8C00;
                    break;
                case 4:
                    gammaValue = 0xA000;
                    break;
            }
            // The write result is not checked, so a failed write leaves CurrentSettings.AceGamma
            // updated regardless.
            vcpAPI.SetGamma(hMonitor, gammaValue);
        }

        /// <summary>
        /// Gaming gamma combo: uses the same index-to-value table as the ACE handler.
        /// </summary>
        private void GammaCombo_SelectionChanged_Gaming(object sender, SelectionChangedEventArgs e)
        {
            if (CurrentSettings.InitialFlag)
                return;

            if (GammaCombo.SelectedIndex < 0)
                return;

            // Unlike the ACE handler, this one marks settings changed on every selection after
            // loading and does not store the index in CurrentSettings.
            UserVariables.UIsSettingsChanged = true;

            uint gammaValue = 0;

            switch (GammaCombo.SelectedIndex)
            {
                case 0:
                    gammaValue = 0x5000;
                    break;
                case 1:
                    gammaValue = 0x6400;
                    break;
                case 2:
                    gammaValue = 0x7800;
                    break;
                case 3:
                    gammaValue = 0x8C00;
                    break;
                case 4:
                    gammaValue = 0xA000;
                    break;
            }
            vcpAPI.SetGamma(hMonitor, gammaValue);
        }

        /// <summary>
        /// Keeps the red saturation label in step with the slider and writes each new value to the
        /// monitor.
        /// </summary>
        private void AceSatR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The label is updated before the InitialFlag check, so it follows the slider during
            // loading too. aceSatRHwMax is passed so the text can be formatted against that
            // hardware max.
            AceSatRValue.Text = FormatAceSixColorValue(AceSatRSlider.Value, aceSatRHwMax);

            if (CurrentSettings.InitialFlag)
                return;

            // One write is sent per value change, so dragging the slider sends a stream of writes.
            // The cast truncates, so 37.8 becomes 37.
            vcpAPI.SetRedSaturation(hMonitor, (uint)AceSatRSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// On mouse release, hands VerifySliderValueAsync a key, the released value, a reader that
        /// returns the call result with the read value, and a writer for the same control.
        /// </summary>
        private void AceSatR_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The handle and target are copied into locals. The delegates therefore keep using the
            // values from the moment of release, even if hMonitor or the slider changes later.
            var ptr = hMonitor;
            uint targetValue = (uint)AceSatRSlider.Value;
            // The reader throws away the max it reads and returns a (bool, uint) tuple: the call's
            // result and the current value.
            VerifySliderValueAsync("AceSatR", targetValue,
                () => { uint v = 0, m = 0; return (vcpAPI.GetRedSaturation(ptr, ref v, ref m), v); },
                val => vcpAPI.SetRedSaturation(ptr, val));
        }

        /// <summary>
        /// Same pattern as the red slider, applied to yellow saturation with its own hardware max.
        /// </summary>
        private void AceSatY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AceSatYValue.Text = FormatAceSixColorValue(AceSatYSlider.Value, aceSatYHwMax);

            if (CurrentSettings.InitialFlag)
                return;

            vcpAPI.SetYellowSaturation(hMonitor, (uint)AceSatYSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Verifies the yellow slider's released value with the same reader and writer pattern used
        /// for red.
        /// </summary>
        private void AceSatY_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ptr = hMonitor;
            uint targetValue = (uint)AceSatYSlider.Value;
            VerifySliderValueAsync("AceSatY", targetValue,
                () => { uint v = 0, m = 0; return (vcpAPI.GetYellowSaturation(ptr, ref v, ref m), v); },
                val => vcpAPI.SetYellowSaturation(ptr, val));
        }

        /// <summary>
        /// Same pattern as the red slider, applied to green saturation with its own hardware max.
        /// </summary>
        private void AceSatG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AceSatGValue.Text = FormatAceSixColorValue(AceSatGSlider.Value, aceSatGHwMax);

            if (CurrentSettings.InitialFlag)
                return;

            vcpAPI.SetGreenSaturation(hMonitor, (uint)AceSatGSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }

        /// <summary>
        /// Verifies the green slider's released value with the same reader and writer pattern used
        /// for red.
        /// </summary>
        private void AceSatG_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ptr = hMonitor;
            uint targetValue = (uint)AceSatGSlider.Value;
            VerifySliderValueAsync("AceSatG", targetValue,
                () => { uint v = 0, m = 0; return (vcpAPI.GetGreenSaturation(ptr, ref v, ref m), v); },
                val => vcpAPI.SetGreenSaturation(ptr, val));
        }
	}
}
