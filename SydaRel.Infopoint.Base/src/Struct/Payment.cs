/*
 * Defines the payment record that links a customer's visit to the business branch being paid. It
 * also defines the per-attempt payment entries, per-transfer payout entries and saved
 * payment-method entries it carries, plus a settings holder. The constructor copies payer and
 * payee details from the business, customer, pass and visit, then calls SetVisit to copy the
 * visit's amounts and derive the business share. Captured, Settled and the amount totals are
 * recomputed from the Payments and Payouts lists on every read, so those lists decide the payment
 * state.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Struct
{
    public class OTPProvider
    {
        public string Provider { get; set; }

        public bool Enabled { get; set; }

        public string AccountSID { get; set; }

        public string AuthToken { get; set; }

        public string FromMobileNumber { get; set; }

        public string CountryCode { get; set; }

        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// Unknown stored fields are ignored when reading from MongoDB. For SQLite, FeeMethod and the
    /// two lists are serialized into text columns through their Local companion strings.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Payment : StorageBase
    {
        public string RequestUserId { get; set; }

        public decimal Spend { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        public decimal Tip { get; set; }

        public decimal Points { get; set; }

        public string Currency { get; set; }

        public bool Cash { get; set; }

        public bool Upi { get; set; }

        /// <summary>
        /// SQLiteNetExtensions writes FeeMethod into the FeeMethodLocal text column; that companion
        /// is excluded from MongoDB and Azure Table storage, so it exists only for SQLite.
        /// </summary>
        [TextBlob("FeeMethodLocal")]
        public FeeMethod FeeMethod { get; set; }

        [BsonIgnore]
        [IgnoreProperty]
        public string FeeMethodLocal { get; set; }

        public decimal Fees { get; set; }

        public bool FeesPaidByCustomer { get; set; }

        public string PaidByCustomerId { get; set; }

        public string PaidByCustomerPassId { get; set; }

        public string PaidByCustomerName { get; set; }

        public string PaidByCustomerEmailId { get; set; }

        public string PaidByCustomerMobile { get; set; }

        public string PaidByCustomerVisitId { get; set; }

        public List<CustomerVisit> PaidByVisits { get; set; }

        /// <summary>
        /// Copied from the visit's PaymentAmount in SetVisit; Captured compares the captured total
        /// against it.
        /// </summary>
        public decimal PaidByCustomerAmount { get; set; }

        public string PayToBusinessCompanyName { get; set; }

        public string PayToBusinessBranchId { get; set; }

        public string PayToBusinessBranchName { get; set; }

        public string PayToBusinessContactName { get; set; }

        public string PayToBusinessContactPhone { get; set; }

        public string PayToBusinessEmailId { get; set; }

        public string PayToBusinessInvoiceNumber { get; set; }

        public string PayToBusinessPayoutCode { get; set; }

        public decimal PayToBusinessAmount { get; set; }

        public bool ForceSettle { get; set; }

        /// <summary>
        /// Text companions for Payments and Payouts used by the SQLite TextBlob mapping, excluded
        /// from MongoDB and Azure Table storage.
        /// </summary>
        [BsonIgnore]
        [IgnoreProperty]
        public string PaymentsLocal { get; set; }

        [BsonIgnore]
        [IgnoreProperty]
        public string PayoutsLocal { get; set; }

        /// <summary>
        /// Both lists start empty, so the computed totals read zero on a fresh instance.
        /// </summary>
        [TextBlob("PaymentsLocal")]
        public List<PaymentInfo> Payments { get; set; } = new List<PaymentInfo>();

        [TextBlob("PayoutsLocal")]
        public List<PayoutInfo> Payouts { get; set; } = new List<PayoutInfo>();

        private bool _isPaymentCaptured;
        /// <summary>
        /// Read as PaidByCustomerAmount &lt;= 0 || (captured != 0 &amp;&amp; round(captured, 2)
        /// &gt;= round(owed, 2)), since &amp;&amp; binds tighter than ||. Example: owed 100.004
        /// with captured entries of 60 and 40 sums to 100, which meets round(100.004, 2) = 100.00,
        /// so true; with only the 60 entry captured it is false. Each read overwrites the backing
        /// field, so an assigned value is not what later reads return.
        /// </summary>
        public bool Captured
        {
            get
            {
                var _capturedAmount = Payments.Where(c => c.Captured).Sum(c => c.CapturedAmount);

                _isPaymentCaptured = PaidByCustomerAmount <= 0 || _capturedAmount != 0 && Math.Round(_capturedAmount, 2) >= Math.Round(PaidByCustomerAmount, 2);

                return _isPaymentCaptured;
            }
            set
            {
                _isPaymentCaptured = value;
            }
        }

        public bool? FeeSettled { get; set; }

        public decimal? FeeSettledAmount { get; set; }

        private bool _isPayoutSettled;
        /// <summary>
        /// Same rule applied to payouts flagged Settled, with the shortcut taken only when
        /// PayToBusinessAmount equals zero. Example: owed 116.12 with settled payouts of 100 and
        /// 16.12 gives true; if the 16.12 payout is not flagged Settled the sum is 100 and the
        /// result is false.
        /// </summary>
        public bool Settled
        {
            get
            {
                var _settledAmount = Payouts.Where(c => c.Settled).Sum(c => c.SettledAmount);

                _isPayoutSettled = PayToBusinessAmount == 0 || _settledAmount != 0 && Math.Round(_settledAmount, 2) >= Math.Round(PayToBusinessAmount, 2);

                return _isPayoutSettled;
            }
            set
            {
                _isPayoutSettled = value;
            }
        }

        private decimal _settledAmount;
        /// <summary>
        /// Recomputed on each read from payouts flagged Settled; like CapturedAmount below, an
        /// assigned value is replaced at the next read.
        /// </summary>
        public decimal SettledAmount
        {
            get
            {
                _settledAmount = Payouts.Where(c => c.Settled).Sum(c => c.SettledAmount);

                return _settledAmount;
            }
            set
            {
                _settledAmount = value;
            }
        }

        private decimal _capturedAmount;
        public decimal CapturedAmount
        {
            get
            {
                _capturedAmount = Payments.Where(c => c.Captured).Sum(c => c.CapturedAmount);

                return _capturedAmount;
            }
            set
            {
                _capturedAmount = value;
            }
        }

        private decimal _cashAmount;
        /// <summary>
        /// Sums CapturedAmount over entries flagged Cash without checking their Captured flag.
        /// </summary>
        public decimal CashAmount
        {
            get
            {
                _cashAmount = Payments.Where(c => c.Cash).Sum(c => c.CapturedAmount);

                return _cashAmount;
            }
            set
            {
                _cashAmount = value;
            }
        }

        private decimal _refundAmount;
        /// <summary>
        /// Sums RefundAmount over every entry regardless of its Refunded flag; entries never
        /// refunded add zero.
        /// </summary>
        public decimal RefundAmount
        {
            get
            {
                _refundAmount = Payments.Sum(c => c.RefundAmount);

                return _refundAmount;
            }
            set
            {
                _refundAmount = value;
            }
        }

        /// <summary>
        /// Leaves both amounts at zero, so Captured and Settled both read true until those amounts
        /// are set.
        /// </summary>
        public Payment()
        {

        }

        /// <summary>
        /// The branch is found by the visit's BranchId and the Id comes from PlatformHelper.GetId
        /// applied to the pass Id. The requesting user is recorded both as LastModifiedUser and as
        /// RequestUserId.
        /// </summary>
        public Payment(BusinessEntity businessEntity, Customer customer, CustomerPass customerPass, CustomerVisit visit, string requestUserId)
        {
            var branchLocation = businessEntity.GetBranch(visit.BranchId);

            BusinessId = businessEntity.Id;
            Currency = businessEntity.Currency;
            Id = PlatformHelper.GetId<Payment>(customerPass.Id);
            LastModifiedUser = requestUserId;

            // For a business customer, a non-null receipt name, email or mobile on the visit
            // replaces the profile value; ?? replaces only null, so an empty receipt string is
            // kept. The country code always comes from the customer, so code "+1" and receipt
            // number "5550100" give "+15550100".
            if (!customer.IsBusiness)
            {
                PaidByCustomerName = customer.UserName;
                PaidByCustomerEmailId = customer.EmailId;
                PaidByCustomerMobile = customer.CountryCode + customer.MobileNumber;
            }
            else
            {
                PaidByCustomerName = visit.ReceiptCustomerName ?? customer.UserName;
                PaidByCustomerEmailId = visit.ReceiptEmailId ?? customer.EmailId;
                PaidByCustomerMobile = customer.CountryCode + (visit.ReceiptMobileNumber ?? customer.MobileNumber);
            }

            PaidByCustomerId = customer.Id;
            PaidByCustomerPassId = customerPass.Id;

            PayToBusinessBranchId = branchLocation.BranchId;
            PayToBusinessBranchName = branchLocation.BranchName;
            PayToBusinessCompanyName = businessEntity.CompanyName;
            PayToBusinessContactName = branchLocation.ContactName;
            PayToBusinessContactPhone = branchLocation.CountryCode + branchLocation.ContactPhoneNumber;
            PayToBusinessEmailId = branchLocation.ContactEmailId;

            RequestUserId = requestUserId;

            // SetVisit writes none of the fields set above, so it can also be called on its own to
            // refresh amounts from a visit without disturbing payer or payee details.
            SetVisit(visit);
        }

        /// <summary>
        /// The business share is the payment amount minus fees, deducted whether or not IncludeFees
        /// is set. Example: PaymentAmount 118.50 and Fees 2.375 give 116.125, which Math.Round on a
        /// decimal rounds to even, giving 116.12.
        /// </summary>
        public void SetVisit(CustomerVisit visit)
        {
            Discount = visit.Discount;
            Points = visit.PointsValue;
            FeeMethod = visit.FeeMethod;
            Fees = visit.Fees;
            FeesPaidByCustomer = visit.IncludeFees;
            PaidByCustomerAmount = visit.PaymentAmount;
            PaidByCustomerVisitId = visit.Id;
            PayToBusinessAmount = Math.Round(visit.PaymentAmount - visit.Fees, 2);
            PayToBusinessInvoiceNumber = visit.InvoiceNumber;
            Spend = visit.Spend;
            Tax = visit.Tax;
            Tip = visit.Tip;
        }
    }

    /// <summary>
    /// The Payment totals read only Captured, Cash, CapturedAmount and RefundAmount from these
    /// entries.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class PaymentInfo
    {
        public bool Cash { get; set; }

        public string ReceiptId { get; set; }

        public string ReceiptUrl { get; set; }

        public string OrderId { get; set; }

        public decimal OrderAmount { get; set; }

        public string PaymentId { get; set; }

        public string PaymentMethod { get; set; }

        public string PaymentNetwork { get; set; }

        public string PaymentFunding { get; set; }

        public string PaymentLast4 { get; set; }

        public string PaymentType { get; set; }

        public string Signature { get; set; }

        public bool Captured { get; set; }
        
        public decimal CapturedAmount { get; set; }

        public string CapturedUser { get; set; }

        public string CapturedUsername { get; set; }

        public DateTime CapturedDT { get; set; }

        public bool Refunded { get; set; }
        
        public decimal RefundAmount { get; set; }
        
        public DateTime RefundDT { get; set; }
        
        public string RefundReason { get; set; }
        
        public string RefundStatus { get; set; }
        
        public string RefundUser { get; set; }
        
        public string RefundUsername { get; set; }

        public bool Failed { get; set; }

        public string FailureCode { get; set; }

        public string FailureMessage { get; set; }

        public DateTime FailedDT { get; set; }
    }

    /// <summary>
    /// Payment.Settled and SettledAmount read only Settled and SettledAmount here, so PayoutAmount,
    /// fees and status do not enter those totals.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class PayoutInfo
    {
        public long PayoutAmount { get; set; }

        public string PayoutAccountId { get; set; }

        public string PayoutBatchId { get; set; }

        public string PayoutId { get; set; }

        public string PayoutIFSC { get; set; }

        public string PayoutUTR { get; set; }

        public string PayoutBankName { get; set; }

        public string PayoutBankAccountNumber { get; set; }

        /// <summary>
        /// Written as the enum member name in JSON and as a string in MongoDB, so renaming a member
        /// changes how stored values match.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        public PaymentMethodTypes PayoutAccountType { get; set; }

        public string PayoutMode { get; set; }

        public decimal PayoutFees { get; set; }

        public decimal PayoutTax { get; set; }

        public string PayoutPurpose { get; set; }

        public string PayoutFailureReason { get; set; }

        public string PayoutStatus { get; set; }

        public bool Settled { get; set; }

        public decimal SettledAmount { get; set; }

        public string SettledUser { get; set; }

        public string SettledUsername { get; set; }

        public DateTime SettledDT { get; set; }

        public bool Refunded { get; set; }

        public decimal RefundAmount { get; set; }

        public string RefundReason { get; set; }

        public string RefundUser { get; set; }

        public string RefundUsername { get; set; }

        public DateTime RefundDT { get; set; }

        public bool Failed { get; set; }

        public string FailureCode { get; set; }

        public string FailureMessage { get; set; }

        public DateTime FailedDT { get; set; }

        public string WarningMessage { get; set; }

        public string PayoutType { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class PaymentMethod
    {
        public string Name { get; set; }

        public string EmailId { get; set; }

        public string Address { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string County { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string Locality { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        public PaymentMethodTypes Type { get; set; }

        public string IntentId { get; set; }

        public string MethodId { get; set; }

        public string MethodName { get; set; }

        public string Network { get; set; }

        public string Funding { get; set; }

        public string Last4 { get; set; }

        public long ExpMonth { get; set; }

        public long ExpYear { get; set; }

        public bool Default { get; set; }
    }
}
