// Stand-in for the app's backend server: the figures of the business reports (sales, expenses,
// profit and loss), computed from the stored visits and expenses for a period.

using System;
using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Server.Data
{
    /// <summary>
    /// A report's period and branch: UTC times, both ends included; an empty branch id means
    /// every branch of the business.
    /// </summary>
    public sealed class ReportPeriod
    {
        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public DateTime StartUtc { get; set; }

        public DateTime EndUtc { get; set; }

        public bool Holds(DateTime utc)
        {
            return utc >= StartUtc && utc <= EndUtc;
        }

        public bool InBranch(string branchId)
        {
            return string.IsNullOrEmpty(BranchId) || string.Equals(BranchId, branchId, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// The sums of a set of sales (paid visits).
    /// </summary>
    public sealed class SalesSummary
    {
        public int Count { get; set; }

        public decimal Spend { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public decimal Tip { get; set; }

        public decimal Paid { get; set; }

        public decimal Cash { get; set; }

        public decimal Card { get; set; }

        public decimal Upi { get; set; }

        public decimal NetBanking { get; set; }

        /// <summary>
        /// What was paid by no method the visit names (e.g. points or a wallet).
        /// </summary>
        public decimal Other => Paid - Cash - Card - Upi - NetBanking;
    }

    /// <summary>
    /// The report figures of one business.
    /// </summary>
    public sealed class ReportFigures
    {
        private readonly BranchFigures _figures;

        public ReportFigures(BranchFigures figures)
        {
            _figures = figures;
        }

        /// <summary>
        /// The time a sale counts on: when it was paid, else its visit's date.
        /// </summary>
        public static DateTime SaleDate(CustomerVisit visit)
        {
            return Protocol.Json.ToUtc(visit.PaidDT != default ? visit.PaidDT : BranchFigures.VisitDate(visit));
        }

        /// <summary>
        /// The paid, not voided, not deleted visits of the period and branch, oldest first.
        /// </summary>
        public List<CustomerVisit> Sales(ReportPeriod period)
        {
            return _figures.Documents<CustomerVisit>(period.BusinessId)
                .Select(d => d.Typed)
                .Where(v => v.Paid && v.VoidedDT == default && !v.Deleted && period.InBranch(v.BranchId) && period.Holds(SaleDate(v)))
                .OrderBy(SaleDate)
                .ToList();
        }

        public static SalesSummary Summarise(IEnumerable<CustomerVisit> sales)
        {
            var summary = new SalesSummary();
            foreach (var visit in sales)
            {
                summary.Count++;
                summary.Spend += visit.Spend;
                summary.Discount += visit.Discount;
                summary.Tax += visit.Tax;
                summary.Tip += visit.Tip;
                summary.Paid += PaidOf(visit);
                summary.Cash += visit.CashPayment;
                summary.Card += visit.CardPayment;
                summary.Upi += visit.UpiPayment;
                summary.NetBanking += visit.NetBankingPayment;
            }

            return summary;
        }

        /// <summary>
        /// What the customer paid for the visit, less what was refunded.
        /// </summary>
        public static decimal PaidOf(CustomerVisit visit)
        {
            return (visit.PaidAmount != 0 ? visit.PaidAmount : visit.Spend) - visit.RefundAmount;
        }

        /// <summary>
        /// The expenses of the period and branch that are not void or deleted, oldest first.
        /// </summary>
        public List<Expense> Expenses(ReportPeriod period)
        {
            return _figures.Documents<Expense>(period.BusinessId)
                .Select(d => d.Typed)
                .Where(e => e.Status != ExpenseStatus.Void && !e.Deleted && period.InBranch(e.BranchId) && period.Holds(Protocol.Json.ToUtc(e.ExpenseDateUtc)))
                .OrderBy(e => e.ExpenseDateUtc)
                .ToList();
        }

        /// <summary>
        /// The jobcards (not deleted or voided) opened in the period at the branch, oldest first.
        /// </summary>
        public List<StoredDocument<CustomerVisit>> Jobcards(ReportPeriod period)
        {
            return _figures.Documents<CustomerVisit>(period.BusinessId)
                .Where(d => d.Typed.VisitType == VisitType.Jobcard && !d.Typed.Deleted && d.Typed.VoidedDT == default && period.InBranch(d.Typed.BranchId)
                    && period.Holds(Protocol.Json.ToUtc(BranchFigures.VisitDate(d.Typed))))
                .OrderBy(d => BranchFigures.VisitDate(d.Typed))
                .ToList();
        }

        /// <summary>
        /// The service items of the period's sales, once for each staff member who served them
        /// (one staff member when a staff id is given), oldest first.
        /// </summary>
        public List<(CustomerVisit Visit, ServiceItem Item, ServiceItemStaff Staff)> StaffServices(ReportPeriod period, string staffId)
        {
            return Sales(period)
                .SelectMany(v => (v.ServiceItems ?? new List<ServiceItem>())
                    .SelectMany(i => (i.ServiceItemStaffs ?? new List<ServiceItemStaff>()).Select(s => (v, i, s))))
                .Where(r => string.IsNullOrEmpty(staffId) || r.s.Id == staffId)
                .ToList();
        }

        /// <summary>
        /// The jobcards of the period in every branch of the businesses, in the status group
        /// asked ("WorkInProgress", "Completed", or every status when empty).
        /// </summary>
        public List<StoredDocument<CustomerVisit>> EnterpriseJobcards(IEnumerable<string> businessIds, DateTime startUtc, DateTime endUtc, string status)
        {
            return businessIds
                .SelectMany(id => Jobcards(new ReportPeriod { BusinessId = id, StartUtc = startUtc, EndUtc = endUtc }))
                .Where(j => string.IsNullOrEmpty(status) || BranchFigures.InStatusGroup(status, j.Status))
                .OrderBy(j => BranchFigures.VisitDate(j.Typed))
                .ToList();
        }

        /// <summary>
        /// The expenses' total per category (an expense without one counts as "Other"), largest first.
        /// </summary>
        public static List<(string Category, int Count, decimal Amount)> ByCategory(IEnumerable<Expense> expenses)
        {
            return expenses
                .GroupBy(e => string.IsNullOrWhiteSpace(e.Category) ? "Other" : e.Category.Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(g => (g.First().Category?.Trim() is string name && name.Length > 0 ? name : "Other", g.Count(), (decimal)g.Sum(e => (long)e.Amount)))
                .OrderByDescending(g => g.Item3)
                .ThenBy(g => g.Item1, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }
}
