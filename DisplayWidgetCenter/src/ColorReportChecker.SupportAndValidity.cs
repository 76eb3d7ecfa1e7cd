/*
 * Checks factory color reports over the network in two ways. One is a blocking check of whether a
 * device name appears in a downloaded JSON support list. The other is an async check of whether
 * the first report for a series is marked valid, and it publishes its answer through isDataValid.
 * Both give a negative answer when no network interface reports as available.
 */
using DisplayWidgetCenter.CalibrationReport;
using DisplayWidgetCenter.CalibrationReport.ReportContent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class ColorReportChecker
    {
        private AppEvent appEvent = new AppEvent();
        /// <summary>
        /// Only CheckIfColorReportDataValid writes this field, so callers read it after awaiting
        /// that method.
        /// </summary>
        public bool isDataValid = false;

        private string jsonUrl = "https://downloads.example/pub/monitors/App/DisplayWidgetCenter/ColorReportList/ColorReport_SupportList.json";

        private bool CheckInternet()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
        #region Check Support List
        public bool IsSupportColorReport(string deviceName, string series)
        {
            if (!CheckInternet()) { return false; }
            // An empty series returns false before any download, even though the lookup itself
            // matches only on deviceName.
            if (series == "") { return false; }
            using WebClient client = new WebClient();
            // This is a blocking download. Its exceptions reach the caller, unlike in the validity
            // check.
            var json = client.DownloadString(jsonUrl);
            // This is a plain substring test on the raw JSON text. A name that is part of a longer
            // entry matches, and an empty deviceName always matches.
            if (json.Contains(deviceName))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Check If CR Has valid Data
        /// <summary>
        /// The result goes to isDataValid, not to a return value. It is reset first, so an early
        /// exit or an exception leaves it false.
        /// </summary>
        public async Task CheckIfColorReportDataValid(string series)
        {
            try
            {
                isDataValid = false;
                if (!CheckInternet()) { return; }
                HttpResponseMessage httpResponse = await FactoryReportHelper.GetReportResponse(new List<string> { series });
                if (httpResponse.StatusCode != HttpStatusCode.OK) { return; }
                var reportList = await FactoryReportHelper.ParsingReportFromResponse(httpResponse);
                // Only the first parsed report counts. An empty list leaves isDataValid false.
                ReportData? reportData = reportList.FirstOrDefault();
                if (reportData == null) { return; }
                isDataValid = reportData.isVaildData;
            }
            catch (Exception) { }
        }
        #endregion
    }
}
