/*
 * Wraps the returned customer visits in one list, which stays null until assigned.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerVisitResponse
    {
        public List<CustomerVisit> CustomerVisitList { get; set; }
    }
}
