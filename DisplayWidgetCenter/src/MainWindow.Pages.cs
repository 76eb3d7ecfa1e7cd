/*
 * Routes navigation requests to onTimeChooseBtnActions. Most Click methods pass a navigation
 * button together with that button's Tag. The two Navigate methods instead pass the shared
 * colorTuningWin. Before calling it, they first adjust that window, through its pre-selected tab
 * and bottom grid, or its report navigation.
 */
using DisplayWidgetCenter.CalibrationReport;
using System.Windows;
using System.Windows.Controls;

namespace DisplayWidgetCenter
{
    public partial class MainWindow : Window
    {
        public void ClickSystemSettingsButton()
        {
        }
        public void ClickNavBarButton()
        {
            onTimeChooseBtnActions(NavBarBtn, NavBarBtn.Tag);
        }
        public void ClickColorModeButton()
        {
            onTimeChooseBtnActions(ColorModeBtn, ColorModeBtn.Tag);
        }
        public void ClickSmartSettingsButton()
        {
            onTimeChooseBtnActions(SmartSettingBtn, SmartSettingBtn.Tag);
        }
        public void ClickWidgetControlButton()
        {
            onTimeChooseBtnActions(WidgetControlBtn, WidgetControlBtn.Tag);
        }
        public void ClickCommunityButton()
        {
            onTimeChooseBtnActions(CommunityBtn, CommunityBtn.Tag);
        }
        public void ClickColorTuningButton()
        {
            onTimeChooseBtnActions(ColorTuningBtn, ColorTuningBtn.Tag);
        }
        public void ClickPerformanceButton()
        {
            onTimeChooseBtnActions(PerformanceBtn, PerformanceBtn.Tag);
        }
        public void ClickMultiViewButton()
        {
            onTimeChooseBtnActions(MultiViewBtn, MultiViewBtn.Tag);
        }
        public void ClickDesktopBoardButton()
        {
            onTimeChooseBtnActions(DesktopBoardBtn, DesktopBoardBtn.Tag);
        }

        /// <summary>
        /// The face-recognition flag decides which tab colorTuningWin starts on and whether its
        /// bottom grid shows. Both changes are made before the tuning window is selected below, so
        /// it opens already set up.
        /// </summary>
        public void NavigateColorTuning()
        {
            // 臉部辨識enable 時，colortuning pretab改為colorLearner
            if (DeviceStatus.IsFaceRecognitionEnable == true)
            {
                this.colorTuningWin.preTab = this.colorTuningWin.colorLearner;
                this.colorTuningWin.GridBottom.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.colorTuningWin.GridBottom.Visibility = System.Windows.Visibility.Visible;
            }
            // Passes the window object itself rather than ColorTuningBtn.Tag, unlike the Click
            // methods above.
            onTimeChooseBtnActions(ColorTuningBtn, this.colorTuningWin);
        }
        public void NavigateScreenCalibrateReport()
        {
            // Selects the report button with colorTuningWin as the target. The tuning window is
            // then asked to move to its screen-calibration report view, so the report opens inside
            // the tuning window.
            onTimeChooseBtnActions(CalibrateReportBtn, this.colorTuningWin);
            this.colorTuningWin.NavigateToScreenCalibrateReport(this.colorTuningWin);
        }
    }
}
