/*
 * Describes one scheduled job by its type and schedule string, and says whether it is enabled and
 * may run in parallel.
 */
using System;
namespace SydaRel.Infopoint.Base.Struct
{
    public class SchedulerActivity
    {
        public SchedulerActivity()
        {
        }

        public string Type { get; set; }

        public string Schedule { get; set; }

        public bool Enabled { get; set; }

        public bool Parallelize { get; set; }
    }
}
