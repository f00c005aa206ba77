/*
 * Holds a branch's aggregated figures: visit and signup counts, takings split by payment method,
 * revenue, cost, profit, loyalty points, payouts, jobcard counts by stage and vehicles delivered,
 * plus per-tier and per-locality breakdowns. Money amounts are decimal and counts are int, except
 * Active and Participants, which are long. None of the figures is computed here, so keeping them
 * consistent is up to whoever fills them in.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using System.Collections.Generic;

    public class BranchStats
    {
        public int Visits { get; set; }

        public decimal Card { get; set; }

        public decimal Upi { get; set; }

        public decimal Cash { get; set; }

        public decimal NetBanking { get; set; }

        public decimal Cost { get; set; }

        public decimal Revenue { get; set; }

        public decimal Discount { get; set; }

        public decimal PointsAccrued { get; set; }

        public decimal PointsRedeemed { get; set; }

        public decimal PointsExpired { get; set; }

        public int Signups { get; set; }

        public int Reservations { get; set; }

        public decimal Tips { get; set; }

        public decimal Fees { get; set; }

        public decimal Tax { get; set; }

        public decimal Profit { get; set; }

        public decimal PayoutTotal { get; set; }

        public decimal PayoutSettled { get; set; }

        public long Active { get; set; }

        public long Participants { get; set; }

        public decimal ProductRevenue { get; set; }

        public decimal ServiceRevenue { get; set; }

        public decimal MaterialRevenue { get; set; }

        public decimal TotalExpenses { get; set; }

        public decimal OutstandingPayments { get; set; }

        public int JobcardsOpened { get; set; }

        public int JobcardsAssigned { get; set; }

        public int JobcardsInProgress { get; set; }

        public int JobcardsCompleted { get; set; }

        public int JobcardsDelayed { get; set; }

        public int VehiclesDelivered { get; set; }

        /// <summary>
        /// Tiers and Localities start empty, so a stats object can be filled without null checks.
        /// </summary>
        public List<BranchStatTier> Tiers { get; set; } = new List<BranchStatTier>();

        public List<Locality> Localities { get; set; } = new List<Locality>();
    }

    public class BranchStatTier
    {
        public string Level { get; set; }

        public long CustomerCount { get; set; }

        public string CardColor { get; set; }

        public double Width { get; set; }
    }
}
