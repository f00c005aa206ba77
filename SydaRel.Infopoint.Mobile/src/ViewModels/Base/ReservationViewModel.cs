/*
 * Plain data holder for a reservation or a blocked time slot, with start and end times and
 * customer details. It raises no change notifications, so bound views do not refresh on later
 * edits.
 */
using System;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ReservationViewModel
    {
        public int Id { get; set; }
        public int LabelId { get; set; }
        public bool BlockedTime { get; set; }
        public string BlockedTimeType { get; set; }
        public string ReservationId { get; set; }
        public string Location { get; set; }
        public string CustomerId { get; set; }
        public string Description { get; set; }
        public string CustomerName { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
