namespace DisplayWidgetCenter
{
    /// <summary>
    /// The colour-calibration page MainWindow keeps (pageColorCalibration) and hands to
    /// ColorCalibrationDownloader. The calibration itself is run by ColorCalibrationExecutor; the
    /// page only follows the language switch.
    /// </summary>
    public class ColorCalibrationPage : BasePage
    {
        public ColorCalibrationPage(MainWindow mainWin)
        {
            parentWindow = mainWin;
        }

        public void SetLanguageAndStringUI()
        {
            SetLanguageDictionary();
        }
    }
}
