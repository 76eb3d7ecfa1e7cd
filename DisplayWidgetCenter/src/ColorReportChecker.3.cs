/*
 * Decides whether a monitor can show a color calibration report, in two steps.
 * IsSupportColorReport looks up the device name in a support list downloaded as text.
 * CheckIfColorReportDataValid asks FactoryReportHelper for the factory report of one serial number
 * and stores the answer in isDataValid. Both give a negative answer when no network interface is
 * up.
 */
using System;
using System.Threading.Tasks;
using DisplayIPC;
using DisplayWidgetCenter.CalibrationReport;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Net.NetworkInformation;

namespace DisplayWidgetCenter
{
    public class ColorReportChecker
    {
        AppEvent appEvent = new AppEvent();
        string jsonUrl = "https://downloads.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/ColorReportList/ColorReport_SupportList.json";
        /// <summary>
        /// Written only by CheckIfColorReportDataValid, so read it after awaiting that call; it
        /// stays false until a report arrives.
        /// </summary>
        public bool isDataValid;

        public ColorReportChecker()
        {

        }

        private bool CheckInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public bool IsSupportColorReport(string deviceName, string series)
        {
            if (!CheckInternet())
            {
                return false;
            }

            if (series == "")
            {
                return false;
            }

            WebClient client = new WebClient();
            // This is a plain substring test on the raw list text, so a name that appears inside a
            // longer entry also matches. Download errors are not caught here and reach the caller.
            if (client.DownloadString(jsonUrl).Contains(deviceName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 透過 SN 確認 Color Report 是否有效的函式
        /// </summary>
        /// <param name="series">SN 全名</param>
        /// <returns></returns>
        public async Task CheckIfColorReportDataValid(string series)
        {
            try
            {
                // Reset first so that every early return, non-200 reply or swallowed exception
                // leaves false.
                isDataValid = false;
                if (!CheckInternet())
                {
                    return;
                }

                HttpResponseMessage reportResponse = await FactoryReportHelper.GetReportResponse(new[] { series }.ToList());

                if (reportResponse.StatusCode == HttpStatusCode.OK)
                {
                    var reportDataList = await FactoryReportHelper.ParsingReportFromResponse(reportResponse);
                    // Only the first parsed report counts, since a single serial was requested.
                    var reportData = reportDataList.FirstOrDefault();

                    if (reportData == null)
                    {
                        return;
                    }

                    isDataValid = reportData.isVaildData;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
