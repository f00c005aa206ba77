/*
 * Asks for a branch's reservations on a single date given by StartDate; the type has no end date
 * field.
 */
#region"USING DIRECTIVES".

using System;
using SydaRel.Infopoint.Base;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class GetReservationsOnSelectedDateRequest
    {
        public DateTime StartDate { get; set; }

        public string BusinessId { get; set; }
        public string BranchId { get; set; }

    }
}
