/*
 * Runs monitor color calibration in two ways. StartCalibration copies a CalibrationSettings object
 * onto a ProCaliContrOHelper, switches the monitor's preset through VCPAPI using the handle passed
 * in, and then awaits the helper's launch of a calibration executable. The other path asks the
 * static BRIVERIAProArtCalibrationHelper members whether an app is present, and launches it from
 * their AppPath. The processing-state checks are passed to whichever helper owns that tool.
 */
using DisplayWidgetCenter.CalibrationReport.ReportContent;
using System;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationManager
    {
        private VCPAPI? _vcpAPI = null;
        private BRIVERIADialHelper? _briveriaDialHelper = null;
        private ProCaliContrOHelper? _proCaliContrOHelper = null;

        /// <summary>
        /// Handle from the latest StartCalibration call, which SetPresetMode writes to; it stays
        /// IntPtr.Zero until a calibration has started.
        /// </summary>
        IntPtr _ptr = IntPtr.Zero;
        BRIVERIAProArtCalibrationHelper? briveriaProArtCalibrationHelper = null;

        public ColorCalibrationManager()
        {
            _vcpAPI = new VCPAPI();
            _briveriaDialHelper = BRIVERIADialHelper.Instance; // Singleton 確保類別是單一實例
            _proCaliContrOHelper = new ProCaliContrOHelper();
            briveriaProArtCalibrationHelper = new BRIVERIAProArtCalibrationHelper();
        }

        public bool IsBriveriaProArtCalibrationExist()
        {
            // This is a static call, so the instance helper created in the constructor takes no
            // part in it.
            return BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationStatusAndAppPath();
        }

        public bool IsBRIVERIAProArtCalibrationProcessing()
        {
            return briveriaProArtCalibrationHelper!.IsBRIVERIAProArtCalibrationProcessing();
        }

        public async Task StartBRIVERIAProArtCalibration()
        {
            // With an empty AppPath nothing is launched, and the returned task completes at once.
            if (BRIVERIAProArtCalibrationHelper.AppPath == "")
                return;
            await briveriaProArtCalibrationHelper!.TaskToCallBRIVERIAProArtCalibration(BRIVERIAProArtCalibrationHelper.AppPath);
        }

        public async Task StartCalibration(CalibrationSettings calSettings, IntPtr ptr, string exepath)
        {
            // This must be stored before SetPresetMode runs, because that method sends its
            // commands to _ptr.
            _ptr = ptr;
            // The setting values are passed as strings with no checks here, and the helper keeps
            // them between calls.
            _proCaliContrOHelper!.ModelName = calSettings.MonitorName;
            _proCaliContrOHelper.SerialNumber = calSettings.SN;
            _proCaliContrOHelper.Index = calSettings.Index;
            _proCaliContrOHelper.PresetMode = calSettings.PresetMode;
            _proCaliContrOHelper.Gamut = calSettings.Gamut;
            _proCaliContrOHelper.Luminance = calSettings.Luminance;
            _proCaliContrOHelper.ColorTemperatureX = calSettings.ColorTemperatureX;
            _proCaliContrOHelper.ColorTemperatureY = calSettings.ColorTemperatureY;
            _proCaliContrOHelper.EOTFGamma = calSettings.EOTFGamma;
            _proCaliContrOHelper.OutputICMPath = calSettings.OutputICMPath;
            _proCaliContrOHelper.OutputReportPath = calSettings.OutputReportPath;
            // The preset is switched before the tool is awaited, so the monitor is already in the
            // chosen mode when the calibration executable starts.
            SetPresetMode(_proCaliContrOHelper.PresetMode);
            await _proCaliContrOHelper.TaskToCallProArtCaliContrO(exepath);
        }

        public bool IsCalibrationToolProcessing()
        {
            return _proCaliContrOHelper!.IsCalibrationToolProcessing();
        }

        private void SetPresetMode(string mode)
        {
            // Matching is exact and case-sensitive. For example, "BT.2020" maps to Rec2020, but
            // "srgb" or "BT2020" falls to default and leaves the group as None.
            SplendidGroup group = SplendidGroup.None;
            switch (mode)
            {
                case "Native":
                    group = SplendidGroup.Native;
                    break;
                case "sRGB":
                    group = SplendidGroup.sRGB;
                    break;
                case "AdobeRGB":
                    group = SplendidGroup.AdobeRGB;
                    break;
                case "BT.2020":
                    group = SplendidGroup.Rec2020;
                    break;
                case "DCI-P3":
                    group = SplendidGroup.DCIP3;
                    break;
                case "Rec.709":
                    group = SplendidGroup.Rec709;
                    break;
                case "User1":
                    group = SplendidGroup.User1;
                    break;
                case "User2":
                    group = SplendidGroup.User2;
                    break;
                case "User3":
                    group = SplendidGroup.User3;
                    break;
                default:
                    break;
            }
            // The preset is first set to None and then to the chosen group. For an unknown mode,
            // both calls send None.
            _vcpAPI!.SetGameVisualByGroup(_ptr, SplendidGroup.None, ProductLine.ProArt, false, false);
            _vcpAPI.SetGameVisualByGroup(_ptr, group, ProductLine.ProArt, false, false);
        }

        /// <summary>
        /// Carries the request as strings, and StartCalibration copies them unchanged. PresetMode
        /// is also the key that SetPresetMode matches against.
        /// </summary>
        public class CalibrationSettings
        {
            public string MonitorName { get; set; }
            public string SN { get; set; }
            public string Index { get; set; }
            public string PresetMode { get; set; }
            public string Gamut { get; set; }
            public string Luminance { get; set; }
            public string ColorTemperatureX { get; set; }
            public string ColorTemperatureY { get; set; }
            public string EOTFGamma { get; set; }
            public string OutputICMPath { get; set; }
            public string OutputReportPath { get; set; }
        }
    }
}
