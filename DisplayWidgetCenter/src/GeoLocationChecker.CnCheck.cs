using System;
using System.Net.Http;
using System.Threading.Tasks;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Returns true only when all three hold: the local time zone id contains the CN zone name,
    /// Google cannot be reached, and the Microsoft home page redirects to a CN path. Any exception
    /// gives false, so a failure counts as not CN.
    /// </summary>
    public class GeoLocationChecker
    {
        private static readonly string GoogleUrl = "https://www.google.com/";
        private static readonly string MicrosoftUrl = "https://www.microsoft.com/";

        public static async Task<bool> CheckIsLocatedCN()
        {
            try
            {
                Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Check I sLocated CN Start");
                // The time zone is checked first because it needs no network, so the probes below
                // run only on machines set to this zone.
                var isUserInCN = TimeZoneInfo.Local.Id.Contains("China Standard Time");

                if (!isUserInCN)
                {
                    Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Not CN TimeZone");
                    return false; // If TimeZone is not CN, return immediately
                }

                // Step 1: Check if Google returns HTTP 200
                if (await CanConnectToUrlAsync(GoogleUrl))
                {
                    // If Google is accessible, user is not in CN
                    Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Can connect to Google");
                    // Any 2xx from Google counts as reachable. A timeout or error falls through to
                    // the redirect check instead of returning true.
                    return false; // User is in Global Region, not CN
                }

                // Step 2: Check if Microsoft's URL contains a redirect to a CN domain
                if (UrlContainsCNRedirect(MicrosoftUrl))
                {
                    return true;
                }
                // An unreachable Google alone is not enough. Without a CN redirect the result
                // stays false.
                return false;
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CheckIsUserInCN] Error" + ex.ToString());
                return false;
            }
        }

        // Helper method to check if the default domain can be connected (returns HTTP 200)
        private static async Task<bool> CanConnectToUrlAsync(string url)
        {
            try
            {
                // A new client is created and disposed on every call. The 5-second timeout caps
                // how long each probe can delay CheckIsLocatedCN.
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(5); // Set timeout for quicker response
                    HttpResponseMessage response = await httpClient.GetAsync(url);
                    return response.IsSuccessStatusCode; // Return true if HTTP 200
                }
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CanConnectToUrlAsync] Error" + ex.ToString());
                return false;
            }
        }

        // Helper method to get the final redirected URL
        public static string GetFinalUrl(string url)
        {
            // Open is called with async false, so this blocks the calling thread until Send
            // returns or times out. The async caller blocks here too. Any failure returns null,
            // including the ProgID not being registered.
            try
            {
                // Create a WinHTTP request
                dynamic httpRequest = Activator.CreateInstance(Type.GetTypeFromProgID("WinHttp.WinHttpRequest.5.1"));

                httpRequest.Option[6] = true;

                // Send a GET request
                httpRequest.Open("GET", url, false);

                // Set timeout settings (e.g., resolve, connect, send, receive timeout)
                httpRequest.SetTimeouts(5000, 5000, 5000, 1000); // Milliseconds

                // Start the request
                httpRequest.Send();

                // Get the last redirected URL
                string redirectedUrl = httpRequest.Option[1];

                return redirectedUrl;
            }
            catch (Exception ex)
            {
                Log.Information("[DisplayWidgetCenter::CanConnectToUrlAsync] Error" + ex.ToString());
                return null;
            }
        }

        public static bool UrlContainsCNRedirect(string url)
        {
            // Get the redirected URL
            string redirectedUrl = GetFinalUrl(url);

            // A null or empty URL from GetFinalUrl is treated as no CN redirect.
            if (string.IsNullOrEmpty(redirectedUrl))
            {
                Log.Information("[DisplayWidgetCenter::UrlContainsCNRedirect] Unable to obtain the final redirect URL");
                return false;
            }

            Log.Information("[DisplayWidgetCenter::UrlContainsCNRedirect] Final URL: " + redirectedUrl);

            // Determine if the URL has been redirected to the CN region
            return redirectedUrl.Contains("zh-cn") || redirectedUrl.Contains("/cn");
        }
    }
}
