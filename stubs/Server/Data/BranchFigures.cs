// Stand-in for the app's backend server: the figures and starting data of a branch (the
// dashboard's stats and the lists login and /Account/GetStats hand out), computed from the stored
// documents.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Data
{
    /// <summary>
    /// Reads a business's visits, customers, payments, expenses, campaigns and plans and derives
    /// what the dashboard shows for one branch and one period.
    /// </summary>
    public sealed class BranchFigures
    {
        private static readonly string[] OpenedStatuses = { "Open" };
        private static readonly string[] AssignedStatuses = { "Assigned" };
        private static readonly string[] InProgressStatuses = { "WorkInProgress" };
        private static readonly string[] CompletedStatuses = { "Completed", "Closed" };
        private static readonly string[] DeliveredStatuses = { "Delivered" };

        private readonly DataStore _store;

        public BranchFigures(DataStore store)
        {
            _store = store;
        }

        /// <summary>
        /// The start and end (UTC) of the server's current local day: the period login reports.
        /// </summary>
        public static (DateTime Start, DateTime End) Today()
        {
            var start = DateTime.Now.Date;
            return (start.ToUniversalTime(), start.AddDays(1).AddSeconds(-1).ToUniversalTime());
        }

        /// <summary>
        /// Writes Stats, Products, Campaigns, CheckIns, Reservations, AMCPlans and MakeAndModels
        /// into a LoginResponse or BranchStatsResponse being built.
        /// </summary>
        public void FillStartingData(JObject response, BusinessEntity business, string branchId, DateTime startUtc, DateTime endUtc)
        {
            var branch = business.BranchLocations?.FirstOrDefault(b => b.BranchId == branchId) ?? business.BranchLocations?.FirstOrDefault();
            var businessId = business.Id;
            branchId = branch?.BranchId ?? branchId;

            response["Stats"] = Json.FromTyped(Stats(business, branchId, startUtc, endUtc));
            response["Products"] = new JArray(Products(businessId));
            response["Campaigns"] = new JArray(Campaigns(businessId, branchId));
            response["CheckIns"] = new JArray(CheckIns(businessId, branchId));
            response["Reservations"] = new JArray(Reservations(businessId, branchId, branch?.ReservationMaxDays ?? 0));
            response["AMCPlans"] = new JArray(AmcPlans(businessId, branchId));
            response["MakeAndModels"] = Json.FromTyped(_store.MakeAndModelsFor(branch?.CountryCode));
        }

        /// <summary>
        /// The dashboard figures of one branch (every branch when branchId is empty) between two
        /// UTC instants, both included.
        /// </summary>
        public BranchStats Stats(BusinessEntity business, string branchId, DateTime startUtc, DateTime endUtc)
        {
            var businessId = business.Id;
            bool InPeriod(DateTime value) => value != default && Json.ToUtc(value) >= startUtc && Json.ToUtc(value) <= endUtc;
            bool InBranch(string value) => string.IsNullOrEmpty(branchId) || value == branchId;

            var visits = Documents<CustomerVisit>(businessId)
                .Where(v => !v.Typed.Deleted && v.Typed.VoidedDT == default && InBranch(v.Typed.BranchId))
                .ToList();
            var inPeriod = visits.Where(v => InPeriod(VisitDate(v.Typed))).ToList();
            var jobcards = inPeriod.Where(v => v.Typed.VisitType == VisitType.Jobcard).ToList();
            var passes = Documents<CustomerPass>(businessId).Where(p => !p.Typed.Deleted).Select(p => p.Typed).ToList();

            var stats = new BranchStats
            {
                Visits = inPeriod.Count,
                Revenue = inPeriod.Sum(v => v.Typed.Spend - v.Typed.RefundAmount),
                Cost = inPeriod.Sum(v => v.Typed.Cost),
                Discount = inPeriod.Sum(v => v.Typed.Discount),
                Tax = inPeriod.Sum(v => v.Typed.Tax),
                Tips = inPeriod.Sum(v => v.Typed.Tip),
                Fees = inPeriod.Sum(v => v.Typed.Fees),
                Card = inPeriod.Sum(v => v.Typed.CardPayment),
                Cash = inPeriod.Sum(v => v.Typed.CashPayment),
                Upi = inPeriod.Sum(v => v.Typed.UpiPayment),
                NetBanking = inPeriod.Sum(v => v.Typed.NetBankingPayment),
                PointsAccrued = inPeriod.Sum(v => v.Typed.BasePoints + v.Typed.BonusPoints),
                PointsRedeemed = inPeriod.Sum(v => v.Typed.PointsRedeemed),
                OutstandingPayments = inPeriod.Where(v => !v.Typed.Paid).Sum(v => Math.Max(0M, v.Typed.Spend - v.Typed.RefundAmount - v.Typed.PaidAmount)),
                Reservations = visits.Count(v => InPeriod(v.Typed.ReservationDT)),
                Active = inPeriod.Select(v => v.Typed.CustomerId).Where(id => !string.IsNullOrEmpty(id)).Distinct().Count(),
                Signups = passes.Count(p => InPeriod(p.CreatedDT)),
                JobcardsOpened = jobcards.Count(v => OpenedStatuses.Contains(v.Status)),
                JobcardsAssigned = jobcards.Count(v => AssignedStatuses.Contains(v.Status)),
                JobcardsInProgress = jobcards.Count(v => InProgressStatuses.Contains(v.Status)),
                JobcardsCompleted = jobcards.Count(v => CompletedStatuses.Contains(v.Status)),
                VehiclesDelivered = jobcards.Count(v => DeliveredStatuses.Contains(v.Status)),
                JobcardsDelayed = jobcards.Count(v => (OpenedStatuses.Contains(v.Status) || InProgressStatuses.Contains(v.Status))
                    && v.Typed.VehicleServiceDetails != null && v.Typed.VehicleServiceDetails.PromisedDateTime != default
                    && Json.ToUtc(v.Typed.VehicleServiceDetails.PromisedDateTime) < DateTime.UtcNow)
            };
            stats.Profit = stats.Revenue - stats.Cost;

            foreach (var item in inPeriod.SelectMany(v => v.Typed.ServiceItems ?? new List<ServiceItem>()))
            {
                var revenue = item.TotalPrice - item.DiscountTotal - item.RefundTotal;
                if (item.Material)
                {
                    stats.MaterialRevenue += revenue;
                }
                else if (item.Service || item.Labour)
                {
                    stats.ServiceRevenue += revenue;
                }
                else
                {
                    stats.ProductRevenue += revenue;
                }
            }

            stats.TotalExpenses = _store.Typed<Expense>(businessId)
                .Where(e => !e.Deleted && e.Status != ExpenseStatus.Void && InBranch(e.BranchId) && InPeriod(e.ExpenseDateUtc))
                .Sum(e => (decimal)e.Amount);

            var payments = _store.Typed<Payment>(businessId)
                .Where(p => !p.Deleted && InBranch(p.PayToBusinessBranchId) && InPeriod(p.CreatedDT))
                .ToList();
            stats.PayoutTotal = payments.Sum(p => p.PayToBusinessAmount);
            stats.PayoutSettled = payments.SelectMany(p => p.Payouts ?? new List<PayoutInfo>()).Where(p => p.Settled).Sum(p => p.SettledAmount);

            stats.Participants = _store.Typed<Campaign>(businessId).Where(c => !c.Deleted && InBranch(c.BranchId)).Sum(c => c.Participants);

            var tierOrder = (business.Tiers ?? new List<Tier>()).Select(t => t.Level).ToList();
            stats.Tiers = passes
                .Where(p => !string.IsNullOrEmpty(p.TierLevel))
                .GroupBy(p => p.TierLevel)
                .Select(g => new BranchStatTier { Level = g.Key, CustomerCount = g.Count() })
                .OrderBy(t => tierOrder.IndexOf(t.Level) < 0 ? int.MaxValue : tierOrder.IndexOf(t.Level))
                .ThenBy(t => t.Level, StringComparer.Ordinal)
                .ToList();
            stats.Localities = passes
                .Where(p => !string.IsNullOrEmpty(p.Locality))
                .GroupBy(p => p.Locality)
                .Select(g => new Locality
                {
                    Name = g.Key,
                    Tiers = g.Where(p => !string.IsNullOrEmpty(p.TierLevel)).GroupBy(p => p.TierLevel).Select(t => new LocalityTier { Level = t.Key, CustomerCount = t.Count() }).ToList()
                })
                .OrderBy(l => l.Name, StringComparer.Ordinal)
                .ToList();

            return stats;
        }

        /// <summary>
        /// The business's products (services and materials included), as stored.
        /// </summary>
        public List<JObject> Products(string businessId)
        {
            return _store.InBusiness(nameof(Product), businessId).Where(d => d.Value<bool?>("Deleted") != true).ToList();
        }

        /// <summary>
        /// The branch's campaigns (and the business-wide ones) that are live now: active and not
        /// yet at their end. These are the campaigns the payment page offers.
        /// </summary>
        public List<JObject> Campaigns(string businessId, string branchId)
        {
            var now = DateTime.UtcNow;
            return StartCampaigns(businessId)
                .Where(d => string.IsNullOrEmpty(d.Typed.BranchId) || d.Typed.BranchId == branchId)
                .Where(d => d.Typed.Status == CampaignStatus.Active && Json.ToUtc(d.Typed.End) > now)
                .Select(d => d.Raw)
                .ToList();
        }

        /// <summary>
        /// The business's campaigns, after each approved one whose start has come is stored as
        /// Active.
        /// </summary>
        public List<StoredDocument<Campaign>> StartCampaigns(string businessId)
        {
            var now = DateTime.UtcNow;
            foreach (var due in Documents<Campaign>(businessId).Where(d => d.Typed.Status == CampaignStatus.Approved && Json.ToUtc(d.Typed.Start) <= now))
            {
                due.Raw[nameof(Campaign.Status)] = CampaignStatus.Active.ToString();
                _store.Upsert(nameof(Campaign), due.Raw);
            }

            return Documents<Campaign>(businessId);
        }

        /// <summary>
        /// Customers checked in at the branch and not yet checked out.
        /// </summary>
        public List<JObject> CheckIns(string businessId, string branchId)
        {
            return Documents<CustomerPass>(businessId)
                .Where(p => !p.Typed.Deleted && p.Typed.CheckIn != default && Json.ToUtc(p.Typed.CheckIn) > Json.ToUtc(p.Typed.CheckOut))
                .Where(p => string.IsNullOrEmpty(branchId) || p.Typed.CheckInBranch == branchId)
                .Select(p => p.Raw)
                .ToList();
        }

        /// <summary>
        /// Reservations of the branch from the start of today up to the branch's reservation
        /// window (no upper limit when the branch sets none), built from the reserved visits.
        /// </summary>
        public List<JObject> Reservations(string businessId, string branchId, int reservationMaxDays)
        {
            var from = Today().Start;
            var until = reservationMaxDays > 0 ? from.AddDays(reservationMaxDays + 1) : DateTime.MaxValue;

            return Documents<CustomerVisit>(businessId)
                .Where(v => !v.Typed.Deleted && v.Typed.ReservationDT != default)
                .Where(v => string.IsNullOrEmpty(branchId) || v.Typed.BranchId == branchId)
                .Where(v => Json.ToUtc(v.Typed.ReservationDT) >= from && Json.ToUtc(v.Typed.ReservationDT) < until)
                .OrderBy(v => v.Typed.ReservationDT)
                .Select(v => ToReservation(v.Typed, v.Raw, businessId))
                .ToList();
        }

        /// <summary>
        /// The business's active AMC plans that apply to the branch (a plan naming no branch
        /// applies to all).
        /// </summary>
        public List<JObject> AmcPlans(string businessId, string branchId)
        {
            return Documents<AMCPlan>(businessId)
                .Where(p => !p.Typed.Deleted && p.Typed.Active)
                .Where(p => p.Typed.ApplicableBranches == null || p.Typed.ApplicableBranches.Count == 0 || string.IsNullOrEmpty(branchId) || p.Typed.ApplicableBranches.Contains(branchId))
                .Select(p => p.Raw)
                .ToList();
        }

        /// <summary>
        /// The business's documents of a 002 type, each raw (as stored) and typed.
        /// </summary>
        public List<StoredDocument<T>> Documents<T>(string businessId)
        {
            return _store.InBusiness(typeof(T).Name, businessId).Select(d => new StoredDocument<T>(d, Json.ToTyped<T>(d))).ToList();
        }

        /// <summary>
        /// The date a visit counts on: its check-in, else its check-out, else its creation.
        /// </summary>
        public static DateTime VisitDate(CustomerVisit visit)
        {
            if (visit.CheckIn != default)
            {
                return visit.CheckIn;
            }

            return visit.CheckOut != default ? visit.CheckOut : visit.CreatedDT;
        }

        /// <summary>
        /// Whether a jobcard's status is in the group a report asks for: "WorkInProgress" or
        /// "Completed" (the completed ones, awaiting payment).
        /// </summary>
        public static bool InStatusGroup(string group, string status)
        {
            return (group == "Completed" ? CompletedStatuses : new[] { group }).Contains(status);
        }

        private static JObject ToReservation(CustomerVisit visit, JObject raw, string businessId)
        {
            var reservation = new Reservation
            {
                BusinessId = businessId,
                BranchId = visit.BranchId,
                CustomerId = visit.CustomerId,
                CustomerName = visit.CustomerName,
                EmailId = visit.CustomerEmailId,
                CountryCode = visit.CustomerCountryCode,
                MobileNumber = visit.CustomerMobileNumber,
                PaymentAmount = visit.PaymentAmount,
                PaidAmount = visit.PaidAmount,
                ReservationId = visit.Id,
                ReservationCode = visit.ReservationCode,
                ReservationDT = visit.ReservationDT,
                ReservationCanceledDT = visit.ReservationCanceledDT,
                ReservationByUserId = visit.ReservationByUserId,
                ReservationByUsername = visit.ReservationByUsername,
                ReservationForUserId = visit.ReservationForUserId,
                ReservationForUsername = visit.ReservationForUsername,
                ServiceDesc = visit.ServiceDesc,
                ServiceItems = visit.ServiceItems ?? new List<ServiceItem>(),
                ExternalReservation = visit.ExternalReservation,
                VehicleType = visit.VehicleDetails?.VehicleType.ToString()
            };
            var document = (JObject)Json.FromTyped(reservation);

            // The status travels as the visit holds it, so a name this build of 002 lacks survives.
            if (raw["ReservationStatus"] != null)
            {
                document["Status"] = raw["ReservationStatus"].DeepClone();
            }

            return document;
        }
    }

    /// <summary>
    /// A stored document as kept (Raw) and as its 002 type (Typed).
    /// </summary>
    public sealed class StoredDocument<T>
    {
        public StoredDocument(JObject raw, T typed)
        {
            Raw = raw;
            Typed = typed;
        }

        public JObject Raw { get; }

        public T Typed { get; }

        /// <summary>
        /// The raw "Status" text (CustomerVisit keeps its status as a string).
        /// </summary>
        public string Status => Raw["Status"]?.ToString() ?? string.Empty;
    }
}
