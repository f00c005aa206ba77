/*
 * Request and response shapes for a birthday-range customer search. The request carries a date
 * window and an enterprise id, and the response returns the matching customer passes.
 */
#region"USING DIRECTIVES".

using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
#endregion
namespace SydaRel.Infopoint.Base.Service
{
    public class BirthdaySearchRequest
    {
        /// <summary>
        /// Nothing here defaults or checks the range, so an unset date stays DateTime.MinValue and
        /// an inverted window passes through as sent.
        /// </summary>
        public DateTime BirthdayStartDate { get; set; }
        public DateTime BirthdayEndDate { get; set; }
        public string EnterpriseId { get; set; }
    }
    public class BirthDaySearchResponse
    {
        public List<CustomerPass> CustomerPassList { get; set; }
    }
}
