/*
 * Result of an expense action, with separate flags for saved and deleted, the expense itself and
 * the full category list.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class ExpenseResponse
    {
        public bool IsResponseSaved { get; set; }

        public bool IsExpenseDeleted { get; set; }

        public Expense Expense { get; set; }

        public List<string> AllCategories { get; set; }
    }
}
