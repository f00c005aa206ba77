/*
 * Signs a user in with a Microsoft account through MSAL and fetches that user's profile.
 * Initialize must run first, because it builds the client application every other method uses. It
 * takes the client ID and redirect URI from AppSettingsManager and picks iOS keychain or Android
 * parent-window settings by platform. OnSignInAsync tries a cached token silently, falls back to
 * an interactive prompt, then hands the access token to RefreshUserDataAsync, which calls the
 * configured user-info URL. OnSignOutAsync clears the cached accounts.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.Identity.Client;
using Xamarin.Essentials;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.Core
{
    using MicrosoftUserInfo = Models.MicrosoftUserInfo;

    public class MicrosoftAuthService
    {
        private readonly string[] Scopes = new[] { "User.Read" };
        IPublicClientApplication publicClientApplication;

        /// <summary>
        /// Static, so one window reference serves every instance. On Android the builder receives a
        /// lambda that reads this property when a token is requested, so it may be set after
        /// Initialize.
        /// </summary>
        public static object ParentWindow { get; set; }

        public void Initialize()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                this.publicClientApplication = PublicClientApplicationBuilder
                                                    .Create(AppSettingsManager.Settings["OAuthMicrosoftClientID"])
                                                    .WithIosKeychainSecurityGroup("com.microsoft.adalcache")
                                                    .WithRedirectUri(AppSettingsManager.Settings["OAuthMicrosoftRedirectURLiOS"])
                                                    .Build();
            }
            else
            {
                this.publicClientApplication = PublicClientApplicationBuilder
                                                    .Create(AppSettingsManager.Settings["OAuthMicrosoftClientID"])
                                                    .WithRedirectUri(AppSettingsManager.Settings["OAuthMicrosoftRedirectURLAndroid"])
                                                    .WithParentActivityOrWindow(() => ParentWindow)
                                                    .Build();
            }
        }

        public async Task<MicrosoftUserInfo> OnSignInAsync()
        {
            MicrosoftUserInfo currentUser = null;
            // Fetched outside the try, so a failure while listing cached accounts propagates to
            // the caller instead of producing null.
            var accounts = await publicClientApplication.GetAccountsAsync();
            try
            {
                var firstAccount = accounts.FirstOrDefault();
                // With no cached account, firstAccount is null, which MSAL answers with
                // MsalUiRequiredException, sending the flow to the interactive branch.
                var authenticationResult = await publicClientApplication.AcquireTokenSilent(Scopes, firstAccount)
                                                                        .ExecuteAsync();
                currentUser = await RefreshUserDataAsync(authenticationResult?.AccessToken).ConfigureAwait(false);
            }
            catch (MsalUiRequiredException)
            {
                try
                {
                    var authenticationResult
                        = await publicClientApplication.AcquireTokenInteractive(Scopes)
                                                       .WithParentActivityOrWindow(ParentWindow)
                                                       .ExecuteAsync();
                    currentUser = await RefreshUserDataAsync(authenticationResult?.AccessToken).ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
            }
            // currentUser stays null when any step fails or the interactive prompt is cancelled,
            // so null is the only failure signal callers receive.
            return currentUser;
        }

        public async Task OnSignOutAsync()
        {
            var accounts = await publicClientApplication.GetAccountsAsync();

            try
            {
                // Removes one account per pass and re-queries, ending when the cache reports none.
                // An exception ends the loop and is swallowed, so accounts after that point stay
                // cached.
                while (accounts.Any())
                {
                    await publicClientApplication.RemoveAsync(accounts.FirstOrDefault());
                    accounts = await publicClientApplication.GetAccountsAsync();
                }
            }
            catch (Exception)
            {
            }
        }

        async Task<MicrosoftUserInfo> RefreshUserDataAsync(string token)
        {
            using (HttpClient client = new HttpClient())
            {
                using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, AppSettingsManager.Settings["OAuthMicrosoftUserInfoURL"]))
                {
                    message.Headers.Authorization = new AuthenticationHeaderValue("bearer", token);
                    using (HttpResponseMessage response = await client.SendAsync(message))
                    {
                        MicrosoftUserInfo userInfo = null;
                        // Any non-success status yields null. A success body is deserialized from
                        // JSON into MicrosoftUserInfo. A new HttpClient is created and disposed on
                        // each call.
                        if (response.IsSuccessStatusCode)
                            userInfo = JsonConvert.DeserializeObject<MicrosoftUserInfo>(await response.Content.ReadAsStringAsync());
                        return userInfo;
                    }
                }
            }
        }
    }
}
