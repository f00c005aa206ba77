/*
 * Request and response for a customer session block. The request carries an OTP flag, secret and
 * public key, contact fields, a device platform, four latitude and longitude bounds, a push
 * notification tag, a wallet payment and an enterprise id. The response returns the OTP, token and
 * key strings, an error message, the customer, passes, visits, business entities, and string-keyed
 * maps of campaigns and beacons.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
using RestSharp.Deserializers;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerBlockRequest
    {
        /// <summary>
        /// OTP is a bool in the request but a string in the response.
        /// </summary>
        public bool OTP { get; set; }

        public string Secret { get; set; }

        public string PublicKey { get; set; }

        public string CountryCode { get; set; }

        public string MobileNumber { get; set; }

        public string EmailId { get; set; }

        public string DevicePlatform { get; set; }

        /// <summary>
        /// The four coordinates are read together as Min and Max bounds on each axis. Doubles
        /// default to 0, so omitting them gives a box of zero size at the origin.
        /// </summary>
        public double MaxLatitude { get; set; }

        public double MaxLongitude { get; set; }

        public double MinLatitude { get; set; }

        public double MinLongitude { get; set; }

        public string PushNotificationTag { get; set; }

        public WalletPayRequest WalletPay { get; set; }

        public string EnterpriseId { get; set; }
    }

    public class CustomerBlockResponse
    {
        public string OTP { get; set; }
        public string Token { get; set; }
        public string PublicKey { get; set; }
        public string PublicKeyType { get; set; }
        public string ErrorMessage { get; set; }
        public string ApiKey { get; set; }
        public string ApiKeyLive { get; set; }
        public string PubKey { get; set; }
        public string PubKeyLive { get; set; }

        public Customer Customer { get; set; }

        public System.Collections.Generic.List<CustomerPass> Passes { get; set; }

        public System.Collections.Generic.List<CustomerVisit> Visits { get; set; }

        public System.Collections.Generic.List<BusinessEntity> BusinessEntities { get; set; }

        /// <summary>
        /// Campaigns and Beacons are keyed by string and both maps start null. The meaning of each
        /// key is set by whatever code fills them.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Campaign>> Campaigns { get; set; }

        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<BeaconDevice>> Beacons { get; set; }
    }
}
