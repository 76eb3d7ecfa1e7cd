/*
 * Decides whether the machine looks located in China by chaining three checks, each of which can
 * end early with false. First it tests the local time zone id, then whether an HTTPS GET to Google
 * succeeds within five seconds, then whether Microsoft's home page redirects to a URL containing
 * "zh-cn" or "/cn". CheckIsLocatedCN returns true only when the time zone matches, Google fails
 * and the redirect matches. Any exception along the way counts as false.
 */
using Microsoft.Web.WebView2.Core;
using Serilog;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DisplayWidgetCenter
{
    public class GeoLocationChecker
    {
        private static readonly string GoogleUrl = "https://www.google.com/";
        private static readonly string MicrosoftUrl = "https://www.microsoft.com/";

        public static async Task<bool> CheckIsLocatedCN()
        {
            try
            {
                Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Check I sLocated CN Start");

                // 1st step: Check if the time zone is China's
                if (!TimeZoneInfo.Local.Id.Contains("China Standard Time"))
                {
                    Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Not CN TimeZone");
                    return false;
                }

                // 2nd step: Check if Google is reachable
                if (await CanConnectToUrlAsync(GoogleUrl))
                {
                    Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Can connect to Google");
                    return false;
                }

                // 3rd step: Check if redirect-url contains "zh-cn" or "/cn"
                if (UrlContainsCNRedirect(MicrosoftUrl))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Error" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Creates a new HttpClient with a five-second timeout for each call. A non-success status
        /// returns false, and timeouts or network errors are caught and also return false.
        /// </summary>
        private static async Task<bool> CanConnectToUrlAsync(string url)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(5);
                    HttpResponseMessage response = await client.GetAsync(url);
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CanConnectToUrlAsync] Error" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Drives the WinHTTP COM request synchronously (Open with false), so it blocks the calling
        /// thread, including inside the async CheckIsLocatedCN. Option[1] reads the URL reached
        /// after redirects. A missing ProgID or any COM failure ends in the catch and returns null.
        /// </summary>
        public static string GetFinalUrl(string url)
        {
            try
            {
                dynamic xmlhttp = Activator.CreateInstance(Type.GetTypeFromProgID("WinHttp.WinHttpRequest.5.1"));
                xmlhttp.Option[6] = true;  // follow redirects
                xmlhttp.Open("GET", url, false);
                // Resolve, connect and send each get 5000 ms; receive gets only 1000 ms.
                xmlhttp.SetTimeouts(5000,5000,5000,1000);
                xmlhttp.Send();
                return xmlhttp.Option[1];
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CanConnectToUrlAsync] Error" + ex.ToString());
                return null;
            }
        }

        public static bool UrlContainsCNRedirect(string url)
        {
            string finalUrl = GetFinalUrl(url);
            if (string.IsNullOrEmpty(finalUrl))
            {
                Log.Information("[DisplayWidgetCenter::UrlContainsCNRedirect] Unable to obtain the final redirect URL");
                return false;
            }

            Log.Information("[DisplayWidgetCenter::UrlContainsCNRedirect] Final URL: " + finalUrl);
            // Contains is case-sensitive, so only lowercase "zh-cn" or "/cn" in the final URL
            // matches.
            return finalUrl.Contains("zh-cn") || finalUrl.Contains("/cn");
        }
    }
}
