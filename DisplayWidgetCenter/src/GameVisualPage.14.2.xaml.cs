/*
 * Answers an AiAdvisor query for one monitor setting by reading it from the monitor and sending
 * the result back through the main window. The item name picks which getter on vcpAPI to call.
 * Each read is tried several times with a pause between attempts, and some raw values are then
 * reduced to the form the reply uses. The errorCode field holds the outcome between steps and
 * decides which reply is sent. Every path that gets past the support check ends in exactly one
 * CallFromPage call: a success reply carrying value and maximum, or a failure reply carrying the
 * error code.
 */
using lib;
using System;
using System.Resources;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using static DisplayWidgetCenter.DisplayVariables;
using static DisplayWidgetCenter.Utils;
using static lib.DisplayModeTable;

namespace DisplayWidgetCenter
{
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Reads the setting named by item from the monitor behind ptr and replies to AiAdvisor.
        /// Callers get no return value; the outcome travels only through CallFromPage. A success
        /// reply has the value and maximum with the success flag true. A failure reply puts the
        /// numeric status in the value slot, 0 in maximum, and false in the flag. Matching on item
        /// ignores case, so "Brightness" and "brightness" take the same branch.
        /// </summary>
        private void GetVCPFromAiAdvisorAndReply(IntPtr ptr, string modelName, string item)
        {
            // result starts false, so any branch that never sets it is reported as CommandError.
            // That includes the default case, which covers unknown item names, and an hdrsettings
            // request whose product line matches neither handled case.
            bool result = false;
            uint value = 0;
            // maximum stays 0 for the items whose getter is not given it, namely ascr, and for
            // aivisual, which never touches the monitor. Replies for those items therefore carry a
            // maximum of 0.
            uint maximum = 0;

            // errorCode is a field, not a local. It is reset here so that a status left over from
            // an earlier request cannot choose the reply at the end.
            errorCode = ReturnStatus.NoError;
            // The product line matters only to the displaymode and hdrsettings branches, where it
            // selects the getter or the HDR handling.
            ProductLine productLine = GetProductLine(modelName);

            // The support check runs before any monitor access. If it fails, a NotSupport reply is
            // sent and the method returns at once, so the switch and the closing reply logic never
            // run for that request.
            if (IsCurrentModeSupportCommand(ptr, modelName, item, 0) == false)
            {
                errorCode = ReturnStatus.NotSupport;
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual,
                                             MainWindow.ControlBehavior.AiAdvisor,
                                             (uint)errorCode, 0, item, "", false, false);
                return;
            }

            // Almost every case follows the same retry pattern. The loop runs for i = 0..3, which
            // allows up to four attempts, and it leaves as soon as the getter returns true. After
            // each failed attempt, the last one included, it sleeps for Delay_Time, so four
            // failures cost four delays.
            switch (item.ToLower())
            {
                case "displaymode":
                    for (var i = 0; i <= 3; i++)
                    {
                        // The display mode getter is chosen by product line rather than being a
                        // single fixed call.
                        result = vcpAPI.GetDisplayModeByProduct(productLine, ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    // For any model name that contains "pa", in any case, the full display mode
                    // value is kept. All other models keep only the low byte, so a raw 0x1203
                    // would be reported as 0x03. The substring test matches "pa" anywhere in the
                    // name.
                    if (modelName.ToLower().Contains("pa") is true)
                        break;
                    else
                        value &= 0x00FF;
                    break;

                case "brightness":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBrightness(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "contrast":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetContrast(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "saturation":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "hue":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetHue(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "overdrive":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetOD(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "shadowboost":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetShadowBoost(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sharpness":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetSharpness(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "ascr":
                    for (var i = 0; i <= 3; i++)
                    {
                        // Unlike the other getters, GetASCR is given the IsNewVCP flag instead of
                        // a maximum. This is why maximum stays 0 in the reply for this item.
                        result = vcpAPI.GetASCR(ptr, ref value, IsNewVCP);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "gamma":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetGamma(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "bluelightfilter":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlueLightFilter(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "colortemperature":
                    for (var i = 0; i <= 3; i++)
                    {
                        // The "colortemperature" item is answered by reading the color preset.
                        result = vcpAPI.GetColorPreset(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "redgain":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetRed(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "greengain":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetGreen(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "bluegain":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlue(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "redoffset":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlackLevelRed(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "greenoffset":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlackLevelGreen(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "blueoffset":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlackLevelBlue(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationr":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetRedSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationg":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetGreenSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationb":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlueSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationc":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetCyanSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationm":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetMagentaSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "sixaxissaturationy":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetYellowSaturation(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "dynamicdimming":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetDynamicDimming(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "inputrange":
                    for (var i = 0; i <= 3; i++)
                    {
                        // The "inputrange" item is answered by GetInputSelect.
                        result = vcpAPI.GetInputSelect(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "blacksignal":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetBlackLevelSignal(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "blackbacklight":
                    for (var i = 0; i <= 3; i++)
                    {
                        // The "blackbacklight" item is answered by GetBacklight.
                        result = vcpAPI.GetBacklight(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "aivisual":
                    // This item is read from the Ai check box on the page rather than from the
                    // monitor. The value is 1 when the box is checked and 0 otherwise, including
                    // when IsChecked is null. result is set to true by hand because no getter runs
                    // to set it.
                    if (Ai.IsChecked == true)
                        value = 1;
                    else
                        value = 0;
                    result = true;
                    break;
                case "hdrsettings":
                    // HDR state is handled in two ways, depending on the product line. Any other
                    // product line skips both branches, leaves result false, and is reported as
                    // CommandError.
                    if (productLine == ProductLine.ProArt)
                    {
                        for (var i = 0; i <= 3; i++)
                        {
                            // For ProArt, the HDR answer starts from the display mode value, which
                            // is read through the same by-product getter used for displaymode.
                            // Unlike that case, the value is not masked to its low byte here.
                            result = vcpAPI.GetDisplayModeByProduct(productLine, ptr, ref value, ref maximum);
                            if (result is true)
                                break;
                            else
                                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }
                        // If the display mode is one of these five codes, the raw value is sent
                        // unchanged. The break here leaves the whole switch, not only the if
                        // statement.
                        if (value == 0x1400 || value == 0x1401 || value == 0x1402 ||
                            value == 0x1303 || value == 0x1304)
                        {
                            break;
                        }
                        else
                        {
                            // For any other display mode, the raw value is replaced by 1 or 0 from
                            // the HDR status found for the model name. The reply then carries a
                            // flag instead of the mode code.
                            if (getHDRInfo.CheckDeviceHDRStatus(modelName) is true)
                                value = 1;
                            else
                                value = 0;
                        }
                    }
                    else if (productLine == default(ProductLine))
                    {
                        for (var i = 0; i <= 3; i++)
                        {
                            result = vcpAPI.GetHDR(ptr, ref value, ref maximum, IsNewVCP);
                            if (result)
                                break;
                            else
                                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                        }

                        // These seven HDR codes pass through unchanged. Any other read value is
                        // replaced by 1 or 0 from the model's HDR status, as in the ProArt branch.
                        if (value == 0x101 || value == 0x102 || value == 0x103 ||
                            value == 0x104 || value == 0x205 ||
                            value == 0x206 || value == 0x207)
                        {
                            break;
                        }
                        else
                        {
                            if (getHDRInfo.CheckDeviceHDRStatus(modelName) is true)
                                value = 1;
                            else
                                value = 0;
                        }
                    }
                    break;
                case "crosshair":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetCrosshair(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    // Any nonzero crosshair value is reduced to 1, so a raw 5 is reported as 1.
                    // The reply only says whether the crosshair is on.
                    if (value != 0)
                        value = 1;
                    break;
                case "fpscounter":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetFPSCounter(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    // FPS counter values are reduced to on/off in the same way as crosshair:
                    // nonzero becomes 1.
                    if (value != 0)
                        value = 1;
                    break;
                case "gameplustimer":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetGamePlusTimer(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "displayalignment":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetDisplayAlignment(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "screenmove":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetOLEDScreenMove(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;
                case "pixelcleaningreminder":
                    for (var i = 0; i <= 3; i++)
                    {
                        result = vcpAPI.GetOLEDReminder(ptr, ref value, ref maximum);
                        if (result is true)
                            break;
                        else
                            Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);
                    }
                    break;

                // Item names with no case of their own land here without reading anything. result
                // stays false, so the requester gets a CommandError reply rather than no reply.
                default:    //Other
                    break;
            }

            // When a branch succeeded there is one more Delay_Time pause before the reply, on top
            // of any pauses taken during retries. A failure is turned into CommandError with no
            // extra pause. At this point errorCode can only be NoError or CommandError, because
            // NotSupport has already returned.
            if (result is false)
                errorCode = ReturnStatus.CommandError;
            else
                Thread.Sleep(MainWindow.PresentMonitor.Delay_Time);

            // On success, the value after any masking or 0/1 reduction is sent together with the
            // maximum the getter reported.
            if (errorCode is ReturnStatus.NoError)
            {
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual,
                                             MainWindow.ControlBehavior.AiAdvisor,
                                             value, maximum, item, "", true, false);
            }
            else if (errorCode is ReturnStatus.CommandError)
            {
                // On failure, the numeric CommandError status is sent in the value slot, so the
                // receiver has to check the flag before reading the value as a setting.
                mainWindow.CallFromPage(MainWindow.ControlBehavior.GameVisual,
                                        MainWindow.ControlBehavior.AiAdvisor,
                                        (uint)errorCode, 0, item, "", false, false);
            }
        }

    }
}
