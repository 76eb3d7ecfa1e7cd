/*
 * Runs a monitor color calibration. Settings arrive as strings, the matching preset group is
 * applied to the monitor through VCPAPI, and then the calibration helper is awaited with the given
 * executable path. It also starts and stops monitoring of a HID dial device through a shared
 * helper instance. The handle passed to StartCalibration is kept in _ptr and used for the later
 * VCP calls.
 */
using DisplayWidget.AIGameVisual;
using DisplayWidgetCenter.WpfTreeView;
using MonitorInfo;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationManager
    {
        private VCPAPI _vcpAPI;
        private BRIVERIADialHelper _briveriaDialHelper;
        private ProCaliContrOHelper _proCaliContrOHelper;
        /// <summary>
        /// Monitor handle read by SetPresetMode. It stays IntPtr.Zero until StartCalibration stores
        /// the caller's handle.
        /// </summary>
        private IntPtr _ptr = IntPtr.Zero;

        /// <summary>
        /// All values are carried as strings and copied unchanged onto the calibration helper.
        /// PresetMode must match one of the names in SetPresetMode exactly to select a group.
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
        
        public ColorCalibrationManager()
        {
            _vcpAPI = new VCPAPI();
            // The dial helper is a shared instance, so Initial and Deactivate act on the same
            // device state as any other user of that instance.
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            _proCaliContrOHelper = new ProCaliContrOHelper();
        }

        private void CalSettingsChanged()
        {

        }

        public async Task StartCalibration(CalibrationSettings calSettings, IntPtr ptr, string exepath)
        {
            // Stored before SetPresetMode runs, because that method reads _ptr rather than taking
            // the handle as an argument.
            _ptr = ptr;

            _proCaliContrOHelper.ModelName = calSettings.MonitorName;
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
            // The preset is applied before the helper is awaited, so the monitor is already in the
            // requested mode when the calibration task starts.
            SetPresetMode(_proCaliContrOHelper.PresetMode);
            await _proCaliContrOHelper.TaskToCallProArtCaliContrO(exepath);
        }

        private void SetPresetMode(string mode)
        {
            SplendidGroup Mode = SplendidGroup.None;
            // Matching is exact and case-sensitive: "srgb" falls to the default and selects None.
            switch (mode)
            {
                case "Native":
                    Mode = SplendidGroup.Native;
                    break;
                case "sRGB":
                    Mode = SplendidGroup.sRGB;
                    break;
                case "AdobeRGB":
                    Mode = SplendidGroup.AdobeRGB;
                    break;
                case "BT.2020":
                    Mode = SplendidGroup.Rec2020;
                    break;
                case "DCI-P3":
                    Mode = SplendidGroup.DCIP3;
                    break;
                case "Rec.709":
                    Mode = SplendidGroup.Rec709;
                    break;
                case "User1":
                    Mode = SplendidGroup.User1;
                    break;
                case "User2":
                    Mode = SplendidGroup.User2;
                    break;
                case "User3":
                    Mode = SplendidGroup.User3;
                    break;
                default:
                    Mode = SplendidGroup.None;
                    break;
            }
            // The group is first set to None and then to the chosen one, so the chosen group is
            // always sent after a reset. For an unrecognized name both calls send None.
            _vcpAPI.SetGameVisualByGroup(_ptr, SplendidGroup.None, ProductLine.ProArt, false, false);
            _vcpAPI.SetGameVisualByGroup(_ptr, Mode, ProductLine.ProArt, false, false);
        }

        public void Initial()
        {
            _briveriaDialHelper.InitialHIDDevice();

            // Monitoring starts only when the static flag reports that the preceding
            // initialization found the device.
            if (BRIVERIADialHelper.IsHIDDeviceExist)
            {
                _briveriaDialHelper.StartMonitoringHIDDevice();
            }
        }

        /// <summary>
        /// Disconnects the dial device, skipping the call when the helper reference is null.
        /// </summary>
        public void Deactivate()
        {
            if (_briveriaDialHelper != null)
            {
                _briveriaDialHelper.DisconnectHIDDevice();
            }
        }
    }
}
