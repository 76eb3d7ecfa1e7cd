/*
 * Answers two questions about color reports. IsSupportColorReport downloads a JSON support list
 * and searches its raw text for the device name. CheckIfColorReportDataValid asks
 * FactoryReportHelper for a series' report and stores the first product's validity flag in the
 * public isDataValid field, which callers read after awaiting.
 */
using DisplayWidgetCenter.CalibrationReport;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class ColorReportChecker
    {
        private string jsonUrl = @"https://cdn.example/pub/LCD%20Monitors/App/DisplayWidgetCenter/ColorReportList/ColorReport_SupportList.json";

        public bool isDataValid;

        /// <summary>
        /// GetIsNetworkAvailable only reports that some network interface is up. It does not check
        /// that the list host can be reached.
        /// </summary>
        private bool CheckInternet()
        {
            bool isInternetAvailable = NetworkInterface.GetIsNetworkAvailable();
            return isInternetAvailable;
        }

        /// <summary>
        /// Returns false when offline or when series is empty; series is not used otherwise. The
        /// match is a plain substring search over the whole JSON text. Download exceptions are not
        /// caught here and reach the caller.
        /// </summary>
        public bool IsSupportColorReport(string deviceName, string series)
        {
            WebClient webClient = new WebClient();

            if (!CheckInternet()) return false;
            if (series == "") return false;

            string jsonContent = webClient.DownloadString(jsonUrl);

            if (jsonContent.Contains(deviceName)) return true;

            return false;
        }

        /// <summary>
        /// isDataValid is reset first and stays false when offline, on a non-OK status, with no
        /// product, or on any exception, which is swallowed. Only the first parsed product is used.
        /// </summary>
        public async Task CheckIfColorReportDataValid(string series)
        {
            try
            {
                isDataValid = false;

                if (CheckInternet())
                {
                    // The single series is sent as a one-element list.
                    var responses = await FactoryReportHelper.GetReportResponse(new System.Collections.Generic.List<string> { series });
                    if (responses.StatusCode == HttpStatusCode.OK)
                    {
                        var data = await FactoryReportHelper.ParsingReportFromResponse(responses);
                        var product = data.FirstOrDefault();

                        if (product == null)
                        {
                            return;
                        }

                        isDataValid = product.isVaildData;
                    }
                }

            }
            catch (Exception)
            {

            }


        }
    }
}
