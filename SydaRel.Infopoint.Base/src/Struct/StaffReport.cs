/*
 * Summarises a service staff member's work as a total quantity and price, plus one
 * StaffServiceDetail per service line. Each detail gives the line's date, invoice number, service
 * name, tax percent and prices.
 */
using System;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class StaffReport
    {
        /// <summary>
        /// Creates StaffServices up front so detail rows can be added without a null check.
        /// </summary>
        public StaffReport()
        {
            StaffServices = new List<StaffServiceDetail>();
        }

        public string ServiceStaffName { get; set; }

        public decimal TotalQuantity { get; set; }

        public decimal TotalPrice { get; set; }

        public List<StaffServiceDetail> StaffServices { get; set; }
    }

    public class StaffServiceDetail
    {
        public DateTime Date { get; set; }

        public string InvoiceNo { get; set; }

        public string ServiceName { get; set; }

        public decimal TaxPercent { get; set; }

        public decimal Price { get; set; }

        public decimal TotalPrice { get; set; }

        public decimal Quantity { get; set; }
    }
}
