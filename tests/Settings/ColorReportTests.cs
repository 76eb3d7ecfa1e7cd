/*
 * Wraps the valid report fixture in a JSON array to form an HTTP response body.
 * FactoryReportHelper must parse it into exactly one ReportData that passes its checks and carries
 * a serial number.
 */
using System.Net.Http;
using System.Threading.Tasks;
using DisplayWidgetCenter.CalibrationReport.ReportContent;
using Xunit;

namespace DisplayWidgetCenter.Tests.Settings
{
    public class ColorReportTests
    {
        private static HttpResponseMessage Response(string body) =>
            new HttpResponseMessage { Content = new StringContent(body) };

        [Fact]
        public async Task FactoryReportJsonBecomesReportData()
        {
            string record = TestData.Read("CalibrationReport/report_valid.json");

            // The brackets make a one-element array, the form the helper parses from a response.
            var reports = await FactoryReportHelper.ParsingReportFromResponse(Response("[" + record + "]"));

            Assert.Single(reports);
            Assert.True(reports[0].isVaildData);
            Assert.False(string.IsNullOrEmpty(reports[0].SerialNumber));
        }
    }
}
