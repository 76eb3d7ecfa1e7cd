/*
 * Checks ReportData against a valid calibration report fixture, which must pass every check. Each
 * failing case parses that fixture into a JObject and changes one or two fields. It then
 * serialises the JObject back to text and builds a fresh ReportData from it. Each test asserts
 * that one check fails and that isVaildData fails with it. Where it matters, it also asserts that
 * the other checks still pass.
 */
using DisplayWidgetCenter.CalibrationReport;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DisplayWidgetCenter.Tests.CalibrationReport
{
    public class ReportDataTests
    {
        /// <summary>
        /// Every test starts from a fixture read through TestData under the CalibrationReport
        /// folder, so the tests share one baseline record.
        /// </summary>
        private static string Json(string name) => TestData.Read("CalibrationReport/" + name);

        [Fact]
        public void ValidReportPassesEveryCheck()
        {
            var report = new ReportData(Json("report_valid.json"));

            Assert.True(report.sRGBGamutCheck);
            Assert.Equal(6504, report.sRGB_ColorTemperature);
            // SDR_GRAY_0 is D65 white: Robertson's method gives 6502 K.
            Assert.Equal(6502, report.SDR_ColorTemperature);
            Assert.Equal(2.2M, report.SDR_Gamma);
            Assert.Equal(32, report.GreyMeasureData.Count);
            Assert.Equal(-1, report.DeltaEList[2]);
            Assert.True(report.isVaildData);
        }

        [Fact]
        public void EmptyLastGreyMeasurementFailsTheTemperatureCheck()
        {
            // The last grey step was not measured: empty values, and no last colour temperature.
            var json = JObject.Parse(Json("report_valid.json"));
            foreach (string axis in new[] { "x", "y", "z" })
                json["srgb_gray_31_" + axis] = "";
            // Keeps srgb_cct only up to and including its last comma, so the final entry becomes
            // empty: "6500,6502,6504" becomes "6500,6502,".
            json["srgb_cct"] = json["srgb_cct"].ToString().Substring(0, json["srgb_cct"].ToString().LastIndexOf(',') + 1);

            var report = new ReportData(json.ToString());

            // With the last grey step and the last temperature empty, the test expects
            // sRGB_ColorTemperature to come out as 0, not to throw.
            Assert.Equal(0, report.sRGB_ColorTemperature);
            Assert.False(report.ColorTemperatureCheck);
            // Gamut and gamma still pass, so the false isVaildData below can only come from the
            // temperature check.
            Assert.True(report.sRGBGamutCheck && report.GammaCheck);
            Assert.False(report.isVaildData);
        }

        [Fact]
        public void SrgbGammaOutOfRangeFailsTheGammaCheck()
        {
            // The racing-mode gamma stays 2.2; only the sRGB mode's gamma, the mode judged, is off.
            var json = JObject.Parse(Json("report_valid.json"));
            // The value is set as a string, like the other text fields in the fixture.
            json["srgb_calibrated_gamma"] = "2.6";

            var report = new ReportData(json.ToString());

            // SDR_Gamma still reads the fixture's 2.2, so the failed GammaCheck below can only
            // come from srgb_calibrated_gamma.
            Assert.Equal(2.2M, report.SDR_Gamma);
            Assert.False(report.GammaCheck);
            Assert.False(report.isVaildData);
        }

        [Fact]
        public void NarrowSrgbGamutFailsTheCoverageCheck()
        {
            // Green pulled towards white: the measured triangle covers less of sRGB.
            var json = JObject.Parse(Json("report_valid.json"));
            // Only x and z of colour step 15 change, and y keeps its fixture value. These two
            // fields are written as JSON numbers rather than strings.
            json["srgb_color_15_x"] = 30.0;
            json["srgb_color_15_z"] = 20.0;

            var report = new ReportData(json.ToString());

            Assert.False(report.sRGBGamutCheck);
            Assert.False(report.isVaildData);
        }
    }
}
