/*
 * Records a login session: the session id, device details, login and logout times, and the flags
 * for how the login was made. LoginActivitiesResponse returns a list of activities, and
 * LoginActivityResponse returns a single session id.
 */
#region"USING DIRECTIVES".

using System;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class LoginActivityRequest
    {
        public string LoginSessionId { get; set; }

        public string DevicePlatform { get; set; }

        /// <summary>
        /// Both times are DateTime values, so LogoutTime stays DateTime.MinValue until it is set.
        /// </summary>
        public DateTime LoginTime { get; set; }

        public DateTime LogoutTime { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVersion { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }

        /// <summary>
        /// Otp, Pin and AutoLogin are separate bools, and more than one may be true at once.
        /// </summary>
        public bool Otp { get; set; }

        public bool Pin { get; set; }

        public bool AutoLogin { get; set; }
    }
    public class LoginActivitiesResponse
    {
        public System.Collections.Generic.List<LoginActivity> LoginActivities { get; set; }
    }

    public class LoginActivityResponse
    {
        public string LoginSessionId { get; set; }
    }
}
