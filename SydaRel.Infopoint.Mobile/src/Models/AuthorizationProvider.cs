/*
 * Plain data classes that Newtonsoft.Json fills from the user-profile responses of Facebook,
 * Google, Microsoft and Yahoo sign-in, plus a holder for POS settings. The JsonProperty names give
 * the exact JSON keys that each property binds to.
 */
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Mobile.Models
{
    // Facebook
    public class FacebookUserInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "first_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        /// <summary>
        /// Facebook nests the picture as picture.data, so the value maps through two further
        /// classes before reaching the URL and size.
        /// </summary>
        [JsonProperty(PropertyName = "picture")]
        public FacebookUserInfoPicture Picture { get; set; }
    }


    public class FacebookUserInfoPicture
    {
        [JsonProperty(PropertyName = "data")]
        public FacebookUserInfoPictureData Data { get; set; }
    }

    public class FacebookUserInfoPictureData
    {
        [JsonProperty(PropertyName = "height")]
        public int Height { get; set; }

        [JsonProperty(PropertyName = "width")]
        public int Width { get; set; }

        [JsonProperty(PropertyName = "url")]
        public string URL { get; set; }
        [JsonProperty(PropertyName = "is_silhouette")]
        public bool IsSilhouette { get; set; }
    }

    // Google
    public class GoogleUserInfo
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "given_name")]
        public string GivenName { get; set; }
        
        [JsonProperty(PropertyName = "family_name")]
        public string FamilyName { get; set; }

        [JsonProperty(PropertyName = "locale")]
        public string Locale { get; set; }

        /// <summary>
        /// Google returns the picture as a plain URL string, unlike Facebook's nested object.
        /// </summary>
        [JsonProperty(PropertyName = "picture")]
        public string Picture { get; set; }
    }

    // Microsoft
    public class MicrosoftUserInfo
    {
        /// <summary>
        /// Keys here are camelCase, while the other providers in this file use snake_case.
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("givenName")]
        public string GivenName { get; set; }

        /// <summary>
        /// Email is filled from userPrincipalName, the account's sign-in name, because this class
        /// reads no separate mail field.
        /// </summary>
        [JsonProperty("userPrincipalName")]
        public string Email { get; set; }

        [JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; }

        [JsonProperty("surname")]
        public string Surname { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// This class carries no JsonProperty attributes, so under Newtonsoft.Json its properties bind
    /// to JSON keys with their own names.
    /// </summary>
    public class POSData
    {
        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public string CompanyName { get; set; }

        public string CountryCode { get; set; }

        public string TerminalId { get; set; }

        public string SidecarId { get; set; }

        public bool SidecarPay { get; set; }
    }

    // Yahoo
    public class YahooUserInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Yahoo's given_name and family_name land in FirstName and LastName, and picture and email
        /// land in PictureUrl and EmailId, so the C# names differ from the keys.
        /// </summary>
        [JsonProperty(PropertyName = "given_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "family_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "picture")]
        public string PictureUrl { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string EmailId { get; set; }
    }
}
