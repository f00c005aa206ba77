/*
 * Expense record sent for saving, with date, description, amount, user, category, job card link,
 * status, creation time and optional image data.
 */
#region "USING DIRECTIVES"

using System;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class ExpenseRequest
    {
        public string ExpenseId { get; set; }
        public DateTime ExpenseDate { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Amount is an int, so it carries whole amounts only.
        /// </summary>
        public int Amount { get; set; }
        public string UserName { get; set; }
        public string Category { get; set; }
        public string JobCardId { get; set; }

        public ExpenseStatus Status { get; set; }
        public DateTime CreatedDT { get; set; }

        public bool IsNewCategory { get; set; }

        /// <summary>
        /// Image data travels as a string next to the record.
        /// </summary>
        public string ExpenseImageData { get; set; }
    }
}
