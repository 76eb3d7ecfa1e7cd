/*
 * Nine ACE colour sliders, three saturation controls (cyan, blue, magenta) and six hue controls
 * (red, yellow, green, cyan, blue, magenta), each get a pair of handlers that share one pattern.
 * While a slider is dragged, its ValueChanged handler refreshes the value label from the slider
 * and a per-control hardware maximum field. Outside initialization, it also writes the value to
 * the monitor through vcpAPI and raises the shared settings-changed flag. On mouse release, the
 * PreviewMouseUp handler passes the released value to VerifySliderValueAsync, along with a getter
 * that reads the monitor back and a setter that can write the value again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Text.Json;
using MdXaml;
using Newtonsoft.Json;

namespace DisplayWidgetCenter;

public partial class GameVisualPage : BasePage
{
    #region ACE使用适当颜色处理
    /// <summary>
    /// 青色饱和度处理
    /// </summary>
    private void AceSatC_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // 使用FormatAceSixColorValue方法来格式化值，传递hwMax值
        AceSatCValue.Text = FormatAceSixColorValue(AceSatCSlider.Value, aceSatCHwMax);
        // 应用更改，除跳过初始化实例以外
        if (!CurrentSettings.InitialFlag)
        {
            // The uint cast drops the fraction, so a slider at 37.8 sends 37. This write runs on
            // every value change during a drag, not only on release.
            vcpAPI.SetCyanSaturation(hMonitor, (uint)AceSatCSlider.Value);
            // The shared flag is raised whenever a write is attempted outside initialization.
            // While InitialFlag is set, only the label changes.
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// Runs when the mouse is released over the cyan saturation slider, after the drag's per-change
    /// writes.
    /// </summary>
    private void AceSatC_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        // Copying the handle into a local fixes which monitor the callbacks use, even if the
        // hMonitor field changes before they run.
        var mon = hMonitor;
        // The value is truncated the same way as in ValueChanged, so the expected value matches
        // what the last write sent.
        var uiValue = (uint)AceSatCSlider.Value;
        // VerifySliderValueAsync decides when to call the getter and setter. The call is not
        // awaited, so the handler returns at once.
        VerifySliderValueAsync(
            "AceSatC",
            uiValue,
            getter: () =>
            {
                // Both values start at 0, so they are defined even when the read reports failure.
                uint cur = 0, max = 0;
                bool ok = vcpAPI.GetCyanSaturation(mon, ref cur, ref max);
                // Only the success flag and the current value are returned. The maximum the read
                // reports is dropped, because the label's maximum comes from aceSatCHwMax.
                return (ok, cur);
            },
            setter: val => vcpAPI.SetCyanSaturation(mon, val)
        );
    }
    /// <summary>
    /// 蓝色饱和度处理
    /// </summary>
    private void AceSatB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Blue saturation uses aceSatBHwMax for formatting, independent of the cyan and magenta
        // maximum fields.
        AceSatBValue.Text = FormatAceSixColorValue(AceSatBSlider.Value, aceSatBHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            // The same truncating cast applies, for example 12.9 becomes 12.
            vcpAPI.SetBlueSaturation(hMonitor, (uint)AceSatBSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// This pairs with AceSatB_ValueChanged. The key "AceSatB" identifies this control to the
    /// verifier.
    /// </summary>
    private void AceSatB_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceSatBSlider.Value;
        VerifySliderValueAsync(
            "AceSatB",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                // The max out-parameter is read and then discarded, as in the cyan getter.
                bool ok = vcpAPI.GetBlueSaturation(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetBlueSaturation(mon, val)
        );
    }
    /// <summary>
    /// 洋红色饱和度处理
    /// </summary>
    private void AceSatM_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The magenta saturation label is formatted against aceSatMHwMax.
        AceSatMValue.Text = FormatAceSixColorValue(AceSatMSlider.Value, aceSatMHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            vcpAPI.SetMagentaSaturation(hMonitor, (uint)AceSatMSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// This uses the same release-time check, here with the magenta saturation getter and setter.
    /// </summary>
    private void AceSatM_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceSatMSlider.Value;
        VerifySliderValueAsync(
            "AceSatM",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                bool ok = vcpAPI.GetMagentaSaturation(mon, ref cur, ref max);
                // The tuple order is (ok, cur), matching the other getters.
                return (ok, cur);
            },
            setter: val => vcpAPI.SetMagentaSaturation(mon, val)
        );
    }
    /// <summary>
    /// 红色色相处理
    /// </summary>
    private void AceHueR_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Hue controls use the same formatter as saturation controls, each with its own hardware
        // maximum field.
        AceHueRValue.Text = FormatAceSixColorValue(AceHueRSlider.Value, aceHueRHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            // The red hue is written on each change unless initialization is in progress.
            vcpAPI.SetRedHue(hMonitor, (uint)AceHueRSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// This captures the monitor and the value at release for the red hue check.
    /// </summary>
    private void AceHueR_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueRSlider.Value;
        VerifySliderValueAsync(
            "AceHueR",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                bool ok = vcpAPI.GetRedHue(mon, ref cur, ref max);
                // A failed read is passed on as ok false, with cur still 0 unless the call set it.
                return (ok, cur);
            },
            setter: val => vcpAPI.SetRedHue(mon, val)
        );
    }
    /// <summary>
    /// 黄色色相处理
    /// </summary>
    private void AceHueY_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The yellow hue label uses aceHueYHwMax.
        AceHueYValue.Text = FormatAceSixColorValue(AceHueYSlider.Value, aceHueYHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            vcpAPI.SetYellowHue(hMonitor, (uint)AceHueYSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// The yellow hue check follows the same capture-then-verify order.
    /// </summary>
    private void AceHueY_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueYSlider.Value;
        VerifySliderValueAsync(
            "AceHueY",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                // This reads the yellow hue back from the monitor captured at release.
                bool ok = vcpAPI.GetYellowHue(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetYellowHue(mon, val)
        );
    }
    /// <summary>
    /// 绿色色相处理
    /// </summary>
    private void AceHueG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The green hue label uses aceHueGHwMax.
        AceHueGValue.Text = FormatAceSixColorValue(AceHueGSlider.Value, aceHueGHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            vcpAPI.SetGreenHue(hMonitor, (uint)AceHueGSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    private void AceHueG_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueGSlider.Value;
        // The key "AceHueG" distinguishes this check from the other eight.
        VerifySliderValueAsync(
            "AceHueG",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                bool ok = vcpAPI.GetGreenHue(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetGreenHue(mon, val)
        );
    }
    /// <summary>
    /// 青色色相处理
    /// </summary>
    private void AceHueC_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The cyan hue label uses aceHueCHwMax, separate from the cyan saturation maximum.
        AceHueCValue.Text = FormatAceSixColorValue(AceHueCSlider.Value, aceHueCHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            vcpAPI.SetCyanHue(hMonitor, (uint)AceHueCSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    private void AceHueC_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueCSlider.Value;
        // This verifies the cyan hue through its own getter and setter pair.
        VerifySliderValueAsync(
            "AceHueC",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                bool ok = vcpAPI.GetCyanHue(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetCyanHue(mon, val)
        );
    }
    /// <summary>
    /// 蓝色色相处理
    /// </summary>
    private void AceHueB_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The blue hue label uses aceHueBHwMax.
        AceHueBValue.Text = FormatAceSixColorValue(AceHueBSlider.Value, aceHueBHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            vcpAPI.SetBlueHue(hMonitor, (uint)AceHueBSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    private void AceHueB_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueBSlider.Value;
        VerifySliderValueAsync(
            "AceHueB",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                // This reads the blue hue back from the monitor captured at release.
                bool ok = vcpAPI.GetBlueHue(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetBlueHue(mon, val)
        );
    }
    /// <summary>
    /// 洋红色色相处理
    /// </summary>
    private void AceHueM_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // The magenta hue label uses aceHueMHwMax.
        AceHueMValue.Text = FormatAceSixColorValue(AceHueMSlider.Value, aceHueMHwMax);
        if (!CurrentSettings.InitialFlag)
        {
            // This is the last of the nine per-change writes, skipped during initialization.
            vcpAPI.SetMagentaHue(hMonitor, (uint)AceHueMSlider.Value);
            UserVariables.UIsSettingsChanged = true;
        }
    }
    /// <summary>
    /// This is the last release handler. It verifies the magenta hue.
    /// </summary>
    private void AceHueM_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        var mon = hMonitor;
        var uiValue = (uint)AceHueMSlider.Value;
        VerifySliderValueAsync(
            "AceHueM",
            uiValue,
            getter: () =>
            {
                uint cur = 0, max = 0;
                // This reads the magenta hue, and its max is discarded like in the others.
                bool ok = vcpAPI.GetMagentaHue(mon, ref cur, ref max);
                return (ok, cur);
            },
            setter: val => vcpAPI.SetMagentaHue(mon, val)
        );
    }

    #endregion
}
