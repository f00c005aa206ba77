/*
 * New customer enquiry for a business, with contact details, a description and a date range.
 * String and string are the same type here.
 */
#region"USING DIRECTIVES".

using System;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerEnquiryRequest
    {
        public string BusinessId { get; set; }
        public String Name { get; set; }
        public String Email { get; set; }
        public String PhoneNumber { get; set; }
        public String Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
