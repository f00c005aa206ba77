/*
 * Summarizes one technician on one date with first-in and last-out times; every date is nullable,
 * so a missing date is null rather than MinValue.
 */
using System;

namespace SydaRel.Infopoint.Base.Struct
{
    public class JobcardSummary
    {
        public DateTime? Date { get; set; }
        public string TechnicianId { get; set; }
        public string TechnicianName { get; set; }
        public DateTime? FirstIn { get; set; }
        public DateTime? LastOut { get; set; }
    }
}
