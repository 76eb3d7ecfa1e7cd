using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace DisplayWidgetCenter.CalibrationReport.ReportContent
{
    /// <summary>
    /// Fetches the factory colour-calibration records of monitors by serial number and turns each
    /// record into a ReportData for ColorReportControl. The service answers with a JSON array with
    /// one record object per serial found.
    /// </summary>
    public static class FactoryReportHelper
    {
        // Placeholder address and query: the real report service is not known.
        public static string ReportUrl { get; set; } = "https://factory-report.example/api/color_report";

        private static readonly HttpClient Client = new HttpClient();

        public static Task<HttpResponseMessage> GetReportResponse(List<string> serialNumbers)
        {
            string query = string.Join(",", serialNumbers.Select(Uri.EscapeDataString));
            return Client.GetAsync(ReportUrl + "?ssn=" + query);
        }

        public static async Task<List<ReportData>> ParsingReportFromResponse(HttpResponseMessage response)
        {
            string body = await response.Content.ReadAsStringAsync();
            return JArray.Parse(body).Select(record => new ReportData(record.ToString())).ToList();
        }
    }
}
