/*
 * Defines one loyalty tier: name, level, card image and colour, customer count, the points range
 * it covers, earn and redemption ratios, points expiry in days, and a default-tier flag.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class Tier
    {
        public Tier()
        {
        }

        public string Name { get; set; }

        public string Level { get; set; }

        public string CardImageUrl { get; set; }

        public string CardColor { get; set; }

        public int CustomerCount { get; set; }

        public decimal PointsRangeStart { get; set; }

        public decimal PointsRangeEnd { get; set; }

        public decimal PointsEarnRatio { get; set; }

        public decimal PointsRedemptionRatio { get; set; }

        public int PointsExpiryDays { get; set; }

        public bool Default { get; set; }
    }
}
