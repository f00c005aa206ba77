/*
 * Returns matching expenses in ExpenseList, which stays null until assigned.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class ExpenseSearchResponse
    {
        public List<Expense> ExpenseList { get; set; }
    }
}
