/*
 * Shows a preferences dialog whose adjustment-speed slider and sync checkbox report changes to the
 * owner through two events instead of returning a result. The constructor applies the theme, then
 * seeds the controls before attaching the slider handler. SetThemeStyle picks colours from
 * DeviceStatus.DeviceTheme. Each theme branch calls ApplyTheme and then ends in the shared
 * ApplyContentLayout sizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public partial class PreferenceSettingsWindow : Window
    {
        /// <summary>
        /// Raised with the slider's new value on every change after construction. The window keeps
        /// no copy, so the subscriber must store it.
        /// </summary>
        public event Action<double> AdjustmentSpeedChanged;
        /// <summary>
        /// Raised with true from the Checked handler and false from the Unchecked handler.
        /// </summary>
        public event Action<bool> EZOSDSyncChanged;

        public PreferenceSettingsWindow(double adjustmentSpeed, bool isEZOSDSyncEnabled, bool isEZOSDSyncSupported)
        {
            InitializeComponent();
            SetThemeStyle();

            // Assigned before the handler is attached, so the initial value is not reported back
            // as a change.
            AdjustmentSpeedSlider.Value = adjustmentSpeed;
            AdjustmentSpeedSlider.ValueChanged += AdjustmentSpeedSlider_ValueChanged;

            // Nothing can subscribe before the constructor returns, so setting IsChecked here
            // reaches no listener. When sync is unsupported, the checkbox is left unset and hidden
            // along with its label.
            if (isEZOSDSyncSupported)
            {
                EZOSDSyncCB.IsChecked = isEZOSDSyncEnabled;
            }
            else
            {
                EZOSDSyncLabel.Visibility = Visibility.Collapsed;
                EZOSDSyncCB.Visibility = Visibility.Collapsed;
            }
        }

        private void SetThemeStyle()
        {
            // The default branch repeats Standard, so any unlisted theme value looks like
            // Standard.
            switch (DeviceStatus.DeviceTheme)
            {
                case ThemeStyle.Standard:
                    ApplyTheme("#FFFFFF", "#FFFFFF", "#FFFFFF", "#006CE1", "#0F0F10", "#808080");
                    CloseButton.Clip = null;
                    SetRogCornerVisibility(Visibility.Collapsed);
                    // This overrides the title colours that ApplyTheme has just set, so the order
                    // matters: calling ApplyTheme again afterwards would bring them back.
                    TitleBorder.Background = System.Windows.Media.Brushes.Transparent;
                    TitleBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    ApplyStandardAndProArtLayout();
                    break;
                // ProArt keeps the themed title background and the close button's clip, and only
                // rounds the corners.
                case ThemeStyle.ProArt:
                    ApplyTheme("#23272F", "#333845", "#1A1E25", "#CDAC83", "#EBEBEB", "#A6A6A6");
                    SetRogCornerVisibility(Visibility.Collapsed);
                    WindowBorder.CornerRadius = new CornerRadius(7);
                    TitleBorder.CornerRadius = new CornerRadius(6, 6, 0, 0);
                    ApplyStandardAndProArtLayout();
                    break;
                case ThemeStyle.ROG:
                    // ROG's transparent title is applied afterwards in ApplyRogLayout, so the
                    // title colour passed here is overridden.
                    ApplyTheme("#0F0F10", "#A2A2A2", "#0F0F10", "#EBEBEB", "#EBEBEB", "#B7B7B7");
                    ApplyRogLayout();
                    break;
                default:
                    ApplyTheme("#FFFFFF", "#FFFFFF", "#FFFFFF", "#006CE1", "#0F0F10", "#808080");
                    CloseButton.Clip = null;
                    SetRogCornerVisibility(Visibility.Collapsed);
                    TitleBorder.Background = System.Windows.Media.Brushes.Transparent;
                    TitleBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                    ApplyStandardAndProArtLayout();
                    break;
            }
        }

        /// <summary>
        /// Shows the four corner elements and uses slightly larger radii than ProArt: 8 and 7
        /// against 7 and 6.
        /// </summary>
        private void ApplyRogLayout()
        {
            SetRogCornerVisibility(Visibility.Visible);
            CloseButton.Clip = null;
            WindowBorder.CornerRadius = new CornerRadius(8);
            TitleBorder.CornerRadius = new CornerRadius(7, 7, 0, 0);
            TitleBorder.Background = System.Windows.Media.Brushes.Transparent;
            TitleBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
            ApplyContentLayout();
        }

        private void SetRogCornerVisibility(Visibility visibility)
        {
            CornerUpperLeft.Visibility = visibility;
            CornerUpperRight.Visibility = visibility;
            CornerLowerLeft.Visibility = visibility;
            CornerLowerRight.Visibility = visibility;
        }

        /// <summary>
        /// This only forwards to ApplyContentLayout, so every theme ends with the same font sizes
        /// and grid width.
        /// </summary>
        private void ApplyStandardAndProArtLayout()
        {
            ApplyContentLayout();
        }

        private void ApplyContentLayout()
        {
            TitleText.FontSize = 16;
            SlowText.FontSize = 16;
            FastText.FontSize = 16;
            AdjustmentSpeedTitle.FontSize = 14;
            AdjustmentSpeedDescription.FontSize = 14;
            EZOSDSyncLabel.FontSize = 14;
            AdjustmentSpeedGrid.Width = 404;
            AdjustmentSpeedGrid.Margin = new Thickness(-5, 26, 0, 0);
        }

        /// <summary>
        /// Builds a separate brush for each property. borderColor is shared by the window and title
        /// borders, and contentColor by both speed texts and the sync label.
        /// </summary>
        private void ApplyTheme(string backgroundColor, string borderColor, string titleBackgroundColor, string titleColor, string contentColor, string secondaryColor)
        {
            WindowGrid.Background = CreateBrush(backgroundColor);
            WindowBorder.Background = CreateBrush(backgroundColor);
            WindowBorder.BorderBrush = CreateBrush(borderColor);
            TitleBorder.Background = CreateBrush(titleBackgroundColor);
            TitleBorder.BorderBrush = CreateBrush(borderColor);
            TitleText.Foreground = CreateBrush(titleColor);
            AdjustmentSpeedTitle.Foreground = CreateBrush(contentColor);
            AdjustmentSpeedDescription.Foreground = CreateBrush(contentColor);
            SlowText.Foreground = CreateBrush(secondaryColor);
            FastText.Foreground = CreateBrush(secondaryColor);
            EZOSDSyncLabel.Foreground = CreateBrush(contentColor);
        }

        /// <summary>
        /// ColorConverter parses "#RRGGBB" strings like the literals above. An unparsable string
        /// throws, which would abort the constructor through SetThemeStyle.
        /// </summary>
        private static System.Windows.Media.SolidColorBrush CreateBrush(string color)
        {
            return new System.Windows.Media.SolidColorBrush(
                (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color));
        }

        private void AdjustmentSpeedSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AdjustmentSpeedChanged?.Invoke(e.NewValue);
        }

        private void EZOSDSync_Checked(object sender, RoutedEventArgs e)
        {
            EZOSDSyncChanged?.Invoke(true);
        }

        private void EZOSDSync_Unchecked(object sender, RoutedEventArgs e)
        {
            EZOSDSyncChanged?.Invoke(false);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so Escape is seen before a focused control such as the slider
        /// can handle it.
        /// </summary>
        private void PreferenceSettingsWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }
    }
}
