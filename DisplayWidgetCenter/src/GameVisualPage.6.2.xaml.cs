/*
 * Applies the preset in CurrentSettings.PresentMode to the settings page. It picks a branch by
 * DeviceStatus.Series and mode number, reads some settings through the Load methods, and writes
 * fixed values over others in CurrentSettings. It then sends one batch of Set...Group calls to the
 * UI thread with Dispatcher.Invoke. A shared tail sets the red, green and blue groups from
 * IsColorTempUser outside ProductLine.ProArt, restyles the sliders, shows the controls again and
 * snapshots the settings. CurrentSettings.InitialFlag stays true until that snapshot, and a mode
 * sync may then be queued on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using System.ServiceModel;
using Serilog;
using ComboBox = System.Windows.Controls.ComboBox;
using Keyboard = System.Windows.Input.Keyboard;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Http;
using DisplayIpc;
using H.Pipes;
using System.Net.Sockets;
using Microsoft.Web.WebView2.Wpf;
using MonitorInfo;
using WPFLocalizeExtension.Engine;
using Microsoft.CSharp.RuntimeBinder;
using static AIGameVisual.Enums;
using System.Text.Json.Nodes;
using HidLibrary;
using System.Management;

namespace DisplayWidgetCenter
{
  /// <summary>
  /// GameVisualPage.xaml 的互動邏輯
  /// </summary>
  public partial class GameVisualPage : BasePage
  {
    /// <summary>
    /// ModeHandler takes no arguments. It reads CurrentSettings.PresentMode, DeviceStatus and
    /// DisplayVariables, and writes CurrentSettings, the page's controls and UserVariables. Every
    /// case follows the same order: Load calls and forced values run on the calling thread, then
    /// one delegate sets the control groups on the UI thread. That way the group calls come after
    /// the values for the mode are already in CurrentSettings. A DeviceStatus.Series value that
    /// matches none of the four ProductLine checks below loads nothing and goes straight to the
    /// shared tail.
    /// </summary>
    private void ModeHandler()
        {
            // The flag is raised before any Load call and cleared only after
            // SaveCurrentSettingsToPreviousSettings near the end. Everything this method changes
            // in between happens while it is true. No finally block resets it, so if a step throws
            // before the end, the flag stays true.
            CurrentSettings.InitialFlag = true;                        
            Log.Information("[DisplayWidgetCenter::ModeHandler] Set ModeHandler Start !!");
            // Mode numbers 1 to 8 have cases in the Gaming branch. Any other PresentMode,
            // including 0, falls to the default case, which loads nothing and only changes control
            // visibility.
            if (DeviceStatus.Series == ProductLine.Gaming)
            {
                switch (CurrentSettings.PresentMode)
                {
                    // Gaming mode 1 loads seven settings and writes BlueFilter and Hue to 0.0
                    // without reading them. Those two are also the only groups that get false in
                    // the delegate below, so both disabled controls are left holding zero. The
                    // shared tail can still turn Red, Green and Blue to false afterwards when
                    // IsColorTempUser is false.
                    case 1u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        // These assignments come after the Load calls, so BlueFilter and Hue end
                        // at 0.0 whatever the Load calls did. Moving them above the loads would
                        // change that order.
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        // Dispatcher.Invoke runs this delegate synchronously on the page's UI
                        // thread and blocks until it finishes. The group calls therefore finish
                        // before the case breaks, even when ModeHandler is called from a worker
                        // thread. Any control-touching call must stay inside a delegate like this
                        // one.
                        Action act3 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act3);
                        break;
                    // Gaming mode 2 loads the same seven settings as mode 1 and forces the same
                    // two values, and its delegate flags the groups the same way. The only
                    // difference is the load order: OD and ASCR are read before Saturation here.
                    case 2u:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadASCR();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadShadowBoost();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act4 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act4);
                        break;
                    // Gaming mode 3 reads only Brightness and OD. It fixes ColorTemp at 2,
                    // Contrast at 80, Saturation at 50, BlueFilter and Hue at 0, and ASCR at
                    // false, and it clears IsColorTempUser. Only the Brightness and OD groups get
                    // true below. For example, a Contrast of 55 before the call becomes 80 here,
                    // and SaveCurrentSettingsToPreviousSettings later stores that 80.
                    case 3u:
                        LoadBrightness();
                        LoadOD();
                        CurrentSettings.ColorTemp = 2u;
                        CurrentSettings.Contrast = 80.0;
                        CurrentSettings.Saturation = 50.0;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;
                        CurrentSettings.ASCR = false;
                        // The shared tail skips its red, green and blue step whenever PresentMode
                        // is 3. So the false these three groups get below is their final state for
                        // this mode, whatever IsColorTempUser says.
                        DisplayVariables.IsColorTempUser = false;

                        Action act5 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        };
                        this.Dispatcher.Invoke(act5);
                        break;
                    // Gaming mode 4 is the only Gaming case that loads Red, Green and Blue itself,
                    // and it forces no values. BlueFilter and Hue keep whatever CurrentSettings
                    // already held, even though their groups get false. If IsColorTempUser is
                    // true, the shared tail loads Red, Green and Blue a second time.
                    case 4u:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadShadowBoost();
                        LoadASCR();
                        LoadSaturation();
                        LoadColorTemp();
                        LoadRed();
                        LoadGreen();
                        LoadBlue();

                        Action act10 = delegate
                        {   
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act10);
                        break;
                    // Gaming mode 5 first forces Hue, Saturation and BlueFilter to 0 and ASCR to
                    // false. It then splits three ways: HDR off with power saving off, HDR off
                    // with power saving on, and HDR on. The last branch is chosen whenever
                    // IsEnableHDR is true, so IsPowerSavingMode is not checked once HDR is on.
                    case 5u:
                        CurrentSettings.Hue = 0.0;
                        // Saturation stays at 0.0 only on the power-saving path, because that path
                        // makes no LoadSaturation call. The normal path and the HDR path both call
                        // LoadSaturation after this line.
                        CurrentSettings.Saturation = 0.0;
                        CurrentSettings.BlueFilter = 0.0;
                        // ASCR stays false on the power-saving and HDR paths, which never call
                        // LoadASCR. Only the normal path below reads it back.
                        CurrentSettings.ASCR = false;
                        if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();
                            // DeviceName is upper-cased before Contains, so this model check
                            // ignores case. When the name matches, this LoadSaturation call is
                            // skipped. Otherwise Saturation is read once more, this time after
                            // ColorTemp. The same test runs again inside the UI delegate.
                            if (!DeviceStatus.DeviceName.ToUpper().Contains("PG27AQDM"))
                            {
                                LoadSaturation();
                            }

                            Action act16 = delegate
                            {
                                // isBLFMaxValue is read when the delegate runs on the UI thread,
                                // which is after LoadBLFilter above. When it is true, the
                                // Brightness group gets false; otherwise it gets true. It is the
                                // only group in this case whose flag depends on a runtime value
                                // rather than a constant.
                                if (isBLFMaxValue){
                                    SetBrightnessGroup(false);
                                }else{
                                    SetBrightnessGroup(true);
                                }
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(true);
                                SetColorTempGroup(true);
                                // The model test is repeated here because the delegate runs
                                // separately on the UI thread. For a non-matching name, the
                                // Saturation group gets a second true after the first one above.
                                // For a matching name, only the earlier call applies.
                                if (!DeviceStatus.DeviceName.ToUpper().Contains("PG27AQDM"))
                                {
                                    SetSaturationGroup(true);
                                }
                            };
                            this.Dispatcher.Invoke(act16);
                        }
                        else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                        {
                            LoadBrightness();
                            LoadContrast();


                            Action act20 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(false);
                            };
                            this.Dispatcher.Invoke(act20);
                        }
                        else
                        {
                            // On the HDR path, IsSupportAdvanceHDR decides whether the HDR radio
                            // buttons are synced with the display. RACINGModeName is hidden first,
                            // in its own Invoke, before GetAdvanceHDRMode is queried on the
                            // calling thread. When the flag is false, the block is skipped and
                            // only the loads and groups below run.
                            if (DisplayVariables.IsSupportAdvanceHDR)
                            {
                                Action act13 = delegate
                                {
                                    RACINGModeName.Visibility = Visibility.Hidden;
                                };
                                this.Dispatcher.Invoke(act13);
                                uint advanceHDRMode = this.GetAdvanceHDRMode();
                                // The default index is bits 8 to 15 of the advance HDR mode. For
                                // example, 0x0203 masked with 65280 (0xFF00) gives 0x0200, and
                                // shifting right by 8 gives 2. The low byte is discarded here.
                                uint hdrIndex = (advanceHDRMode & 65280U) >> 8;
                                // Modes 1 to 4 replace the byte-derived index with 1, and modes 5
                                // to 7 replace it with 2. All of those have a zero high byte, so
                                // without these overrides they would yield index 0. Any other
                                // value keeps its high byte: 0x0100 gives 1, and 0x0305 gives 3,
                                // which matches neither radio button.
                                if (advanceHDRMode == 1U || advanceHDRMode == 2U || advanceHDRMode == 3U || advanceHDRMode == 4U)
                                {
                                    hdrIndex = 1U;
                                }
                                else if (advanceHDRMode == 5U || advanceHDRMode == 6U || advanceHDRMode == 7U)
                                {
                                    hdrIndex = 2U;
                                }

                                Action act17 = delegate
                                {
                                    // hdrIndex is captured by the closure and read on the UI
                                    // thread. Index 1 checks HDR and returns at once. Index 2
                                    // checks HDRDolbyVision. Any other index, 0 and 3 included,
                                    // checks neither button and leaves both as they were.
                                    if (hdrIndex == 1U)
                                    {
                                        HDR.IsChecked = new bool?(true);
                                        return;
                                    }
                                    if (hdrIndex == 2U)
                                    {
                                        HDRDolbyVision.IsChecked = new bool?(true);
                                    }
                                };
                                this.Dispatcher.Invoke(act17);
                            }
                            // These loads run on every HDR path, whether or not the advance HDR
                            // block above ran.
                            LoadContrast();
                            LoadSaturation();
                            LoadColorTemp();
                            // This assignment comes after LoadContrast, so Contrast always ends at
                            // 0.0 on the HDR path. It is also the value that
                            // SaveCurrentSettingsToPreviousSettings records for this mode.
                            CurrentSettings.Contrast = 0.0;


                            // Under HDR, Brightness gets false while Contrast, Saturation and
                            // ColorTemp get true. All other groups, including Red, Green and Blue,
                            // get false. The shared tail does not revisit the colour groups while
                            // IsEnableHDR is true.
                            Action act21 = delegate
                            {
                                SetBrightnessGroup(false);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act21);
                        }
                        break;
                    // Gaming mode 6 loads the same settings, forces the same two values and flags
                    // the groups the same way as mode 1. The load order differs only slightly.
                    case 6u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();


                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act22 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act22);
                        break;
                    // Gaming mode 7 is the same as mode 6 in loads, forced values and group flags.
                    case 7u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act23 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act23);
                        break;
                    // Gaming mode 8 is mode 1 without LoadSaturation and LoadShadowBoost.
                    // ShadowBoost is fixed at 0 and Saturation at 50, and both of their groups get
                    // false below alongside Hue and BlueFilter. Red, Green and Blue get true here
                    // but can still be turned false by the shared tail.
                    case 8u:
                        LoadBrightness();
                        LoadContrast();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0u;
                        CurrentSettings.Saturation = 50.0;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act24 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act24);
                        break;
                    // An unknown PresentMode hides ControlGrid, Import and Export and turns the
                    // loading style on, without loading any setting. The shared tail still runs in
                    // the same call afterwards. Its actRestore delegate makes those three visible
                    // again and turns the loading style off, so the hidden state lasts only until
                    // ModeHandler returns.
                    default:
                        Action act2 = delegate
                    {
                        ControlGrid.Visibility = Visibility.Hidden;
                        Import.Visibility = Visibility.Hidden;
                        Export.Visibility = Visibility.Hidden;
                        SetLoadingStyle(true);
                    };
                    this.Dispatcher.Invoke(act2);
                        break;
                }
            }
            else if (DeviceStatus.Series == ProductLine.MainStream)
            {
                // MainStream numbers its modes 1 to 8 on its own, separately from Gaming. Its mode
                // 4 carries the HDR and power-saving split that Gaming has under mode 5, and its
                // modes 3 and 7 both fix most values.
                switch (CurrentSettings.PresentMode)
                {
                    // MainStream mode 1 is identical to Gaming mode 1: seven loads, BlueFilter and
                    // Hue forced to 0, and every group true except Hue and BlueFilter.
                    case 1u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act3 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act3);
                        break;
                    // MainStream mode 2 matches MainStream mode 1 exactly, load order included.
                    case 2u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        LoadShadowBoost();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act5 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act5);
                        break;
                    // MainStream mode 3 reads only OD. Unlike Gaming mode 3, it also forces
                    // Brightness to 0.0 and ShadowBoost to 0, and it leaves ColorTemp unforced.
                    // Every group except OD gets false, Brightness included. Because PresentMode
                    // is 3, the shared tail leaves the colour groups as set here.
                    case 3u:
                        LoadOD();
                        DisplayVariables.IsColorTempUser = false;
                        CurrentSettings.Brightness = 0.0;
                        CurrentSettings.Contrast = 80.0;
                        CurrentSettings.Saturation = 50.0;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;
                        CurrentSettings.ShadowBoost = 0u;
                        CurrentSettings.ASCR = false;
                        Action act6 = delegate
                        {
                            SetBrightnessGroup(false);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        };
                        this.Dispatcher.Invoke(act6);
                        break;
                    // MainStream mode 4 first forces Hue, Saturation, BlueFilter and ShadowBoost
                    // to zero and ASCR to false. The first two branches then call LoadBLFilter and
                    // LoadShadowBoost, so only the HDR branch keeps the forced BlueFilter and
                    // ShadowBoost. Saturation and ASCR are never loaded in this case, so they stay
                    // at their forced values on every path.
                    case 4u:
                        CurrentSettings.Hue = 0.0;
                        CurrentSettings.Saturation = 0.0;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.ShadowBoost = 0u;
                        CurrentSettings.ASCR = false;
                        // On the normal path, the Saturation and ASCR groups get false, which
                        // matches the values forced above. BlueFilter and ShadowBoost, both
                        // reloaded, get true. Brightness follows isBLFMaxValue, as in Gaming mode
                        // 5.
                        if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadOD();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();


                            Action act13 = delegate
                            {
                                if (isBLFMaxValue){
                                    SetBrightnessGroup(false);
                                }else{
                                    SetBrightnessGroup(true);
                                }
                                SetContrastGroup(true);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(true);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act13);
                        }
                        else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                        {
                            LoadBrightness();
                            LoadContrast();
                            LoadOD();
                            LoadBLFilter();
                            LoadShadowBoost();
                            LoadColorTemp();


                            Action act17 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(true);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act17);
                        }
                        else
                        {

                            Action act19 = delegate
                            {
                                SetBrightnessGroup(false);
                                SetContrastGroup(false);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(false);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(false);
                            };
                            this.Dispatcher.Invoke(act19);
                        }
                        break;
                    // MainStream mode 5 loads seven settings, ShadowBoost among them, and forces
                    // only Hue and BlueFilter. Those two are also the only groups that get false.
                    case 5u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadShadowBoost();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.Hue = 0.0;
                        CurrentSettings.BlueFilter = 0.0;

                        Action act22 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act22);
                        break;
                    // MainStream mode 6 loads, forces and flags the same as MainStream mode 5, in
                    // a slightly different load order.
                    case 6u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadShadowBoost();
                        LoadColorTemp();
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act25 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(true);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act25);
                        break;
                    // MainStream mode 7 follows Gaming mode 3 in reading only Brightness and OD
                    // and fixing Contrast 80 and Saturation 50. It also forces ShadowBoost to 0
                    // and does not touch ColorTemp. Because it clears IsColorTempUser and the mode
                    // is not 3, the shared tail always gives Red, Green and Blue false here when
                    // HDR is off.
                    case 7u:
                        LoadBrightness();
                        LoadOD();
                        CurrentSettings.Contrast = 80.0;
                        CurrentSettings.Saturation = 50.0;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;
                        CurrentSettings.ShadowBoost = 0u;
                        CurrentSettings.ASCR = false;
                        DisplayVariables.IsColorTempUser = false;
                        Action act27 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(false);
                            SetSaturationGroup(false);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(false);
                            SetGreenColorGroup(false);
                            SetBlueColorGroup(false);
                            SetASCRGroup(false);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(false);
                        };
                        this.Dispatcher.Invoke(act27);
                        break;
                    // Unlike Gaming mode 8, MainStream mode 8 loads Saturation and its group gets
                    // true. Besides BlueFilter and Hue, only ShadowBoost is forced off, and it is
                    // the only other group that gets false.
                    case 8u:
                        LoadBrightness();
                        LoadContrast();
                        LoadSaturation();
                        LoadOD();
                        LoadASCR();
                        LoadColorTemp();
                        CurrentSettings.ShadowBoost = 0u;
                        CurrentSettings.BlueFilter = 0.0;
                        CurrentSettings.Hue = 0.0;

                        Action act28 = delegate
                        {
                            SetBrightnessGroup(true);
                            SetContrastGroup(true);
                            SetSaturationGroup(true);
                            SetHueGroup(false);
                            SetODGroup(true);
                            SetBlueFilterGroup(false);
                            SetRedColorGroup(true);
                            SetGreenColorGroup(true);
                            SetBlueColorGroup(true);
                            SetASCRGroup(true);
                            SetShadowBoostGroup(false);
                            SetColorTempGroup(true);
                        };
                        this.Dispatcher.Invoke(act28);
                        break;
                    // The MainStream default behaves like the Gaming default. It hides the
                    // controls and shows the loading style, and actRestore in the shared tail
                    // undoes both before the method returns.
                    default:
                        Action act4 = delegate
                            {
                                ControlGrid.Visibility = Visibility.Hidden;
                                Import.Visibility = Visibility.Hidden;
                                Export.Visibility = Visibility.Hidden;
                                SetLoadingStyle(true);
                            };
                        this.Dispatcher.Invoke(act4);
                        break;
                }
            }
            else
            {
                if (DeviceStatus.Series == ProductLine.Portable)
                {
                    // Portable modes run from 1 to 9. No Portable case loads ShadowBoost, every
                    // case gives its group false, and every case except mode 5 forces it to 0.
                    // None of these cases checks HDR or power saving.
                    switch (CurrentSettings.PresentMode)
                    {
                        // Portable mode 1 is Gaming mode 1 with ShadowBoost forced to 0 instead of
                        // loaded, and with its group given false.
                        case 1u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act3 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act3);
                            break;
                        // Portable mode 2 matches Portable mode 1 in loads, forced values and
                        // group flags.
                        case 2u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act5 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act5);
                            break;
                        // Portable mode 3 is Gaming mode 3 plus ShadowBoost forced to 0. ColorTemp
                        // is fixed at 2 and IsColorTempUser is cleared, and only Brightness and OD
                        // get true. As a mode-3 case, it is also left alone by the shared tail's
                        // colour step.
                        case 3u:
                            LoadBrightness();
                            LoadOD();
                            CurrentSettings.Contrast = 80.0;
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.Saturation = 50.0;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;
                            CurrentSettings.ASCR = false;
                            CurrentSettings.ColorTemp = 2u;
                            DisplayVariables.IsColorTempUser = false;

                            Action act6 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(false);
                                SetSaturationGroup(false);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(false);
                            };
                            this.Dispatcher.Invoke(act6);
                            break;
                        // Portable mode 4 is the only Portable case that loads BLFilter.
                        // BlueFilter is not forced, and its group gets true. ASCR is loaded, yet
                        // its group gets false.
                        case 4u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadBLFilter();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.Hue = 0.0;

                            Action act13 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(true);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(false);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act13);
                            break;
                        // In Portable mode 5, Hue and BlueFilter are forced before the loads
                        // rather than after them. ShadowBoost is neither loaded nor forced, so it
                        // keeps its previous value while its group gets false.
                        case 5u:
                            CurrentSettings.Hue = 0.0;
                            CurrentSettings.BlueFilter = 0.0;
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();


                            Action act15 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act15);
                            break;
                        // Portable mode 6 matches Portable mode 1.
                        case 6u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act14 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act14);
                            break;
                        // Portable mode 7 matches Portable mode 1, except that OD is loaded before
                        // Contrast.
                        case 7u:
                            LoadBrightness();
                            LoadOD();
                            LoadContrast();
                            LoadSaturation();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act18 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act18);
                            break;
                        // Portable mode 8 matches Portable mode 1.
                        case 8u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act16 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act16);
                            break;
                        // Portable mode 9 matches Portable mode 1.
                        case 9u:
                            LoadBrightness();
                            LoadContrast();
                            LoadSaturation();
                            LoadOD();
                            LoadASCR();
                            LoadColorTemp();
                            CurrentSettings.ShadowBoost = 0u;
                            CurrentSettings.BlueFilter = 0.0;
                            CurrentSettings.Hue = 0.0;

                            Action act11 = delegate
                            {
                                SetBrightnessGroup(true);
                                SetContrastGroup(true);
                                SetSaturationGroup(true);
                                SetHueGroup(false);
                                SetODGroup(true);
                                SetBlueFilterGroup(false);
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                                SetASCRGroup(true);
                                SetShadowBoostGroup(false);
                                SetColorTempGroup(true);
                            };
                            this.Dispatcher.Invoke(act11);
                            break;
                        // The Portable default hides the controls and sets the loading style. The
                        // shared tail restores both in the same call.
                        default:
                            Action act2 = delegate
                        {
                            ControlGrid.Visibility = Visibility.Hidden;
                            Import.Visibility = Visibility.Hidden;
                            Export.Visibility = Visibility.Hidden;
                            SetLoadingStyle(true);
                        };
                        this.Dispatcher.Invoke(act2);
                            break;
                    }
                }
                else
                {
                    // The ProductLine.ProArt branch calls SetProArtComboBoxStatusByMode and
                    // GetProArtGammaStatus on the calling thread before its switch, for every mode
                    // including unknown ones. Its cases cover a wider range of mode numbers, and
                    // several labels share one body. The shared tail's colour step and
                    // single-model step are skipped for this series.
                    if (DeviceStatus.Series == ProductLine.ProArt)
                    {

                        this.SetProArtComboBoxStatusByMode();
                        this.GetProArtGammaStatus();
                        switch (CurrentSettings.PresentMode)
                        {
                            // Mode 0 is handled only in this branch. Modes 0 and 1 force OD to 0.0
                            // and ASCR to false, then split on HDR and power saving the same way
                            // Gaming mode 5 does. LoadOD runs afterwards on the first two paths,
                            // so OD stays 0 only under HDR.
                            case 0u:
                            case 1u:
                                CurrentSettings.OD = 0.0;
                                CurrentSettings.ASCR = false;
                                // The normal path loads eighteen settings, from Brightness through
                                // Backlight. Every group gets true except ASCR and ShadowBoost,
                                // which this series never enables in any case.
                                if (!DisplayVariables.IsEnableHDR && !DisplayVariables.IsPowerSavingMode)
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadSaturation();
                                    LoadHue();
                                    LoadOD();
                                    LoadColorTemp();
                                    LoadGamma();
                                    LoadRed();
                                    LoadGreen();
                                    LoadBlue();
                                    LoadRedOffset();
                                    LoadGreenOffset();
                                    LoadBlueOffset();
                                    LoadSharpness();
                                    LoadInputRange();
                                    LoadBLFilter();
                                    LoadSignal();
                                    LoadBacklight();
                                    

                                    Action act15 = delegate
                                    {
                                        SetBrightnessGroup(true);
                                        SetContrastGroup(true);
                                        SetSaturationGroup(true);
                                        SetHueGroup(true);
                                        SetGammaGroup(true);
                                        SetSharpnessGroup(true);
                                        SetODGroup(true);
                                        SetBlueFilterGroup(true);
                                        SetRedColorGroup(true);
                                        SetGreenColorGroup(true);
                                        SetBlueColorGroup(true);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                        SetInputRangeGroup(true);
                                        SetASCRGroup(false);
                                        SetShadowBoostGroup(false);
                                        SetColorTempGroup(true);
                                        SetSignalGroup(true);
                                        SetBacklightGroup(true);
                                    };
                                    this.Dispatcher.Invoke(act15);
                                }
                                else if (!DisplayVariables.IsEnableHDR && DisplayVariables.IsPowerSavingMode)
                                {
                                    LoadBrightness();
                                    LoadContrast();
                                    LoadSaturation();
                                    LoadHue();
                                    LoadColorTemp();
                                    LoadRed();
                                    LoadGreen();
                                    LoadBlue();
                                    LoadRedOffset();
                                    LoadGreenOffset();
                                    LoadBlueOffset();
                                    LoadSignal();
                                    LoadBacklight();
                                    LoadSharpness();
                                    LoadOD();
                                    LoadInputRange();

                                    Action act17 = delegate
                                    {
                                        SetBrightnessGroup(true);
                                        SetContrastGroup(true);
                                        SetSaturationGroup(true);
                                        SetHueGroup(true);
                                        SetODGroup(true);
                                        SetBlueFilterGroup(false);
                                        SetRedColorGroup(true);
                                        SetGreenColorGroup(true);
                                        SetBlueColorGroup(true);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                        SetASCRGroup(false);
                                        SetShadowBoostGroup(false);
                                        SetColorTempGroup(true);
                                        SetInputRangeGroup(true);
                                        SetSignalGroup(true);
                                        SetBacklightGroup(true);
                                    };
                                    this.Dispatcher.Invoke(act17);
                                }
                                else
                                {
                                    Action act9 = delegate
                                    {
                                        SetBrightnessGroup(false);
                                        SetContrastGroup(false);
                                        SetSaturationGroup(false);
                                        SetHueGroup(false);
                                        SetODGroup(false);
                                        SetBlueFilterGroup(false);
                                        SetRedColorGroup(false);
                                        SetGreenColorGroup(false);
                                        SetBlueColorGroup(false);
                                        SetRedOffsetGroup(false);
                                        SetGreenOffsetGroup(false);
                                        SetBlueOffsetGroup(false);
                                        SetASCRGroup(false);
                                        SetShadowBoostGroup(false);
                                        SetColorTempGroup(false);
                                        SetInputRangeGroup(false);
                                        SetSignalGroup(false);
                                        SetBacklightGroup(false);
                                    };
                                    this.Dispatcher.Invoke(act9);
                                }
                                break;
                            // ProArt mode 5 always loads Brightness, Contrast, OD, Sharpness,
                            // InputRange, Signal and Backlight. Gamma, the three gains and the
                            // three offsets depend on IsProArtWithoutVSeries. When that flag is
                            // clear, they are loaded and their groups get true. When it is set,
                            // Gamma is fixed at 2 and the six gain and offset values at 0, and
                            // their groups get false.
                            case 5u:
                                LoadBrightness();
                                LoadContrast();
                                LoadOD();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                if (!DisplayVariables.IsProArtWithoutVSeries)
                                {
                                    LoadGamma();
                                    LoadRed();
                                    LoadGreen();
                                    LoadBlue();
                                    LoadRedOffset();
                                    LoadGreenOffset(); 
                                    LoadBlueOffset();
                                }
                                else
                                {
                                    CurrentSettings.Gamma = 2;
                                    CurrentSettings.RedGain = 0;
                                    CurrentSettings.BlueGain = 0;
                                    CurrentSettings.GreenGain = 0;
                                    CurrentSettings.RedOffset = 0;
                                    CurrentSettings.BlueOffset = 0;
                                    CurrentSettings.GreenOffset = 0;
                                }

                                // Whichever path ran above, mode 5 then forces BlueFilter,
                                // Saturation, Hue and ShadowBoost to zero, ASCR to false and
                                // ColorTemp to 1, and it clears IsColorTempUser. Each of these
                                // groups gets false in the delegate below.
                                CurrentSettings.BlueFilter = 0.0;
                                CurrentSettings.Saturation = 0.0;
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.Hue = 0.0;
                                CurrentSettings.ASCR = false;
                                CurrentSettings.ColorTemp = 1u;
                                DisplayVariables.IsColorTempUser = false;

                                Action act13 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(false);
                                    SetHueGroup(false);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(false);
                                    SetSignalGroup(true);
                                    SetBacklightGroup(true);
                                    SetBlueFilterGroup(false);
                                    if (!DisplayVariables.IsProArtWithoutVSeries)
                                    {
                                        SetGammaGroup(true);
                                        SetRedColorGroup(true);
                                        SetGreenColorGroup(true);
                                        SetBlueColorGroup(true);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                    }
                                    else
                                    {
                                        SetGammaGroup(false);
                                        SetGammaGroup(false);
                                        SetRedColorGroup(false);
                                        SetGreenColorGroup(false);
                                        SetBlueColorGroup(false);
                                        SetRedOffsetGroup(false);
                                        SetGreenOffsetGroup(false);
                                        SetBlueOffsetGroup(false);
                                    }
                                };
                                this.Dispatcher.Invoke(act13);
                                break;
                            // ProArt mode 8 loads the colour, offset and picture settings but
                            // fixes ColorTemp at 1 and clears IsColorTempUser, so the ColorTemp
                            // group gets false. Gamma is loaded, with its group true, only when
                            // IsProArtWithoutVSeries is clear. Otherwise it is fixed at 2 and its
                            // group gets false.
                            case 8u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                if (!DisplayVariables.IsProArtWithoutVSeries)
                                {
                                    LoadGamma();
                                }
                                else
                                {
                                    CurrentSettings.Gamma = 2;
                                }

                                CurrentSettings.BlueFilter = 0.0;
                                CurrentSettings.ColorTemp = 1u;
                                DisplayVariables.IsColorTempUser = false;
                                CurrentSettings.ShadowBoost = 0u;

                                Action act18 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(true);
                                    SetGreenOffsetGroup(true);
                                    SetBlueOffsetGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(false);
                                    SetSignalGroup(true);
                                    SetBacklightGroup(true);
                                    SetBlueFilterGroup(false);
                                    if (!DisplayVariables.IsProArtWithoutVSeries)
                                    {
                                        SetGammaGroup(true);
                                    }
                                    else
                                    {
                                        SetGammaGroup(false);
                                    }
                                };
                                this.Dispatcher.Invoke(act18);
                                break;
                            // ProArt mode 9 loads everything the normal mode-1 path does except
                            // BLFilter. It forces only ShadowBoost and BlueFilter. Every group
                            // gets true except ASCR, ShadowBoost and BlueFilter, and Gamma is
                            // enabled regardless of IsProArtWithoutVSeries.
                            case 9u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                LoadGamma();
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.BlueFilter = 0.0;
 
                                Action act20 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(true);
                                    SetGreenOffsetGroup(true);
                                    SetBlueOffsetGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(true);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    SetGammaGroup(true);
                                    SetBlueFilterGroup(false);
                                };
                                this.Dispatcher.Invoke(act20);
                                break;
                            // Modes 10, 31 and 32 share one body. It uses the same loads, forced
                            // values and group flags as mode 9, so a change needed by only one of
                            // these three numbers requires its own case label.
                            case 10u:
                            case 31u:
                            case 32u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                LoadGamma();
                                CurrentSettings.BlueFilter = 0.0;
                                CurrentSettings.ShadowBoost = 0u;

                                Action act26 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetGammaGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(true);
                                    SetGreenOffsetGroup(true);
                                    SetBlueOffsetGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(true);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    SetBlueFilterGroup(false);
                                };
                                this.Dispatcher.Invoke(act26);
                                break;
                            // ProArt mode 11 is mode 9 without LoadGamma. Gamma is fixed at 0 and
                            // its group gets false. Unlike mode 14, ASCR is neither loaded nor
                            // forced here.
                            case 11u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                CurrentSettings.BlueFilter = 0.0;
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.Gamma = 0u;
                                Action act33 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetGammaGroup(false);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(true);
                                    SetGreenOffsetGroup(true);
                                    SetBlueOffsetGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(true);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    SetBlueFilterGroup(false);
                                };
                                this.Dispatcher.Invoke(act33);
                                break;
                            // ProArt mode 14 loads the same settings as mode 9 and flags the
                            // groups the same way. It also forces ASCR to false and clears
                            // IsColorTempUser. The shared tail's colour step does not run for this
                            // series, so clearing the flag does not change any group in this call.
                            case 14u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadColorTemp();
                                LoadGamma();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadRedOffset();
                                LoadGreenOffset();
                                LoadBlueOffset();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                CurrentSettings.BlueFilter = 0.0;
                                DisplayVariables.IsColorTempUser = false;
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.ASCR = false;
                                Action act36 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetGammaGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(true);
                                    SetGreenOffsetGroup(true);
                                    SetBlueOffsetGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(true);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    SetBlueFilterGroup(false);
                                };
                                this.Dispatcher.Invoke(act36);
                                break;
                            // ProArt modes 22, 23 and 30 share this shape. Twelve settings are
                            // always loaded, and the rest depends on IsProArtWithoutVSeries. With
                            // the flag clear, ColorTemp is loaded and enabled while Gamma and the
                            // offsets are disabled. With it set, Gamma and the three offsets are
                            // loaded and enabled, and ColorTemp is disabled. Gamma is not forced
                            // on the ColorTemp path, so it keeps its earlier value there.
                            case 22u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                if (!DisplayVariables.IsProArtWithoutVSeries)
                                {
                                    LoadColorTemp();
                                }
                                else
                                {
                                    LoadGamma();
                                    LoadRedOffset();
                                    LoadGreenOffset();
                                    LoadBlueOffset();
                                }

                                CurrentSettings.ShadowBoost = 0u;

                                Action act39 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetBlueFilterGroup(false);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    if (!DisplayVariables.IsProArtWithoutVSeries)
                                    {
                                        SetGammaGroup(false);
                                        SetColorTempGroup(true);
                                        SetRedOffsetGroup(false);
                                        SetGreenOffsetGroup(false);
                                        SetBlueOffsetGroup(false);
                                    }
                                    else
                                    {
                                        SetGammaGroup(true);
                                        SetColorTempGroup(false);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                    }
                                };
                                this.Dispatcher.Invoke(act39);
                                break;
                            // Mode 23 is line-for-line the same as mode 22: the same loads, the
                            // same split on IsProArtWithoutVSeries and the same group flags.
                            case 23u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                if (!DisplayVariables.IsProArtWithoutVSeries)
                                {
                                    LoadColorTemp();
                                }
                                else
                                {
                                    LoadGamma();
                                    LoadRedOffset();
                                    LoadGreenOffset();
                                    LoadBlueOffset();
                                }

                                CurrentSettings.ShadowBoost = 0u;

                                Action act40 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetBlueFilterGroup(false);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    if (!DisplayVariables.IsProArtWithoutVSeries)
                                    {
                                        SetGammaGroup(false);
                                        SetColorTempGroup(true);
                                        SetRedOffsetGroup(false);
                                        SetGreenOffsetGroup(false);
                                        SetBlueOffsetGroup(false);
                                    }
                                    else
                                    {
                                        SetGammaGroup(true);
                                        SetColorTempGroup(false);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                    }
                                };
                                this.Dispatcher.Invoke(act40);
                                break;
                            // Mode 30 is the same as modes 22 and 23.
                            case 30u:
                                LoadBrightness();
                                LoadContrast();
                                LoadSaturation();
                                LoadHue();
                                LoadOD();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSharpness();
                                LoadInputRange();
                                LoadSignal();
                                LoadBacklight();
                                if (!DisplayVariables.IsProArtWithoutVSeries)
                                {
                                    LoadColorTemp();
                                }
                                else
                                {
                                    LoadGamma();
                                    LoadRedOffset();
                                    LoadGreenOffset();
                                    LoadBlueOffset();
                                }
                                CurrentSettings.ShadowBoost = 0u;

                                Action act42 = delegate
                                {
                                    SetBrightnessGroup(true);
                                    SetContrastGroup(true);
                                    SetSaturationGroup(true);
                                    SetHueGroup(true);
                                    SetSharpnessGroup(true);
                                    SetODGroup(true);
                                    SetBlueFilterGroup(false);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    if (!DisplayVariables.IsProArtWithoutVSeries)
                                    {
                                        SetGammaGroup(false);
                                        SetColorTempGroup(true);
                                        SetRedOffsetGroup(false);
                                        SetGreenOffsetGroup(false);
                                        SetBlueOffsetGroup(false);
                                    }
                                    else
                                    {
                                        SetGammaGroup(true);
                                        SetColorTempGroup(false);
                                        SetRedOffsetGroup(true);
                                        SetGreenOffsetGroup(true);
                                        SetBlueOffsetGroup(true);
                                    }
                                };
                                this.Dispatcher.Invoke(act42);
                                break;
                            // Twelve mode numbers share this body. Only Brightness, the three
                            // gains, Signal, Backlight, Sharpness and InputRange are loaded, and
                            // ShadowBoost and OD are forced to 0. Red, Green, Blue, Sharpness,
                            // InputRange, Backlight and Signal get true, and every other group
                            // gets false, Brightness included. The low byte of the mode is then
                            // passed on inside the delegate.
                            case 20u:
                            case 3840u:
                            case 3841u:
                            case 3842u:
                            case 4096u:
                            case 4097u:
                            case 4098u:
                            case 4607u:
                            case 4863u:
                            case 5120u:
                            case 5121u:
                            case 5122u: 
                                LoadBrightness();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSignal();
                                LoadBacklight();
                                LoadSharpness();
                                LoadInputRange();
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.OD = 0.0;

                                Action act11 = delegate
                                {
                                    SetBrightnessGroup(false);
                                    SetContrastGroup(false);
                                    SetSaturationGroup(false);
                                    SetHueGroup(false);
                                    SetGammaGroup(false);
                                    SetODGroup(false);
                                    SetBlueFilterGroup(false);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(false);
                                    SetGreenOffsetGroup(false);
                                    SetBlueOffsetGroup(false);
                                    SetSharpnessGroup(true);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(false);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    // PresentMode & 255 keeps only the low byte. For example, 4097
                                    // (0x1001) passes 1, 5122 (0x1402) passes 2, 4863 (0x12FF)
                                    // passes 255, and 20 passes 20 unchanged.
                                    this.SetSubHDRByLowByte((CurrentSettings.PresentMode & 255U));
                                };
                                this.Dispatcher.Invoke(act11);
                                break;
                            // Modes 4867 and 4868 match the group above, except that Sharpness is
                            // neither loaded nor enabled. The low byte goes to
                            // SetSubHDRDolbyByLowByte instead. 4867 (0x1303) passes 3, and 4868
                            // (0x1304) passes 4.
                            case 4867u:
                            case 4868u: 
                                LoadBrightness();
                                LoadInputRange();
                                LoadRed();
                                LoadGreen();
                                LoadBlue();
                                LoadSignal();
                                LoadBacklight();
                                CurrentSettings.ShadowBoost = 0u;
                                CurrentSettings.OD = 0.0;
                                Action act12 = delegate
                                {
                                    SetBrightnessGroup(false);
                                    SetContrastGroup(false);
                                    SetSaturationGroup(false);
                                    SetHueGroup(false);
                                    SetGammaGroup(false);
                                    SetSharpnessGroup(false);
                                    SetODGroup(false);
                                    SetBlueFilterGroup(false);
                                    SetRedColorGroup(true);
                                    SetGreenColorGroup(true);
                                    SetBlueColorGroup(true);
                                    SetRedOffsetGroup(false);
                                    SetGreenOffsetGroup(false);
                                    SetBlueOffsetGroup(false);
                                    SetInputRangeGroup(true);
                                    SetASCRGroup(false);
                                    SetShadowBoostGroup(false);
                                    SetColorTempGroup(false);
                                    SetBacklightGroup(true);
                                    SetSignalGroup(true);
                                    this.SetSubHDRDolbyByLowByte((CurrentSettings.PresentMode & 255U));
                                };
                                this.Dispatcher.Invoke(act12);
                                break;
                            // The ProArt default hides the controls and sets the loading style as
                            // in the other series. It runs after SetProArtComboBoxStatusByMode and
                            // GetProArtGammaStatus have already been called for the unknown mode.
                            default: 
                                Action act10 = delegate
                            {
                                ControlGrid.Visibility = Visibility.Hidden;
                                Import.Visibility = Visibility.Hidden;
                                Export.Visibility = Visibility.Hidden;
                                SetLoadingStyle(true);
                            };
                            this.Dispatcher.Invoke(act10);
                                break;
                        }
                        // This runs after whichever ProArt case ran, the default included. With
                        // IsProArtWithoutVSeries and IsEnableHDR both true, the Brightness group
                        // gets false in a later Invoke. That overrides the true that cases such as
                        // 9 or 14 gave it, so this is the final Brightness state for the call.
                        if (DisplayVariables.IsProArtWithoutVSeries && DisplayVariables.IsEnableHDR)
                        {
                            Action act97 = delegate
                            {
                                SetBrightnessGroup(false);
                            };
                            this.Dispatcher.Invoke(act97);
                        }
                    }
                }
            }
                // The shared tail covers every non-ProArt series, including a DeviceStatus.Series
                // value that matched none of the branches above and loaded nothing.
                if (DeviceStatus.Series != ProductLine.ProArt)
                {
                    // The colour step is skipped when HDR is on, and for PresentMode 3 in every
                    // series. In those cases, Red, Green and Blue keep the flags their mode's case
                    // gave them.
                    if (!DisplayVariables.IsEnableHDR && CurrentSettings.PresentMode != 3u)
                    {
                        // When IsColorTempUser is false, the three colour groups get false even if
                        // the case gave them true. For example, Gaming mode 1 enables Red, Green
                        // and Blue, but without a user colour temperature they end disabled here.
                        if (!DisplayVariables.IsColorTempUser)
                        {   
                            Action act4 = delegate
                            {
                                SetRedColorGroup(false);
                                SetGreenColorGroup(false);
                                SetBlueColorGroup(false);
                            };
                            this.Dispatcher.Invoke(act4);
                        }
                        else
                        {
                            // When IsColorTempUser is true, Red, Green and Blue are loaded here on
                            // the calling thread before their groups get true. For Gaming mode 4,
                            // which already loaded them, they are read a second time. Modes that
                            // clear the flag in their case, such as MainStream 7, always take the
                            // other branch.
                            LoadRed();
                            LoadGreen();
                            LoadBlue();
                            Action act5 = delegate
                            {
                                SetRedColorGroup(true);
                                SetGreenColorGroup(true);
                                SetBlueColorGroup(true);
                            };
                            this.Dispatcher.Invoke(act5);
                        }
                    }

                    // For the one model covered by this DisplayVariables flag, the ASCR, Hue and
                    // OD groups get false after the mode's own delegate has run, whatever the HDR
                    // or mode state. This applies only to non-ProArt series.
                    if (DisplayVariables.IsPG27AQDM)
                    {
                        Action InputSettingsStatus = delegate
                        {
                            SetASCRGroup(false);
                            SetHueGroup(false);
                            SetODGroup(false);
                        };
                        this.Dispatcher.Invoke(InputSettingsStatus);
                    }
                }
                // Both slider styling calls run for every series and mode, defaults included. They
                // come after all the group calls above, so they work from the state those calls
                // left.
                Action act = delegate
            {
                SetSliderBarStyle();
                SetColorTempSliderBarStyle();
            };
            this.Dispatcher.Invoke(act);
            // actRestore undoes what the default cases did on every path. It turns the loading
            // style off and makes ControlGrid, Import and Export visible again, so an unknown
            // PresentMode does not leave them hidden after this method returns.
            Action actRestore = delegate
            {
                SetLoadingStyle(false);
                // SetAllSplendidModeEnable(true) is called when power saving is off, and again
                // when IsProArtWithoutVSeries is set, so it runs twice when both hold. With power
                // saving on and that flag clear, no call is made here.
                if (!DisplayVariables.IsPowerSavingMode)
                {
                    SetAllSplendidModeEnable(true);
                }
                if (DisplayVariables.IsProArtWithoutVSeries)
                {
                    SetAllSplendidModeEnable(true);
                }
                ControlGrid.Visibility = Visibility.Visible;
                Import.Visibility = Visibility.Visible;
                Export.Visibility = Visibility.Visible;
                // IsChecked is a nullable bool, and GetValueOrDefault treats null as false. An Ai
                // checkbox in the indeterminate state therefore picks the non-AI layout.
                if (Ai.IsChecked.GetValueOrDefault())
                {
                    SetAiControlLayout(true);
                }
                else
                {
                    SetAiControlLayout(false);
                }
            };
            this.Dispatcher.Invoke(actRestore);
            // The snapshot is taken after every Load call and forced value, so the previous
            // settings include the values the mode fixed. For example, Gaming mode 3 records
            // Contrast 80, and the MainStream mode 4 HDR path records Saturation 0.
            this.SaveCurrentSettingsToPreviousSettings();
            // InitialFlag is cleared only here, after the snapshot. Code that checks it sees true
            // for the whole time the mode's values and groups are being applied.
            CurrentSettings.InitialFlag = false;            
            // A value of 0 marks the first call. It sets UIsSettingsChanged to true and moves the
            // counter to 1, so a later call with no reset in between sets UIsSettingsChanged to
            // false. Any non-zero value, not only 1, takes the else branch and leaves
            // UIsPreviousOrNextMode unchanged.
            if (UserVariables.UIsPreviousOrNextMode == 0U){
                UserVariables.UIsSettingsChanged = true;
                UserVariables.UIsPreviousOrNextMode = 1U;
            }else{
                UserVariables.UIsSettingsChanged = false;
            }

            // Both conditions must hold: isModeSyncEnable is true and allModelPtrList has at least
            // one entry. QueueUserWorkItem runs SyncUserModeSettings on a pool thread and ignores
            // the state argument. The sync can therefore still be running after the Done message
            // below is logged and this method has returned.
            if(isModeSyncEnable == true && allModelPtrList.Count > 0){
                Log.Information($"[DisplayWidgetCenter::ModeHandler] Sync ModeSettings to others");
                ThreadPool.QueueUserWorkItem(new WaitCallback((object state) =>
                {
                    SyncUserModeSettings();
                }));
            }
            // This message is logged once the sync has been queued, not once it has finished. It
            // does not appear if an earlier step threw.
            Log.Information($"[DisplayWidgetCenter::ModeHandler] Set Mode Done !!!!");
        }
    }
}
