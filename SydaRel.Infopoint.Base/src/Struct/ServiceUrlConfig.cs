/*
 * Gathers addresses and client settings for the external services the apps call. These are typed
 * service URLs, OAuth scope, authorize, token and user-info endpoints for Gmail, Microsoft,
 * Facebook and Yahoo, Google Maps endpoints with an API key, and a GST validation address. The
 * class only holds values and performs no requests. AppServiceUrl pairs a type string with one
 * URL.
 */
using System;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class ServiceUrlConfig
    {
        public ServiceUrlConfig()
        {
        }

        /// <summary>
        /// Starts empty rather than null, so a config without this section can still be enumerated
        /// without a null check.
        /// </summary>
        public List<AppServiceUrl> AppServiceUrls { get; set; } = new List<AppServiceUrl>();

        public string OAuthGmailScope { get; set; }

        public string OAuthGmailAuthorizeURL { get; set; }

        public string OAuthGmailAccessTokenURL { get; set; }

        public string OAuthGmailUserInfoURL { get; set; }

        /// <summary>
        /// Gmail keeps separate client id and redirect URL pairs for iOS and Android, while the
        /// other providers hold one client id and one redirect URL each.
        /// </summary>
        public string OAuthGmailClientIDiOS { get; set; }

        public string OAuthGmailRedirectURLiOS { get; set; }

        public string OAuthGmailClientIDAndroid { get; set; }

        public string OAuthGmailRedirectURLAndroid { get; set; }

        public string OAuthMicrosoftScope { get; set; }

        public string OAuthMicrosoftAuthorizeURL { get; set; }

        public string OAuthMicrosoftAccessTokenURL { get; set; }

        public string OAuthMicrosoftUserInfoURL { get; set; }

        public string OAuthMicrosoftClientID { get; set; }

        public string OAuthMicrosoftRedirectURL { get; set; }

        /// <summary>
        /// The Microsoft, Facebook and Yahoo groups each carry a client secret, which the Gmail
        /// group does not.
        /// </summary>
        public string OAuthMicrosoftClientSecret { get; set; }

        public string OAuthFacebookScope { get; set; }

        public string OAuthFacebookAuthorizeURL { get; set; }

        public string OAuthFacebookAccessTokenURL { get; set; }

        public string OAuthFacebookUserInfoURL { get; set; }

        public string OAuthFacebookClientID { get; set; }

        public string OAuthFacebookRedirectURL { get; set; }

        public string OAuthFacebookClientSecret { get; set; }

        public string OAuthYahooScope { get; set; }

        public string OAuthYahooAuthorizeURL { get; set; }

        public string OAuthYahooAccessTokenURL { get; set; }

        public string OAuthYahooUserInfoURL { get; set; }

        public string OAuthYahooClientID { get; set; }

        public string OAuthYahooRedirectURL { get; set; }

        public string OAuthYahooClientSecret { get; set; }

        public string GoogleApiKey { get; set; }

        public string GoogleMapsApiPlaceAutoCompleteURL { get; set; }

        public string GoogleMapsApiDistanceMatrixURL { get; set; }

        public string GoogleMapsApiGeocodeURL { get; set; }

        public string GoogleMapsApiReverseGeocodeURL { get; set; }

        public string GoogleMapsApiDirections { get; set; }

        public string GoogleMapsApiTimezone { get; set; }

        public string GSTValidationUrl { get; set; }
    }

    /// <summary>
    /// One entry of AppServiceUrls. Type is a free string, so nothing here stops two entries from
    /// sharing a type.
    /// </summary>
    public class AppServiceUrl
    {
        public AppServiceUrl()
        {
        }

        public string Type { get; set; }

        public string URL { get; set; }
    }
}
