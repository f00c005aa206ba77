/*
 * Holds the OTP providers in a list that starts empty rather than null.
 */
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class OTPConfig
    {
        public List<OTPProvider> Providers { get; set; } = new List<OTPProvider>();
    }
}
