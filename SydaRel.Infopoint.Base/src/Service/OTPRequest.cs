/*
 * Requests an OTP for a country code and mobile number, naming a sender.
 */
#region"USING DIRECTIVES".

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class OTPRequest
    {
        public string CountryCode { get; set; }

        public string MobileNumber { get; set; }

        public string Sender { get; set; }
    }
}
