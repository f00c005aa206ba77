/*
 * Returns an OTP string or an error message.
 */
#region"USING DIRECTIVES".

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class OTPResponse
    {
        public string OTP { get; set; }

        public string ErrorMessage { get; set; }
    }

}
