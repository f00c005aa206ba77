/*
 * Holds one customer's loyalty record for a business: profile, tier, running spend and point
 * totals, and the state of the current or next visit, all stored through StorageBase. The Points,
 * Profit and Revenue getters derive their values from the stored totals on every read, and Profit
 * depends on Points. HasReservation compares the reservation and check-in timestamps against a
 * date the caller supplies. The same file holds the subscription payment record, whose PaymentData
 * carries the order, payment and signature identifiers of a Razorpay payment.
 */
using System;
using System.Collections.Generic;
using SQLiteNetExtensions.Attributes;
using MongoDB.Bson.Serialization.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using CsvHelper.Configuration.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// MongoDB skips stored fields that have no matching property instead of throwing, so documents
    /// written with extra fields still load.
    /// </summary>
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class CustomerPass : StorageBase
    {
        public string CustomerId { get; set; }                         //cus
        public string CustomerKey { get; set; }                        //ciq

        // Profile
        public string UserName { get; set; }
        public string EmailId { get; set; }
        public string PictureURL { get; set; }
        public string CountryCode { get; set; }
        public string MobileNumber { get; set; }
        public string Gender { get; set; }
        public string Locality { get; set; }
        public bool IsBusiness { get; set; }

        public bool CreatedByBusiness { get; set; }                     //cby 
        public bool AccessedByInfopass { get; set; }                    //ibp

        public bool AutoPayEnabled { get; set; }

        public bool BusinessCreated { get; set; }

        // Tier
        public string TierName { get; set; }                            //stn
        public string TierLevel { get; set; }                           //sta
        public string TierCardColor { get; set; }                       //sta

        // Engagement
        public decimal PointsEarnRatio { get; set; }
        public decimal PointsRedemptionRatio { get; set; }              //prr
        public double SpendScore { get; set; }                          //ssc
        public int Visits { get; set; }                                 //svr
        public decimal Cost { get; set; }                               //scs
        public decimal Spend { get; set; }                              //scn
        public decimal Discount { get; set; }                           //scd
        public decimal Tip { get; set; }                                //sct

        public decimal PointsAccrued { get; set; }                      //sps
        public decimal PointsRedeemed { get; set; }                     //spr
        public decimal PointsExpired { get; set; }                      //spe

        // Current Visit
        public string VisitId { get; set; }                             //vid
        public DateTime CheckIn { get; set; }                           //vci
        public DateTime CheckOut { get; set; }                          //vco

        public DateTime Reservation { get; set; }                       //vrd

        public string CheckInBranch { get; set; }                       //vbi
        public string CheckOutBranch { get; set; }                      //vbo

        public string ReservationBranch { get; set; }                       //rbr

        public decimal ReservationPayment { get; set; }                 //rpm

        public decimal ReservationDuration { get; set; }                //rdn

        public decimal Fees { get; set; }                               //vpf
        public decimal PaymentTotal { get; set; }                       //vpt
        public decimal PaymentCaptured { get; set; }                    //vpc

        //Other
        public string RecentCustomerAMCPlanId { get; set; }
        public DateTime RecentCustomerAMCPlanEndDate { get; set; }

        //Events
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string EventsLocal { get; set; }

        /// <summary>
        /// SQLite stores the Events list as serialized text in the EventsLocal column, while
        /// EventsLocal itself is excluded from Azure Table and MongoDB persistence.
        /// </summary>
        [TextBlob("EventsLocal")]
        public List<Event> Events { get; set; } = new List<Event>();

        //Visit Details
        [Optional]
        [TextBlob(nameof(VehicleDetails))]
        public List<VehicleDetails> VehicleDetails { get; set; } = new List<VehicleDetails>();

        /// <summary>
        /// True only when a reservation is set, its local date is today or later, and there is no
        /// check-in on or after the reservation date. With a reservation two days ahead, a check-in
        /// yesterday still counts as reserved, but a check-in on the reservation day does not. The
        /// first comparison converts Reservation to local time, while the check-in comparison uses
        /// both raw dates, and now is used as given.
        /// </summary>
        public bool HasReservation(DateTime now)
        {
            if (Reservation != DateTime.MinValue && Reservation.ToLocalTime().Date >= now.Date)
            {
                if (CheckIn == DateTime.MinValue || CheckIn.Date < Reservation.Date)
                    return true;
            }

            return false;
        }

        decimal _points;
        public decimal Points
        {
            get
            {
                // Recomputed on each read as accrued minus expired minus redeemed, so a value
                // assigned through the setter is replaced at the next read; for example 500
                // accrued, 50 expired and 150 redeemed give 300.
                _points = PointsAccrued - PointsExpired - PointsRedeemed;
                return _points;
            }
            set
            {
                _points = value;
            }
        }
        decimal _profit;
        public decimal Profit
        {
            get
            {
                // Only Points is divided by the redemption ratio, and a zero or negative ratio
                // counts as 1. Spend 1000, Cost 400, Discount 100 and 300 points give 470 at ratio
                // 10 and 200 at ratio 0.
                _profit = Spend - Cost - Discount - Points / (PointsRedemptionRatio <= 0.0m ? 1.0m : PointsRedemptionRatio);
                return _profit;
            }
            set
            {
                _profit = value;
            }
        }
        decimal _revenue;
        public decimal Revenue
        {
            get
            {
                // Like Points, recomputed on each read as Spend less Discount, so 1000 less 100
                // gives 900; Cost and Tip play no part.
                _revenue = Spend - Discount;
                return _revenue;
            }
            set
            {
                _revenue = value;
            }
        }
    }

    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class CustomerSubscription : StorageBase
    {
        public string BusinessName { get; set; }
        public DateTime PaymentDT { get; set; }
        public DateTime SubscriptionEndDT { get; set; }
        public decimal Price { get; set; }
        public decimal Tax { get; set; }
        public decimal PaymentAmount { get; set; }
        public string OrderId { get; set; }
        /// <summary>
        /// Stored by enum name rather than number in JSON and MongoDB, so renaming a
        /// PaymentStatuses member stops existing records from reading back.
        /// </summary>
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public PaymentStatuses PaymentStatus { get; set; }
        /// <summary>
        /// Both nested objects start non-null, so callers can set their fields on a new
        /// subscription without creating them first.
        /// </summary>
        public SubscriptionPlan Plan { get; set; } = new SubscriptionPlan();
        public RazorpayPaymentData PaymentData { get; set; } = new RazorpayPaymentData();
    }

    public class RazorpayPaymentData
    {
        public string OrderId { get; set; }
        public string PaymentId { get; set; }
        public string Signature { get; set; }
        public decimal PaymentAmount { get; set; }
    }
}
