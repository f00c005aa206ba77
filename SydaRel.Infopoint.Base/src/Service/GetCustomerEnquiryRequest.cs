/*
 * Fetches customer enquiries in a date window, with an IncludeCleared flag that defaults to false.
 */
#region"USING DIRECTIVES".

using System;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class GetCustomerEnquiryRequest
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool IncludeCleared { get; set; }
    }
}
