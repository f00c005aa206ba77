/*
 * Searches expenses between a start and an end date. Unset dates are DateTime.MinValue.
 */
#region"USING DIRECTIVES".

using System;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class ExpenseSearchRequest
    {
        public DateTime ExpenseStartDate { get; set; }
        public DateTime ExpenseEndDate { get; set; }
    }
}
