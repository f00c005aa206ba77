// Stand-in for the app's backend server: the named queries (QueryId + QueryParameters) the app's
// StorageClient sends with SelectAll and NoAccessCheckList.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Every query id the app uses, by stored type. The first parameter is always the business
    /// id; an empty branch id means every branch. Dates are read as the app formats them (local
    /// "yyyy-MM-ddTHH:mm:ss" for visits and invoices, UTC for payments); both ends are included.
    /// </summary>
    public sealed class StorageQueries
    {
        private readonly ServerContext _context;
        private readonly Dictionary<string, Func<List<string>, IEnumerable<JObject>>> _queries;

        public StorageQueries(ServerContext context)
        {
            _context = context;
            _queries = new Dictionary<string, Func<List<string>, IEnumerable<JObject>>>(StringComparer.Ordinal)
            {
                [Key(nameof(Product), "AllProductsAndMaterials")] = p => Products(p).Where(d => d.Typed.IsMaterial == (Parameter(p, 1) == "true")).Select(d => d.Raw),
                [Key(nameof(Product), "AllProductsAndMaterialsForBusiness")] = p => Products(p).Select(d => d.Raw),
                [Key(nameof(Product), "ProductByBusinessAndCode")] = p => Products(p).Where(d => MatchesCode(d.Typed, Parameter(p, 1))).Select(d => d.Raw),
                [Key(nameof(Campaign), "AllCampaignsForBusiness")] = p => Figures.StartCampaigns(Parameter(p, 0)).Where(d => InBranch(d.Typed.BranchId, Parameter(p, 1), true)).OrderByDescending(d => d.Typed.Start).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "AllVisitsByCustomerByPeriod")] = p => Visits(p).Where(d => d.Typed.CustomerId == Parameter(p, 2) && InPeriod(BranchFigures.VisitDate(d.Typed), Parameter(p, 3), Parameter(p, 4))).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "AllInvoicesForPeriod")] = p => Visits(p).Where(d => IsInvoice(d.Typed) && InPeriod(InvoiceDate(d.Typed), Parameter(p, 2), Parameter(p, 3))).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "JobcardsByTechnician")] = p => Visits(p).Where(d => d.Typed.VisitType == VisitType.Jobcard && AssignedTo(d.Typed, Parameter(p, 2))).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "AllVisitsForCustomer")] = p => Visits(p).Where(d => d.Typed.CustomerId == Parameter(p, 2)).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "AllVisitsForBusiness")] = p => Visits(p).Select(d => d.Raw),
                [Key(nameof(CustomerVisit), "AllVisitsForPeriod")] = p => Visits(p).Where(d => InPeriod(BranchFigures.VisitDate(d.Typed), Parameter(p, 2), Parameter(p, 3))).Select(d => d.Raw),
                [Key(nameof(CustomerPass), "AllCustomersForBusinessEntity")] = p => _context.Store.InBusiness(nameof(CustomerPass), Parameter(p, 0)),
                [Key(nameof(CustomerGroup), "AllGroupsForBusiness")] = p => _context.Store.InBusiness(nameof(CustomerGroup), Parameter(p, 0)),
                [Key(nameof(UserProfile), "AllUsersForBusiness")] = p => _context.Store.InBusiness(nameof(UserProfile), Parameter(p, 0)),
                [Key(nameof(Payment), "AllPaymentsWithVisits")] = PaymentsWithVisits
            };
        }

        private BranchFigures Figures => _context.Figures;

        public bool Knows(string type, string queryId)
        {
            return _queries.ContainsKey(Key(type, queryId));
        }

        public IEnumerable<JObject> Run(string type, string queryId, List<string> parameters)
        {
            return _queries[Key(type, queryId)](parameters).ToList();
        }

        /// <summary>
        /// The branch's payments created since the given UTC time, each with the visits it paid
        /// for in PaidByVisits (when the payment does not carry them already).
        /// </summary>
        private IEnumerable<JObject> PaymentsWithVisits(List<string> parameters)
        {
            var businessId = Parameter(parameters, 0);
            var since = Json.ParseDate(Parameter(parameters, 2)) ?? DateTime.MinValue;
            var visits = Figures.Documents<CustomerVisit>(businessId);

            foreach (var payment in Figures.Documents<Payment>(businessId)
                .Where(d => InBranch(d.Typed.PayToBusinessBranchId, Parameter(parameters, 1), false) && Json.ToUtc(d.Typed.CreatedDT) >= since)
                .OrderByDescending(d => d.Typed.CreatedDT))
            {
                var document = (JObject)payment.Raw.DeepClone();
                if (!(document["PaidByVisits"] is JArray paidBy) || paidBy.Count == 0)
                {
                    document["PaidByVisits"] = new JArray(visits
                        .Where(v => v.Typed.Id == payment.Typed.PaidByCustomerVisitId || !string.IsNullOrEmpty(v.Typed.PaymentId) && v.Typed.PaymentId == payment.Typed.Id)
                        .Select(v => v.Raw));
                }

                yield return document;
            }
        }

        private IEnumerable<StoredDocument<Product>> Products(List<string> parameters)
        {
            return Figures.Documents<Product>(Parameter(parameters, 0));
        }

        /// <summary>
        /// The business's visits in the branch (parameter 1), newest first, voided ones left out.
        /// </summary>
        private IEnumerable<StoredDocument<CustomerVisit>> Visits(List<string> parameters)
        {
            return Figures.Documents<CustomerVisit>(Parameter(parameters, 0))
                .Where(d => d.Typed.VoidedDT == default && InBranch(d.Typed.BranchId, Parameter(parameters, 1), false))
                .OrderByDescending(d => BranchFigures.VisitDate(d.Typed));
        }

        private static bool MatchesCode(Product product, string code)
        {
            if (string.IsNullOrWhiteSpace(code))
            {
                return false;
            }

            code = code.Trim();
            return string.Equals(product.Code, code, StringComparison.OrdinalIgnoreCase)
                || string.Equals(product.UPC, code, StringComparison.OrdinalIgnoreCase)
                || string.Equals(product.SKU, code, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsInvoice(CustomerVisit visit)
        {
            return visit.Paid || !string.IsNullOrEmpty(visit.InvoiceNumber);
        }

        private static DateTime InvoiceDate(CustomerVisit visit)
        {
            if (visit.PaidDT != default)
            {
                return visit.PaidDT;
            }

            return visit.CheckOut != default ? visit.CheckOut : BranchFigures.VisitDate(visit);
        }

        /// <summary>
        /// A jobcard is the technician's when a line of it names the user as staff, or it was
        /// booked for the user.
        /// </summary>
        private static bool AssignedTo(CustomerVisit visit, string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return false;
            }

            return visit.ReservationForUserId == userId
                || (visit.ServiceItems ?? new List<ServiceItem>()).Any(i => (i.ServiceItemStaffs ?? new List<ServiceItemStaff>()).Any(s => s.Id == userId));
        }

        private static bool InBranch(string value, string branchId, bool businessWideToo)
        {
            return string.IsNullOrEmpty(branchId) || value == branchId || businessWideToo && string.IsNullOrEmpty(value);
        }

        private static bool InPeriod(DateTime value, string start, string end)
        {
            if (value == default)
            {
                return false;
            }

            var utc = Json.ToUtc(value);
            var from = Json.ParseDate(start) ?? DateTime.MinValue;
            var until = Json.ParseDate(end) ?? DateTime.MaxValue;

            return utc >= from && utc <= until;
        }

        private static string Parameter(List<string> parameters, int index)
        {
            return parameters != null && index < parameters.Count ? parameters[index] ?? string.Empty : string.Empty;
        }

        private static string Key(string type, string queryId)
        {
            return type + "/" + queryId;
        }
    }
}
