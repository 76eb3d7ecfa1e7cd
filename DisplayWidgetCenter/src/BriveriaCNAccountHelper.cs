using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The account calls for users in mainland China, whose sign-in gives OAuth tokens instead of a
    /// ticket. The user's id, name and mail are kept in RegistryHelper as BriveriaAccountHelper
    /// keeps them for global users, and every call catches all exceptions.
    /// </summary>
    public static class BriveriaCNAccountHelper
    {
        // Placeholder addresses: the real China account service is not known.
        private const string UserInfoUrl = "https://account.displaywidget.example.cn/oauth2/userinfo";
        private const string TokenUrl = "https://account.displaywidget.example.cn/oauth2/token";

        /// <summary>
        /// Reads the signed-in user for the access token. True stores the user; false clears it.
        /// </summary>
        public static bool GetCusIdForCN(string accessToken)
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                    HttpResponseMessage response = client.GetAsync(UserInfoUrl).GetAwaiter().GetResult();
                    if (response.IsSuccessStatusCode)
                    {
                        JObject user = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                        RegistryHelper.CustId = (string)user["cus_id"] ?? "";
                        RegistryHelper.Email = (string)user["email"] ?? "";
                        RegistryHelper.UserName = (string)user["nick_name"] ?? "";
                        RegistryHelper.Ticket = accessToken;
                        return true;
                    }
                    Log.Information("[DisplayWidgetCenter::GetCusIdForCN] Status: " + response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::GetCusIdForCN] GetCusIdForCN failed: " + ex.ToString());
            }
            RegistryHelper.CustId = "";
            RegistryHelper.Email = "";
            RegistryHelper.Ticket = "";
            RegistryHelper.UserName = "";
            return false;
        }

        /// <summary>
        /// Trades the refresh token for new tokens and stores them (the access token as the
        /// ticket). False leaves the stored tokens as they were.
        /// </summary>
        public static async Task<bool> RefreshAccessTokenAsync(string refreshToken)
        {
            try
            {
                if (string.IsNullOrEmpty(refreshToken))
                    return false;
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "grant_type", "refresh_token" },
                        { "refresh_token", refreshToken },
                    });
                    HttpResponseMessage response = await client.PostAsync(TokenUrl, form);
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.Information("[DisplayWidgetCenter::RefreshAccessTokenAsync] Status: " + response.StatusCode);
                        return false;
                    }
                    JObject tokens = JObject.Parse(await response.Content.ReadAsStringAsync());
                    RegistryHelper.Ticket = (string)tokens["access_token"] ?? RegistryHelper.Ticket;
                    RegistryHelper.RefreshToken = (string)tokens["refresh_token"] ?? RegistryHelper.RefreshToken;
                    RegistryHelper.IdToken = (string)tokens["id_token"] ?? RegistryHelper.IdToken;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::RefreshAccessTokenAsync] Error: " + ex.ToString());
                return false;
            }
        }
    }
}
