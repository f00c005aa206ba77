/*
 * Login payload covering enterprise, contact, device, key, token and secret fields, a business,
 * branch and POS scope, a products timestamp and the login type used.
 */
#region"USING DIRECTIVES".

using System;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class LoginRequest
    {
        public string EnterpriseId { get; set; }

        /// <summary>
        /// OTP and POSLogin are flags, while OTPSender is a string naming the sender.
        /// </summary>
        public bool OTP { get; set; }

        public bool POSLogin { get; set; }

        public string OTPSender { get; set; }

        public string LoginId { get; set; }

        public string EmailId { get; set; }

        public string CountryCode { get; set; }

        public string MobileNumber { get; set; }

        public string DevicePlatform { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVersion { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }

        public string PublicKey { get; set; }

        public string PublicKeyType { get; set; }

        public string Token { get; set; }

        public string Secret { get; set; }

        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public string POSId { get; set; }

        /// <summary>
        /// ProductsDT defaults to DateTime.MinValue when not sent.
        /// </summary>
        public DateTime ProductsDT { get; set; }

        /// <summary>
        /// LoggedInWith is an enum and holds its zero value when omitted.
        /// </summary>
        public LoginTypes LoggedInWith { get; set; }
    }
}
