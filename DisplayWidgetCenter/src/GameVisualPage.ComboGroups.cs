/*
 * Enables or disables the ProArt rotation, gamma, backlight and input-range combo boxes, the
 * Splendid preset buttons, and the theme-specific loading indicator on the game visual page. Each
 * Set...Group method takes an enable flag. Enabling turns on the label and combo and picks a
 * foreground brush from DeviceStatus.DeviceTheme. Disabling greys the combo and resets its
 * selection: it shows the stored CurrentSettings value while power-saving mode or HDR is on, and a
 * fixed default index otherwise. The methods read DeviceStatus, DisplayVariables, CurrentSettings
 * and the page's AI flags. Each call overwrites the control states left by the previous call.
 */
using System;
using System.Text.Json;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using WPFLocalizeExtension.Engine;
using Microsoft.Win32;
using System.Windows.Controls;
using DisplayIpc;
using DisplayWidget.AIGameVisual;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// GameVisualPage.xaml 的交互逻辑
    /// </summary>
    public partial class GameVisualPage : BasePage
    {
        /// <summary>
        /// Series other than ProArt return at the first check, so only ProArt devices reach the
        /// code that changes the rotation controls.
        /// </summary>
        public void SetRotationGroup(bool isEnable)
        {
            
            //若不为ProArt的Splendid，旋转功能不会有任何变化，直接返回
            if ((DeviceStatus.Series != ProductLine.ProArt) || (DeviceStatus.Series == ProductLine.Portable))
                return;

            if (DeviceStatus.Series == ProductLine.ProArt) // ProAr产品改变为下拉菜单
            {
                // Foreground follows the theme: white for Default, black for Standard, #ebebeb for
                // ProArt. Any other theme leaves the previous brush in place.
                if (isEnable)
                {
                    ProArtRotationLabel.IsEnabled = true;
                    ProArtRotationCombo.IsEnabled = true;

                    if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                    else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                        ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));
                }
                else
                {
                    ProArtRotationLabel.IsEnabled = false;

                    // While power-saving or HDR is active, the combo shows the current
                    // orientation, used directly as the item index, so the combo's item order must
                    // match the Orient values. Otherwise it falls back to the first item.
                    if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                    {
                        ProArtRotationCombo.SelectedIndex = Convert.ToInt32(CurrentSettings.Orient);
                    }
                    else
                    {
                        ProArtRotationCombo.SelectedIndex = 0;
                    }

                    // The combo is disabled after its selection is set, and it gets a fixed grey
                    // foreground whatever the theme.
                    ProArtRotationCombo.IsEnabled = false;
                    ProArtRotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
                }
                // Returning here keeps the ProArt path from also touching the
                // RotationLabel/RotationCombo controls below.
                return;
            }

            //其他产品的旋转功能为下拉菜单形式
            if (isEnable)
            {
                RotationLabel.IsEnabled = true;
                RotationCombo.IsEnabled = true;

                if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
                    RotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    RotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    RotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));

            }
            else
            {
                RotationLabel.IsEnabled = false;
                //省电模式或HDR开启时显示当前设置值，否则显示默认值
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    RotationCombo.SelectedIndex = Convert.ToInt32(CurrentSettings.Orient);
                }
                else
                {
                    RotationCombo.SelectedIndex = 0;
                }

                RotationCombo.IsEnabled = false;
                RotationCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
               
            }
        }

        /// <summary>
        /// Unlike rotation, this method has no series check: the ProArt gamma controls are toggled
        /// for every device series.
        /// </summary>
        public void SetGammaGroup(bool isEnable)
        {
            if (isEnable)
            {
                ProArtGammaLabel.IsEnabled = true;
                ProArtGammaCombo.IsEnabled = true;

                // Foreground follows the same theme-to-colour mapping as the rotation combo. An
                // unlisted theme keeps the old brush.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));

            }
            else
            {
                ProArtGammaLabel.IsEnabled = false;
                //省电模式或HDR开启时显示当前设置值，否则显示默认值
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    // Only gamma values 1 through 4 are used as an index. For example, Gamma 3
                    // selects item 3, while 0, 5 or a negative value select item 0.
                    if (CurrentSettings.Gamma > 0 && CurrentSettings.Gamma < 5)
                    {
                        ProArtGammaCombo.SelectedIndex = Convert.ToInt32(CurrentSettings.Gamma);
                    }
                    else
                    {
                        ProArtGammaCombo.SelectedIndex = 0;
                    }
                }
                else
                {
                    // Outside power-saving/HDR, the disabled combo shows item 2 rather than the
                    // first item used by the other groups.
                    ProArtGammaCombo.SelectedIndex = 2;
                }

                ProArtGammaCombo.IsEnabled = false;
                ProArtGammaCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Calling with true still ends in the disabled branch when backlight levels are
        /// unsupported. That branch greys the combo and resets its selection.
        /// </summary>
        public void SetBacklightGroup(bool isEnable)
        {
            // Disable when the device does not support backlight level
            if (!DisplayVariables.IsSupportBacklightLevel)
            {
                isEnable = false;
            }

            if (isEnable)
            {
                ProArtBacklightLabel.IsEnabled = true;
                ProArtBacklightCombo.IsEnabled = true;

                // Foreground follows the same theme-to-colour mapping as the other groups.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));

            }
            else
            {
                //省电模式或HDR开启时显示当前设置值，否则显示默认值
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    // The stored backlight setting is used directly as the item index, so it must
                    // fall within the combo's item count.
                    ProArtBacklightCombo.SelectedIndex = Convert.ToInt32(CurrentSettings.Backlight);
                }
                else
                {
                    ProArtBacklightCombo.SelectedIndex = 0;
                }

                // Label and combo are disabled after the selection is set, with the same grey
                // foreground as the other groups.
                ProArtBacklightLabel.IsEnabled = false;
                ProArtBacklightCombo.IsEnabled = false;
                ProArtBacklightCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Input range follows the same pattern as gamma, but with no range check on the stored
        /// value and a default of item 0.
        /// </summary>
        public void SetInputRangeGroup(bool isEnable)
        {

            if (isEnable)
            {
                ProArtInputRangeLabel.IsEnabled = true;
                ProArtInputRangeCombo.IsEnabled = true;

                // Foreground follows the same theme-to-colour mapping as the other groups.
                if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#000000"));
                else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
                    ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ebebeb"));

            }
            else
            {
                ProArtInputRangeLabel.IsEnabled = false;
                //省电模式或HDR开启时显示当前设置值，否则显示默认值
                if (DisplayVariables.IsPowerSavingMode || DisplayVariables.IsEnableHDR)
                {
                    // The stored input range is converted straight to an index, so the combo items
                    // must be ordered to match its values.
                    ProArtInputRangeCombo.SelectedIndex = Convert.ToInt32(CurrentSettings.InputRange);
                }
                else
                {
                    ProArtInputRangeCombo.SelectedIndex = 0;
                }

                ProArtInputRangeCombo.IsEnabled = false;
                ProArtInputRangeCombo.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5e5e5e"));
            }
        }

        /// <summary>
        /// Toggles the Splendid preset buttons as a group. The seven fixed presets always follow
        /// the flag, while AI, User, User2 and User3 depend on extra conditions.
        /// </summary>
        public void SetAllSplendidModeEnable(bool isEnable)
        {
            if (isEnable)
            {
                Cinema.IsEnabled = true;
                Scenery.IsEnabled = true;
                SRGB.IsEnabled = true;
                Racing.IsEnabled = true;
                RTS.IsEnabled = true;
                FPS.IsEnabled = true;
                MOBA.IsEnabled = true;

                // AI模式启用逻辑（四个条件的与）：
                // 1. AI模式在当前分辨率下可用（isAIModeEnable）
                // 2. AI引擎准备好（isAiEngineReady）
                // 3. 无需重置AI（!isResetAi）
                // 4. 设备系列为默认系列
                if (isAIModeEnable && isAiEngineReady && !isResetAi && DeviceStatus.Series == default(ProductLine))
                {
                    // Ai is only switched on here, never off. If any condition fails, the button
                    // keeps whatever state it had before.
                    Ai.IsEnabled = true;
                }

                // User follows device support for user mode rather than the enable flag alone.
                if (DisplayVariables.IsSupportUserMode)
                {
                    User.IsEnabled = true;
                }
                else
                {
                    User.IsEnabled = false;
                }

                // Ace enables both User2 and User3. ProArt enables only User2 and passes
                // IsProArtWithoutVSeries to SetIconVisibilityByPAType. Other series leave User2
                // and User3 unchanged.
                if (DeviceStatus.Series == ProductLine.Ace)
                {
                    User2.IsEnabled = true;
                    User3.IsEnabled = true;
                }
                else if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    User2.IsEnabled = true;
                    SetIconVisibilityByPAType(DisplayVariables.IsProArtWithoutVSeries);
                }
            }
            else
            {
                Cinema.IsEnabled = false;
                Scenery.IsEnabled = false;
                SRGB.IsEnabled = false;
                Racing.IsEnabled = false;
                RTS.IsEnabled = false;
                FPS.IsEnabled = false;
                MOBA.IsEnabled = false;
                // User is disabled unconditionally here, while enabling depends on
                // IsSupportUserMode.
                User.IsEnabled = false;

                // AI模式禁用逻辑（以下条件均满足时禁用）：
                // 1. AI模式可用（isAIModeEnable）
                // 2. AI引擎已准备好（isAiEngineReady）
                // 3. 设备系列为默认系列
                if (isAIModeEnable && isAiEngineReady && DeviceStatus.Series == default(ProductLine))
                {
                    Ai.IsEnabled = false;
                }

                // On ProArt, User3 is disabled only when IsProArtWithoutVSeries is set. Series
                // other than ProArt and Ace keep their User2/User3 state.
                if (DeviceStatus.Series == ProductLine.ProArt)
                {
                    User2.IsEnabled = false;
                    if (DisplayVariables.IsProArtWithoutVSeries)
                    {
                        User3.IsEnabled = false;
                    }
                }
                else if (DeviceStatus.Series == ProductLine.Ace)
                {
                    User2.IsEnabled = false;
                    User3.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Exactly one of the three loading indicators belongs to each theme. The other two are
        /// always hidden, so switching themes cannot leave a stale indicator showing.
        /// </summary>
        public void SetLoadingStyle(bool isVisible)
        {
            if (DeviceStatus.DeviceTheme == ThemeStyle.Default)
            {
                // Hidden rather than Collapsed keeps the indicator's layout space reserved, so
                // showing it again does not shift the surrounding controls.
                if (isVisible)
                    Loading.Visibility = Visibility.Visible;
                else
                    Loading.Visibility = Visibility.Hidden;

                STDLoading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.Standard)
            {
                // The Standard theme uses STDLoading, following the same show/hide rule.
                if (isVisible)
                    STDLoading.Visibility = Visibility.Visible;
                else
                    STDLoading.Visibility = Visibility.Hidden;

                Loading.Visibility = Visibility.Hidden;
                ProArtLoading.Visibility = Visibility.Hidden;
            }
            else if (DeviceStatus.DeviceTheme == ThemeStyle.ProArt)
            {
                // The ProArt theme uses ProArtLoading. If the theme is none of the three, no
                // indicator's visibility changes.
                if (isVisible)
                    ProArtLoading.Visibility = Visibility.Visible;
                else
                    ProArtLoading.Visibility = Visibility.Hidden;

                Loading.Visibility = Visibility.Hidden;
                STDLoading.Visibility = Visibility.Hidden;
            }
        }
    }
}
