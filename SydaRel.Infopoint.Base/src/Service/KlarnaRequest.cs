/*
 * Customer name, contact details, date of birth, gender, address and coordinates sent for a
 * payment on a business visit. The response reports an error flag, the visit and a status string.
 */
#region"USING DIRECTIVES".

using System;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
	public class KlarnaRequest
	{
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string CountryCode { get; set; }

        public string MobileNumber { get; set; }

        public string EmailId { get; set; }

        /// <summary>
        /// Dob is a DateTime, so it is DateTime.MinValue when left unset.
        /// </summary>
        public DateTime Dob { get; set; }

        public string Gender { get; set; }

        public string HomeLocation { get; set; }

        public string Address { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string Locality { get; set; }

        public string County { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Latitude and Longitude are doubles and read 0 when omitted.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string BusinessId { get; set; }

        public string VisitId { get; set; }
    }

    public class KlarnaResponse
    {
        /// <summary>
        /// The response carries both an Error flag and a separate Status string, so callers have to
        /// check each one.
        /// </summary>
        public bool Error { get; set; }

        public CustomerVisit Visit { get; set; }

        public string Status { get; set; }
    }
}
