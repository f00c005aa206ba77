/*
 * Returns the reservations for the chosen date as customer visits, in a list that starts null.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class GetReservationsOnSelectedDateResponse
    {
        public List<CustomerVisit> ReservationsOnSelectedDate { get; set; }
    }
}
