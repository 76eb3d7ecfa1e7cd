/*
 * Wraps an account SOAP service and an agreements HTTP endpoint. The three ticket methods each
 * build an AuthHeader from strings returned by the native library, send the ticket under an
 * operation code, close the proxy and then branch on ResultCode. GetCusId saves the customer ID,
 * email, ticket and nickname in RegistryHelper on success and blanks them on any other result
 * code. PrivacyAgreements later sends the saved ticket and customer ID, so it needs an earlier
 * successful GetCusId. The agreement flag in RegistryHelper lets PrivacyAgreements skip the
 * request when the wanted state already holds, and exceptions from its HTTP calls reach the caller
 * through the returned task.
 */
using System;

using System.Text.Json;

using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;

using System.Net.NetworkInformation;

using System.Xml;
using Serilog;
using CydaVia;
using System.Runtime.InteropServices;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// Calls the account SOAP service. Each call sends the app ID and key read from the native
    /// library in an AuthHeader, and every call catches all exceptions.
    /// </summary>
    public class BriveriaAccountHelper
    {
        /// <summary>
        /// The returned pointers are read as ANSI strings, trimmed, and not freed here.
        /// </summary>
        [DllImport("EncryptoCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetAPIKey();
        
        /// <summary>
        /// GetAPIName supplies the AppID and GetAPIKey the AppKey that every SOAP call puts in its
        /// header.
        /// </summary>
        [DllImport("EncryptoCore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetAPIName();

        /// <summary>
        /// Get User Id authorized by the account service
        /// </summary>
        /// <param name="ticket"> ticket </param>
        /// <returns> True for valid. Conversely, false</returns>
        public static bool GetCusId(string ticket)
        {
            try
            {
                AuthHeader authHeader = new AuthHeader();
                // For a null pointer PtrToStringAnsi returns null, so Trim throws; the catch below
                // then logs it and returns false.
                authHeader.AppID = Marshal.PtrToStringAnsi(GetAPIName()).Trim();
                authHeader.AppKey = Marshal.PtrToStringAnsi(GetAPIKey()).Trim();

                BriveriaServiceSoapClient proxy = new BriveriaServiceSoapClient(BriveriaServiceSoapClient.EndpointConfiguration.BriveriaServiceSoap12);
                // The payload is built by plain concatenation, so a ticket of abc is sent as
                // {'Ticket':'abc'} with single quotes.
                WSResult wsResult = proxy.call(authHeader, "sso0000004", "{'Ticket':'" + ticket + "'}");
                // The proxy is closed before the result is checked, so only the returned WSResult
                // is used after this.
                proxy.Close();

                // Only result code 0 leads to parsing; every other code falls through to clearing
                // the stored values.
                if (wsResult.ResultCode == 0)
                {
                    string wsReturnData = wsResult.ReturnData;

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(wsReturnData);

                    // The [0] indexer returns null when a tag is missing, so InnerText throws and
                    // the catch returns false before anything is saved.
                    string cusId = xmlDoc.GetElementsByTagName("cus_id")[0].InnerText;
                    string nickname = xmlDoc.GetElementsByTagName("nick_name")[0].InnerText;
                    string email = xmlDoc.GetElementsByTagName("email")[0].InnerText;

                    // The four values are written only after all three tags have been read, so a
                    // partly failed parse never leaves a mix of old and new values.
                    RegistryHelper.CustId = cusId;
                    RegistryHelper.Email = email;
                    RegistryHelper.Ticket = ticket;
                    RegistryHelper.UserName = nickname;
                    return true;
                }

                // After a nonzero code these are empty, so a later PrivacyAgreements call would
                // send an empty token and owner.
                RegistryHelper.CustId = "";
                RegistryHelper.Email = "";
                RegistryHelper.Ticket = "";
                RegistryHelper.UserName = "";
                return false;
            }
            catch (System.Exception ex)
            {
                // An exception leaves the values stored in RegistryHelper as they were, unlike a
                // nonzero result code, which clears them.
                Log.Error("[DisplayWidgetCenter::GetCusId] GetCusID failed: " + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Remove the authorized ticket token.
        /// </summary>
        /// <param name="ticket"> ticket </param>
        /// <returns></returns>
        public static bool EraseTicket(string ticket)
        {
            try
            {
                AuthHeader authHeader = new AuthHeader();
                authHeader.AppID = Marshal.PtrToStringAnsi(GetAPIName()).Trim();
                authHeader.AppKey = Marshal.PtrToStringAnsi(GetAPIKey()).Trim();

                BriveriaServiceSoapClient proxy = new BriveriaServiceSoapClient(BriveriaServiceSoapClient.EndpointConfiguration.BriveriaServiceSoap12);
                // Same request pattern as GetCusId with another operation code, and RegistryHelper
                // is left unchanged whatever the result.
                WSResult wsResult = proxy.call(authHeader, "sso0000005", "{'Ticket':'" + ticket + "'}");
                proxy.Close();

                if (wsResult.ResultCode == 0)
                {
                    return true;
                }

                return false;
            }
            catch (System.Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::EraseTicket] EraseTicket failed: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Check Client Ticket token is valid
        /// </summary>
        /// <param name="ticket"> ticket </param>
        /// <returns> if token id valid, else return null</returns>
        public static string CheckTicket(string ticket)
        {
            try
            {
                AuthHeader authHeader = new AuthHeader();
                authHeader.AppID = Marshal.PtrToStringAnsi(GetAPIName()).Trim();
                authHeader.AppKey = Marshal.PtrToStringAnsi(GetAPIKey()).Trim();

                BriveriaServiceSoapClient proxy = new BriveriaServiceSoapClient(BriveriaServiceSoapClient.EndpointConfiguration.BriveriaServiceSoap12);
                WSResult wsResult = proxy.call(authHeader, "sso0000003", "{'Ticket':'" + ticket + "'}");
                proxy.Close();

                if (wsResult.ResultCode == 0)
                {
                    // ReturnData is handed back as it arrives, without the XML parsing that
                    // GetCusId does.
                    return wsResult.ReturnData;
                }

                // Codes 11 and 12 both map to the fixed text "Ticket Expired", so callers can tell
                // this case apart from the empty string returned for any other code or an
                // exception.
                if(wsResult.ResultCode == 11 || wsResult.ResultCode == 12)
                {
                    return "Ticket Expired";
                }

                Log.Information("[DisplayWidgetCenter::CheckTicket] Ticket ResultCode: " + wsResult.ResultCode);
                return "";

            }
            catch (System.Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::EraseTicket] CheckTicket failed: " + ex.ToString());
                return "";
            }
        }

        /// <summary>
        /// Privacy Policy Agreentments
        /// </summary>
        /// <param name="IsAgree">  IsAgree  \b True for handshake, conversely lift the handshake </param>
        /// <returns> Return  True for OK. conversely false</returns>
        public static async Task<bool> PrivacyAgreements(bool IsAgree)
        {
            HttpClient client = new HttpClient();
            string privacyPolicyURL = "https://device-api.displaywidget.example/client/v1/client_agreements";

            if (IsAgree)
            {
                // Once the stored flag is true, agreeing again returns true without any request.
                if (RegistryHelper.PrivacyPolicyAgreement)
                {
                    return true;
                }

                // Token and owner come from the values GetCusId saved in RegistryHelper.
                var requestData = new AgreementData
                {
                    token = RegistryHelper.Ticket,
                    owner = RegistryHelper.CustId,
                    version = "1.0.0.0"
                };

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                // With NullValueHandling.Ignore a null property is left out of the JSON, so a null
                // stored ticket sends no token field at all.
                var jsonContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(requestData,
                                new Newtonsoft.Json.JsonSerializerSettings
                                {
                                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                }), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await client.PostAsync(privacyPolicyURL, jsonContent);
                string responseContent = await response.Content.ReadAsStringAsync();

                // Only 204 counts as success; a 200 response returns false.
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    // The flag is saved only on a 204 response, so a failed post lets the next
                    // call try again.
                    RegistryHelper.PrivacyPolicyAgreement = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Withdrawing posts only when the stored flag says the user agreed; otherwise it
                // returns true because there is nothing to withdraw.
                if (RegistryHelper.PrivacyPolicyAgreement)
                {
                    var requestData = new AgreementData
                    {
                        token = RegistryHelper.Ticket,
                        owner = RegistryHelper.CustId,
                        version = "0",
                    };

                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    var jsonContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(requestData,
                                    new Newtonsoft.Json.JsonSerializerSettings
                                    {
                                        NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                                    }), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await client.PostAsync(privacyPolicyURL, jsonContent);
                    string responseContent = await response.Content.ReadAsStringAsync();

                    if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                    {
                        // The flag is cleared only after the server answers 204, so a refused
                        // withdrawal keeps the stored agreement.
                        RegistryHelper.PrivacyPolicyAgreement = false;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

        }

        /// <summary>
        /// The lowercase property names are the JSON field names sent to the server, so renaming
        /// them changes the request.
        /// </summary>
        private sealed class AgreementData
        {

            /// <summary>
            /// The empty-string defaults keep each field in the JSON even when it is never
            /// assigned, since Ignore drops only nulls.
            /// </summary>
            public string token { get; set; } = string.Empty;
            public string owner { get; set; } = string.Empty;
            public string version { get; set; } = string.Empty;
        }
    }


}
