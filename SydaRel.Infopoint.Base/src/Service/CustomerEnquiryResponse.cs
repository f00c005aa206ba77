/*
 * Wraps a list of customer enquiries, which stays null until assigned.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerEnquiryResponse
    {
        public List<CustomerEnquiry> CustomerEnquiries { get; set; }
    }
}
