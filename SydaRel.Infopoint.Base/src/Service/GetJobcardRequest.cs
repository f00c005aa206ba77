/*
 * Finds job cards by business id, creation time and vehicle number.
 */
#region"USING DIRECTIVES".

using System;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class GetJobcardRequest
    {
        public string BusinessId { get; set; }

        public DateTime CreatedDT { get; set; }

        public string VehicleNumber { get; set; }
    }
}
