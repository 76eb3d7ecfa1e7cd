/*
 * Turns one JSON calibration result into read-only report values for two display modes, labelled
 * "Racing Mode" (SDR) and "sRGB Mode". Everything happens in the constructor: it reads the
 * identity strings, builds each mode's red/green/blue gamut from XYZ measurements, reads gammas,
 * builds 32 gray-step measurements with their colour temperatures, then parses the start time and
 * the delta E list. The final pass/fail checks must come last, because they use the sRGB gamut,
 * gamma and colour temperature set earlier. The gamut check calls a native library that compares
 * the measured triangle with a fixed reference triangle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace DisplayWidgetCenter.CalibrationReport
{
    public class ReportData
    {
        /// <summary>
        /// Native coverage function: both arrays hold one (x, y) row per vertex, with the vertex
        /// counts passed alongside.
        /// </summary>
        [DllImport("BriveriaDisplayMath_x86.dll", EntryPoint = "getCoveragePercentage", CallingConvention = CallingConvention.Cdecl)]
        static extern double getCoveragePercentage(double[,] standard, int standardPointsCount, double[,] sample, int samplePointsCount);

        public ReportData(string jsonString)
        {
            JObject json = JObject.Parse(jsonString);
            double doubleBuffer = 0.0;
            // JObject lookups are case-sensitive, so the upper-case key names are lowered to match
            // the stored lower-case keys.
            this.ModelName = (string)json["MODEL".ToLower()];
            this.SerialNumber = (string)json["SSN_COLOR_CALIBRATION".ToLower()];
            this.ColorMeter = (string)json["COLOR_METER_MODEL".ToLower()];

            #region SDR Gamut and Gamma
            List<Double> listBuff = new List<double>();
            // Collects nine values, X, Y and Z for red, then green, then blue. GamutVertices
            // expects them in that order.
            foreach (string key in sdr_gamut_tag)
            {
                if (double.TryParse(json[key.ToLower()].ToString(), out doubleBuffer))
                {
                    listBuff.Add(doubleBuffer);
                }
                else
                {
                    // An unparsable component becomes 0.0 instead of being skipped, so the
                    // nine-value layout is kept.
                    listBuff.Add(0.0);
                }

            }
            SDR_Gamut = new GamutVertices(listBuff.ToArray());
            SDR_Gamut.Text = "Racing Mode";
            SDR_Gamut.BrushColor = System.Windows.Media.Color.FromArgb(204, 0, 192, 192);
            decimal decBuff = 0;
            // A gamma that will not parse is stored as 0, which also falls outside the range
            // accepted by the sRGB check.
            if (decimal.TryParse(json["SDR_GAMMA".ToLower()].ToString(), out decBuff))
            {
                SDR_Gamma = decBuff;
            }
            else
            {
                SDR_Gamma = 0;
            }
            #endregion SDR Gamut and Gamma

            #region sRGB Gamut

            // Same R, G, B order of X, Y, Z as the SDR gamut, taken from sRGB colour patches 11,
            // 15 and 19.
            List<Double> srgbBuf = new List<double>();
            srgbBuf.Add((double)json["SRGB_COLOR_11_X".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_11_Y".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_11_Z".ToLower()]);

            srgbBuf.Add((double)json["SRGB_COLOR_15_X".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_15_Y".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_15_Z".ToLower()]);

            srgbBuf.Add((double)json["SRGB_COLOR_19_X".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_19_Y".ToLower()]);
            srgbBuf.Add((double)json["SRGB_COLOR_19_Z".ToLower()]);

            sRGB_Gamut = new GamutVertices(srgbBuf.ToArray());
            sRGB_Gamut.Text = "sRGB Mode";
            sRGB_Gamut.BrushColor = System.Windows.Media.Color.FromArgb(204, 255, 255, 0);

            sRGB_Gamma = decimal.Parse(json["SRGB_CALIBRATED_GAMMA".ToLower()].ToString());
            #endregion sRGB Gamut

            #region GrayMeasureList
            // The CCT field is one comma-separated string with one value per gray step, matched to
            // the gray loop by index.
            string[] CCTAry = ((string)json["SRGB_CCT".ToLower()]).Split(',');
            int[] CCTInt = new int[CCTAry.Length];
            for (int i = 0; i < CCTAry.Length; i++)
            {
                if (double.TryParse(CCTAry[i], out doubleBuffer))
                {
                    // The value is truncated, not rounded: "6504.7" becomes 6504. Text that will
                    // not parse becomes 0.
                    CCTInt[i] = (int)doubleBuffer;
                }
                else
                {
                    CCTInt[i] = 0;
                }
            }
            this.GreyMeasureData.Clear();
            for (int i = 0; i < 32; i++)
            {
                // Spreads the 32 steps evenly over 0 to 255 using integer division. For example, i
                // = 1 gives 8, i = 16 gives 4080 / 31 = 131, and i = 31 gives 255. The same level
                // is used for R, G and B.
                int value = 255 * i / (32 - 1);
                double X = 0;
                double Y = 0;
                double Z = 0;
                // A missing or unparsable component leaves that coordinate at 0.
                double.TryParse(json[string.Format("SRGB_GRAY_{0}_X", i).ToLower()].ToString(), out X);
                double.TryParse(json[string.Format("SRGB_GRAY_{0}_Y", i).ToLower()].ToString(), out Y);
                double.TryParse(json[string.Format("SRGB_GRAY_{0}_Z", i).ToLower()].ToString(), out Z);
                MeasureData data = new MeasureData(value, value, value, X, Y, Z, CCTInt[i]);
                this.GreyMeasureData.Add(data);
            }

            #endregion GrayMeasureList

            #region Color Temperature
            // The last CCT entry, measured at the brightest gray step, is taken as the sRGB-mode
            // colour temperature.
            sRGB_ColorTemperature = CCTInt[CCTInt.Length - 1];
            try
            {

                // The SDR colour temperature comes only from the step-0 gray XYZ of that mode. Any
                // failure while reading or converting it gives 0.
                SDR_ColorTemperature = ColorTemperatureCalculator.XYZtoCorColorTemp((double)json["SDR_GRAY_0_X".ToLower()],
                                                                                    (double)json["SDR_GRAY_0_Y".ToLower()],
                                                                                    (double)json["SDR_GRAY_0_Z".ToLower()]);
            }
            catch (Exception)
            {
                SDR_ColorTemperature = 0;
            }

            #endregion Color Temperature

            #region parse CreateDate
            // If start_time is absent, CreateDate keeps its MinValue initializer. A value that
            // does not match the 14-digit pattern is also set to MinValue.
            if (json["start_time"] != null)
            {
                string startTimeText = (string)json["start_time"];
                try
                {

                    CreateDate = DateTimeOffset.ParseExact(startTimeText, "yyyyMMddHHmmss", CultureInfo.InvariantCulture.DateTimeFormat);
                }
                catch (Exception)
                {
                    CreateDate = DateTimeOffset.MinValue;

                }

            }
            #endregion
            #region parse DeltaEList
            // DeltaEList is only created here, so it stays null when the field is missing or
            // empty.
            if (json["srgb_delta_e"] != null &&
                !((string)json["srgb_delta_e"]).Equals(string.Empty))
            {
                string[] delta_eAry = ((string)json["srgb_delta_e"]).Split(',');
                if (delta_eAry.Length > 0)
                {
                    DeltaEList = new ObservableCollection<double>();
                    foreach (var item in delta_eAry)

                    {
                        double deltaE = 0;
                        if (double.TryParse(item, out deltaE))
                        {

                            DeltaEList.Add(deltaE);
                        }
                        else
                        {
                            // -1 marks an entry that would not parse, so later entries keep their
                            // positions.
                            DeltaEList.Add(-1);
                        }
                    }

                }


            }
            #endregion
            #region 判斷 
            // Reference xy chromaticities in red, green, blue order that the measured sRGB
            // triangle is compared against.
            double[,] standard = new double[,] { { 0.64, 0.33 }, { 0.3, 0.6 }, { 0.15, 0.06 } };//Red, Green, Blue
            Point rp = sRGB_Gamut.Red.CIExy.Value;
            Point gp = sRGB_Gamut.Green.CIExy.Value;
            Point bp = sRGB_Gamut.Blue.CIExy.Value;
            double[,] sample = new double[,] { { rp.X, rp.Y }, { gp.X, gp.Y }, { bp.X, bp.Y } };//Red, Green, Blue
            double coverage = getCoveragePercentage(standard, 3, sample, 3);
            // Coverage is treated as a fraction, so the measured triangle must cover more than 99%
            // of the reference.
            sRGBGamutCheck = (coverage > 0.99);
            // Both limits are inclusive, so 6000 and 7000 pass.
            ColorTemperatureCheck = (sRGB_ColorTemperature >= 6000 && sRGB_ColorTemperature <= 7000);
            // Inclusive range: gamma values 2.0 and 2.4 both pass.
            GammaCheck = (sRGB_Gamma >= 2.0M && sRGB_Gamma <= 2.4M);

            #endregion

        }
        /// <summary>
        /// True only when all three checks computed in the constructor passed.
        /// </summary>
        public bool isVaildData
        {
            get
            {
                return sRGBGamutCheck && ColorTemperatureCheck && GammaCheck;
            }
        }
        /// <summary>
        /// Lookup keys for the SDR gamut, in the R, G, B and X, Y, Z order GamutVertices expects.
        /// </summary>
        private string[] sdr_gamut_tag = new string[]{"SDR_R_0_X",
                                                      "SDR_R_0_Y",
                                                      "SDR_R_0_Z",

                                                      "SDR_G_0_X",
                                                      "SDR_G_0_Y",
                                                      "SDR_G_0_Z",

                                                      "SDR_B_0_X",
                                                      "SDR_B_0_Y",
                                                      "SDR_B_0_Z"};
        public DateTimeOffset CreateDate { get; private set; } = DateTimeOffset.MinValue;
        public string ModelName { get; private set; } = string.Empty;
        public string SerialNumber { get; private set; } = string.Empty;
        /// <summary>
        /// sRGB mode gamut
        /// </summary>
        public GamutVertices sRGB_Gamut { get; private set; }
        /// <summary>
        /// sRGB mode gamma
        /// </summary>
        public decimal sRGB_Gamma { get; private set; }
        /// <summary>
        /// sRGB mode color temperature
        /// </summary>
        public int sRGB_ColorTemperature { get; private set; }
        /// <summary>
        /// Racing mode gamut
        /// </summary>
        public GamutVertices SDR_Gamut { get; private set; }
        /// <summary>
        /// Racing mode gamma
        /// </summary>
        public decimal SDR_Gamma { get; private set; }
        /// <summary>
        /// Racing mode color temperature
        /// </summary>
        public int SDR_ColorTemperature { get; private set; }
        /// <summary>
        /// Gray From 0 to 255 measure information
        /// </summary>
        public ObservableCollection<MeasureData> GreyMeasureData { get; private set; } = new ObservableCollection<MeasureData>();
        /// <summary>
        /// Gamut View
        /// </summary>
        public ObservableCollection<GamutVertices> GamutList
        {
            get
            {
                // A new collection is built on each read, always with the SDR gamut first and the
                // sRGB gamut second.
                return new ObservableCollection<GamutVertices>() { SDR_Gamut, sRGB_Gamut };
            }
        }
        public ObservableCollection<double> DeltaEList { get; }
        public string ColorMeter { get; set; } = string.Empty;
        public bool sRGBGamutCheck { get; private set; }
        public bool GammaCheck { get; private set; }
        public bool ColorTemperatureCheck { get; private set; }
    }
}
