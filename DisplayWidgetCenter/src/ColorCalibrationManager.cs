/*
 * Passes calibration requests on to helper objects. For the BRIVERIA ProArt calibration app, it
 * checks status, reports whether it is running, and launches it from the helper's static AppPath.
 * For the ProArt calibration tool, StartCalibration copies every CalibrationSettings value into a
 * ProCaliContrOHelper, switches the monitor preset over VCP, then awaits the tool. The display
 * handle given to StartCalibration is kept in _ptr and read by SetPresetMode, so the preset switch
 * only reaches the monitor whose handle StartCalibration stored first.
 */
using Serilog;
using Serilog.Core;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class ColorCalibrationManager
    {
        /// <summary>
        /// Used by SetPresetMode to send the preset change to the display in _ptr.
        /// </summary>
        VCPAPI _vcpAPI;
        BRIVERIADialHelper _briveriaDialHelper;
        ProCaliContrOHelper _proCaliContrOHelper;
        BRIVERIAProArtCalibrationHelper briveriaProArtCalibrationHelper;
        /// <summary>
        /// Starts as IntPtr.Zero and is assigned only in StartCalibration; SetPresetMode uses
        /// whatever handle it holds at that time.
        /// </summary>
        private IntPtr _ptr = IntPtr.Zero;

        public ColorCalibrationManager()
        {
            _vcpAPI = new VCPAPI();
            // Taken from the shared Instance rather than constructed, unlike the other helpers
            // here.
            _briveriaDialHelper = BRIVERIADialHelper.Instance;
            _proCaliContrOHelper = new ProCaliContrOHelper();
            briveriaProArtCalibrationHelper = new BRIVERIAProArtCalibrationHelper();
        }

        public bool IsBriveriaProArtCalibrationExist()
        {
            // Calls a static helper method, so the result does not depend on this manager
            // instance.
            return BRIVERIAProArtCalibrationHelper.GetBriveriaProArtCalibrationStatusAndAppPath();
        }

        public bool IsBRIVERIAProArtCalibrationProcessing()
        {
            return briveriaProArtCalibrationHelper.IsBRIVERIAProArtCalibrationProcessing();
        }

        public async Task StartBRIVERIAProArtCalibration()
        {
            // Uses the helper's static AppPath as the launch path; when it is empty, the method
            // returns without starting anything.
            if (BRIVERIAProArtCalibrationHelper.AppPath == "") return;

            await briveriaProArtCalibrationHelper.TaskToCallBRIVERIAProArtCalibration(BRIVERIAProArtCalibrationHelper.AppPath);
        }

        /// <summary>
        /// Plain string bag. Each value is copied unchanged onto ProCaliContrOHelper, and
        /// PresetMode also selects the VCP preset in SetPresetMode, where matching is exact and
        /// case-sensitive.
        /// </summary>
        public class CalibrationSettings
        {
            public string MonitorName
            {
                get;
                set;
            }

            public string SN
            {
                get;
                set;
            }

            public string Index
            {
                get;
                set;
            }

            public string PresetMode
            {
                get;
                set;
            }

            public string Gamut
            {
                get;
                set;
            }

            public string Luminance
            {
                get;
                set;
            }

            public string ColorTemperatureX
            {
                get;
                set;
            }

            public string ColorTemperatureY
            {
                get;
                set;
            }

            public string EOTFGamma
            {
                get;
                set;
            }

            public string OutputICMPath
            {
                get;
                set;
            }

            public string OutputReportPath
            {
                get;
                set;
            }


        }

        /// <summary>
        /// Order matters: the handle is stored, then the settings are copied, then the preset is
        /// switched synchronously, and only then is the external tool at exepath awaited. The
        /// monitor is therefore already in the chosen preset when the tool starts.
        /// </summary>
        public async Task StartCalibration(CalibrationSettings calSettings, IntPtr ptr, string exepath)
        {
            _ptr = ptr;
            // MonitorName goes to ModelName, and SN goes to SerialNumber; the other properties
            // keep the same names.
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

            SetPresetMode(_proCaliContrOHelper.PresetMode);
            await _proCaliContrOHelper.TaskToCallProArtCaliContrO(exepath);
        }

        public bool IsCalibrationToolProcessing()
        {
            return _proCaliContrOHelper.IsCalibrationToolProcessing();
        }

        /// <summary>
        /// Maps the preset string to a SplendidGroup. Any unmatched value, including null, leaves
        /// SplendidGroup.None. For example, "BT.2020" selects Rec2020 and "Rec.709" selects Rec709.
        /// </summary>
        private void SetPresetMode(string mode)
        {
            SplendidGroup preSetMode = SplendidGroup.None;
            switch (mode)
            {
                case "Native":
                    preSetMode = SplendidGroup.Native;
                    break;
                case "sRGB":
                    preSetMode = SplendidGroup.sRGB;
                    break;
                case "AdobeRGB":
                    preSetMode = SplendidGroup.AdobeRGB;
                    break;
                case "BT.2020":
                    preSetMode = SplendidGroup.Rec2020;
                    break;
                case "DCI-P3":
                    preSetMode = SplendidGroup.DCIP3;
                    break;
                case "Rec.709":
                    preSetMode = SplendidGroup.Rec709;
                    break;
                case "User1":
                    preSetMode = SplendidGroup.User1;
                    break;
                case "User2":
                    preSetMode = SplendidGroup.User2;
                    break;
                case "User3":
                    preSetMode = SplendidGroup.User3;
                    break;
            }

            // The display is always set to None before the target group. For an unmatched mode,
            // both calls send None.
            _vcpAPI.SetGameVisualByGroup(_ptr, SplendidGroup.None, ProductLine.ProArt, false, false);
            _vcpAPI.SetGameVisualByGroup(_ptr, preSetMode, ProductLine.ProArt, false, false);

        }


    }
}
