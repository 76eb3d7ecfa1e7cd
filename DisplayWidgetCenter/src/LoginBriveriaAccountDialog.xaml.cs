using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Serilog;

namespace DisplayWidgetCenter
{
    /// <summary>
    /// The sign-in window: it shows the account service's sign-in page (the China one when
    /// isLocatedChina) and, when the page returns to the redirect address, takes the ticket (global)
    /// or the access, id and refresh tokens (China) from it. DialogResult is true only when they
    /// were given; closing the window leaves it false.
    /// </summary>
    public partial class LoginBriveriaAccountDialog : Window
    {
        // Placeholder addresses and reply names: the real sign-in pages are not known.
        private const string RedirectUrl = "https://account.displaywidget.example/signin/complete";
        private const string GlobalSignInUrl = "https://account.displaywidget.example/signin?redirect_uri=" + RedirectUrl;
        private const string ChinaSignInUrl = "https://account.displaywidget.example.cn/oauth2/authorize?response_type=token&redirect_uri=" + RedirectUrl;

        private readonly bool isLocatedChina;

        public string Ticket { get; private set; } = string.Empty;
        public string AccessToken { get; private set; } = string.Empty;
        public string IdToken { get; private set; } = string.Empty;
        public string RefreshToken { get; private set; } = string.Empty;

        public LoginBriveriaAccountDialog(bool isLocatedChina)
        {
            InitializeComponent();
            this.isLocatedChina = isLocatedChina;
            LoginWebView.Source = new Uri(isLocatedChina ? ChinaSignInUrl : GlobalSignInUrl);
        }

        private void LoginWebView_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (!e.Uri.StartsWith(RedirectUrl, StringComparison.OrdinalIgnoreCase))
                return;
            e.Cancel = true;
            try
            {
                // The answer comes in the query (ticket) or the fragment (tokens).
                Uri uri = new Uri(e.Uri);
                var values = new Dictionary<string, string>();
                foreach (string pair in (uri.Query.TrimStart('?') + "&" + uri.Fragment.TrimStart('#')).Split('&'))
                {
                    int equals = pair.IndexOf('=');
                    if (equals > 0)
                        values[pair.Substring(0, equals)] = Uri.UnescapeDataString(pair.Substring(equals + 1));
                }
                values.TryGetValue("ticket", out string ticket);
                values.TryGetValue("access_token", out string accessToken);
                values.TryGetValue("id_token", out string idToken);
                values.TryGetValue("refresh_token", out string refreshToken);
                Ticket = ticket ?? string.Empty;
                AccessToken = accessToken ?? string.Empty;
                IdToken = idToken ?? string.Empty;
                RefreshToken = refreshToken ?? string.Empty;
            }
            catch (Exception ex)
            {
                Log.Error("[DisplayWidgetCenter::LoginBriveriaAccountDialog] Error: " + ex.ToString());
            }
            DialogResult = isLocatedChina ? AccessToken != string.Empty : Ticket != string.Empty;
        }
    }
}
