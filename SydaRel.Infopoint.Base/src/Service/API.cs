/*
 * Plain request and response bodies, mostly as Request/Response pairs, covering payments, payouts,
 * products, reports, reservations, messaging, subscriptions, uploads, user profiles and wallet
 * payments. The classes hold no logic. They carry identifiers such as BusinessId, BranchId,
 * VisitId and CustomerId alongside domain objects from the Struct namespaces. No property has a
 * JsonProperty attribute, so serialized keys follow the property names and the serializer settings
 * in use. A value set in an initializer is what a property holds when nothing assigns it; DateTime
 * properties without one stay DateTime.MinValue, and lists without one stay null.
 */
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Base.Struct.RazorPay;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using MongoDB.Bson;

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Returns a payment API key and a secret together with the Customer record they belong to.
    /// </summary>
    public class PaymentIntentResponse
    {
        public string PaymentApiKey { get; set; }
        public string Secret { get; set; }
        public Customer Customer { get; set; }
    }

    /// <summary>
    /// One request type covers several actions on a customer's payment method; Delete, Default and
    /// AutoPay all start false, so a sender sets only the flags it wants.
    /// </summary>
    public class PaymentMethodRequest
    {
        public string CustomerId { get; set; }
        public PaymentMethod Method { get; set; }
        public bool Delete { get; set; } = false;
        public bool Default { get; set; } = false;
        public bool AutoPay { get; set; } = false;
    }

    public class PaymentMethodResponse
    {
        public bool Success { get; set; }
        public Customer Customer { get; set; }
    }

    /// <summary>
    /// Money fields are decimal, so amounts like 0.10 stay exact. Tip and Amount start at 0, so
    /// leaving either out means zero. PointsEarnRatio has no initializer but is also 0 by language
    /// rule.
    /// </summary>
    public class PaymentRefundRequest
    {
        public decimal Tip { get; set; } = 0;
        public decimal Amount { get; set; } = 0;
        public decimal PointsEarnRatio { get; set; }
        public List<ServiceItem> ServiceItems { get; set; }
        public string BusinessId { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public string VisitId { get; set; }
        public string Reason { get; set; }
    }

    public class PaymentRefundResponse
    {
        public CustomerVisit Visit { get; set; }
        public Payment Payment { get; set; }
    }

    /// <summary>
    /// VisitIds has no initializer, so it is null rather than empty when not supplied, and a reader
    /// must check for null before iterating.
    /// </summary>
    public class PayoutRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public List<string> VisitIds { get; set; }
    }

    public class PayoutResponse
    {
        public List<Payment> Payments { get; set; }
    }

    public class PayoutSetupRequest
    {
        public List<PayoutSettings> Payouts { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
    }

    /// <summary>
    /// Error and Business are independent slots; nothing in the type requires exactly one of them
    /// to be filled.
    /// </summary>
    public class PayoutSetupResponse
    {
        public string Error { get; set; }
        public BusinessEntity Business { get; set; }
    }

    /// <summary>
    /// NewProduct and Delete both default to false, and the type itself does not stop both from
    /// being set together.
    /// </summary>
    public class ProductRequest
    {
        public string BusinessId { get; set; }
        public string CampaignId { get; set; }
        public string Type { get; set; }
        public Product Product { get; set; }
        public bool NewProduct { get; set; } = false;
        public bool Delete { get; set; } = false;
    }

    public class ProductResponse
    {
        public List<Product> Products { get; set; }
    }

    /// <summary>
    /// StartDate, EndDate and LocalDate have no initializers, so any left unset reads
    /// DateTime.MinValue; IsAdmin and IsSendEmail default to false.
    /// </summary>
    public class ProfitandLossRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAdmin { get; set; } = false;
        public string EmailId { get; set; }
        public string CompanyName { get; set; }
        public bool IsSendEmail { get; set; } = false;
        public string Token { get; set; }
        public DateTime LocalDate { get; set; }
        public UserProfile UserProfile { get; set; }
    }

    /// <summary>
    /// IsEmail and EmailSent are separate flags, both false unless set, next to the report body in
    /// WebContent.
    /// </summary>
    public class ProfitandLossResponse
    {
        public string WebContent { get; set; }
        public bool IsEmail { get; set; }
        public bool EmailSent { get; set; }
    }

    /// <summary>
    /// Combines device details, a Secret, a ProfileImage string and a ReferenceCode with the user
    /// and business records, so they travel in one registration body.
    /// </summary>
    public class RegisterBusinessRequest
    {
        public string DevicePlatform { get; set; }
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }
        public string Model { get; set; }
        public string Manufacturer { get; set; }
        public string Secret { get; set; }
        public string ProfileImage { get; set; }
        public UserProfile User { get; set; }
        public BusinessEntity Business { get; set; }
        public string ReferenceCode { get; set; }
    }

    /// <summary>
    /// BusinessInitiated, Change, Delete and GetReservations have no initializers and so start
    /// false. ReservationDate is a string, while Reservation, SelectedLocalDT, StartDT and EndDT
    /// are DateTime values that read DateTime.MinValue when unset.
    /// </summary>
    public class ReservationRequest
    {
        public bool BusinessInitiated { get; set; }
        public bool Change { get; set; }
        public bool Delete { get; set; }
        public bool GetReservations { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CustomerId { get; set; }
        public string PassId { get; set; }
        public string VisitId { get; set; }
        public string ForUserId { get; set; }
        public string ReservationDate { get; set; }
        public DateTime Reservation { get; set; }
        public List<ServiceItem> ServiceItems { get; set; }
        public UserProfile SelectedStaff { get; set; }
        public DateTime SelectedLocalDT { get; set; }
        public DateTime StartDT { get; set; }
        public DateTime EndDT { get; set; }
    }

    /// <summary>
    /// Nests a full ReservationsResponse, so one reply can carry the business, stats, pass and
    /// check-ins along with the reservation data.
    /// </summary>
    public class ReservationResponse
    {
        public BusinessEntity BusinessEntity { get; set; }
        public BranchStats Stats { get; set; }
        public CustomerPass Pass { get; set; }
        public List<CustomerPass> CheckIns { get; set; }
        public ReservationsResponse ReservationsResponse { get; set; }
    }

    public class ReservationSlotsRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CustomerId { get; set; }
        public string ForUserId { get; set; }
        public DateTime SelectedLocalDT { get; set; }
        /// <summary>
        /// Both id lists start empty rather than null, so a caller can Add to them directly. A JSON
        /// body that omits the key leaves an empty list, but an explicit null in the JSON still
        /// replaces it with null.
        /// </summary>
        public List<string> ServiceItemIds { get; set; } = new List<string>();
        public List<string> ServiceStaffIds { get; set; } = new List<string>();
    }

    public class ReservationSlotsResponse
    {
        /// <summary>
        /// SelectedTime starts at DateTime.MinValue, so comparing against MinValue tells whether a
        /// time was set.
        /// </summary>
        public DateTime SelectedTime { get; set; } = DateTime.MinValue;
        public List<DateTime> Times { get; set; }
    }

    /// <summary>
    /// The four Get flags default to false and are independent of each other, so a request can set
    /// any combination of them.
    /// </summary>
    public class ReservationsRequest
    {
        public bool GetProducts { get; set; }
        public bool GetPaymentIntent { get; set; }
        public bool GetReservations { get; set; }
        public bool GetAvailableTimeSlots { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CustomerId { get; set; }
        public string ForUserId { get; set; }
        public DateTime SelectedLocalDT { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public class ReservationsResponse
    {
        /// <summary>
        /// Times starts as an empty dictionary. DateTime keys compare by ticks only, so the same
        /// clock time with a different DateTimeKind counts as the same key. Writing through the
        /// indexer overwrites an existing slot, while Add throws on a duplicate.
        /// </summary>
        public Dictionary<DateTime, bool> Times { get; set; } = new Dictionary<DateTime, bool>();
        public DateTime ServiceStartTime { get; set; }
        public DateTime ServiceEndTime { get; set; }
        /// <summary>
        /// ReservationMaxDays, ReservationTimeInterval and ReservationCountPerSlot are ints with no
        /// initializer, so they read 0 when not filled.
        /// </summary>
        public int ReservationMaxDays { get; set; }
        public int ReservationTimeInterval { get; set; }
        public int ReservationCountPerSlot { get; set; }
        public Customer Customer { get; set; }
        public PaymentIntentResponse PaymentIntent { get; set; }
        public List<Product> Products { get; set; }
        public List<Reservation> Reservations { get; set; }
    }

    /// <summary>
    /// IsDetailed defaults to false and IsAdmin also starts false; VisitIds and EmailIds are null
    /// unless supplied.
    /// </summary>
    public class SendEmailRequest
    {
        public string BusinessId { get; set; }
        public string CompanyName { get; set; }
        public string CustomerName { get; set; }
        public string ServiceUrl { get; set; }
        public string Address { get; set; }
        public List<string> VisitIds { get; set; }
        public List<string> EmailIds { get; set; }
        public bool IsDetailed { get; set; } = false;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string BranchId { get; set; }
        public bool IsAdmin { get; set; }
    }

    public class SendEmailResponse
    {
        public bool Success { get; set; }
    }

    /// <summary>
    /// Numbers in MobileNumbers are strings, with CountryCode carried as a separate field;
    /// SendInvoice defaults to false independently of InvoiceNumber.
    /// </summary>
    public class SendSMSRequest
    {
        public string BusinessId { get; set; }
        public string CompanyName { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string VisitId { get; set; }
        public string CountryCode { get; set; }
        public string ServiceUrl { get; set; }
        public string Address { get; set; }
        public bool SendInvoice { get; set; } = false;
        public string InvoiceNumber { get; set; }
        public List<string> MobileNumbers { get; set; }
    }

    public class SendSMSResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Holds only a date range; both ends read DateTime.MinValue when unset.
    /// </summary>
    public class ServiceReminderRequest
    {
        public DateTime FromDate {get;set;}
        public DateTime ToDate {get;set;}
    }
    
    public class ServiceReminderResponse
    {
        public List<CustomerVisit> CustomerVisitsList { get; set; }
    }
    
    public class StaffReportRequest
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string StaffId { get; set; }
        public string Token { get; set; }
    }

    public class SubscriptionInitiateRequest
    {
        public string OrderId { get; set; }
        public string BusinessId { get; set; }
        public string CustomerId { get; set; }
        /// <summary>
        /// Plan is allocated up front, so a fresh request has a non-null Plan and a sender can set
        /// its members without creating it first.
        /// </summary>
        public SubscriptionPlan Plan { get; set; } = new SubscriptionPlan();
    }
    public class SubscriptionInitiateResponse
    {
        public ContactResponse Response { get; set; }
        public string PaymentAccessKey { get; set; }
        /// <summary>
        /// TransactionValue is decimal, matching the other money fields.
        /// </summary>
        public decimal TransactionValue { get; set; }
    }
    public class SubscriptionPaymentSaveRequest
    {
        public string BusinessId { get; set; }
        public string CustomerId { get; set; }
        /// <summary>
        /// The Razorpay payment data travels together with the paid amount, the payment time and
        /// the subscription plan it pays for.
        /// </summary>
        public RazorpayPaymentData PaymentData { get; set; }
        public DateTime PaymentDT { get; set; }
        public decimal PaidAmount { get; set; }
        public SubscriptionPlan Subscription { get; set; } = new SubscriptionPlan();
    }
    public class SubscriptionPaymentSaveResponse
    {
        /// <summary>
        /// Both members are allocated on construction, so a response built without assigning them
        /// still has non-null Subscription and Business objects.
        /// </summary>
        public CustomerSubscription Subscription { get; set; } = new CustomerSubscription();
        public BusinessEntity Business { get; set; } = new BusinessEntity();
    }
    /// <summary>
    /// Sends an Id with a public key and a string naming that key's type; TokenResponse returns a
    /// single token string.
    /// </summary>
    public class TokenRequest
    {
        public string Id { get; set; }
        public string PublicKey { get; set; }
        public string PublicKeyType { get; set; }
    }

    public class TokenResponse
    {
        public string Token { get; set; }
    }

    public class UpdateBusinessConfigRequest
    {
        public string BusinessId { get; set; }
        public List<FeeMethod> Fees { get; set; }
        public bool Live { get; set; }
        public bool Locked { get; set; }
        public bool Loyalty { get; set; }
        public DateTime TrialEndDate { get; set; }
        public DateTime SubscriptionStartDate { get; set; }
        public DateTime SubscriptionEndDate { get; set; }
        public List<AppModule> AppModules { get; set; }
        /// <summary>
        /// An enum property with no initializer holds the value 0 of its enum type when unset, and
        /// MaximumBranchesAllowed likewise reads 0.
        /// </summary>
        public AppAdminUpdateTypes AppAdminUpdateType { get; set; }
        public int MaximumBranchesAllowed { get; set; }
    }

    public class UpdateVisitOnOfferAppliedRequest
    {
        public string VisitId { get; set; }
        public string BranchId { get; set; }
        public string CustomerTierLevel { get; set; }
        /// <summary>
        /// PointsRedemption is a single Discount while Comps and Offers are lists, so one
        /// redemption and any number of comps and offers can be sent for a visit.
        /// </summary>
        public Discount PointsRedemption { get; set; }
        public List<Discount> Comps { get; set; }
        public List<Discount> Offers { get; set; }
        public List<ServiceItem> ServiceItems { get; set; }
    }

    public class UpdateVisitStatusRequest
    {
        public string BusinessId { get; set; }
        public string VisitId { get; set; }
        /// <summary>
        /// VisitStatus is a free string rather than an enum. KmDrivenOut reads 0 when unset, and
        /// SendNotification defaults to false.
        /// </summary>
        public string VisitStatus { get; set; }
        public int KmDrivenOut { get; set; }
        public bool SendNotification { get; set; } = false;
    }

    public class UPISetupRequest
    {
        public string BusinessId { get; set; }
        public string UPIPayeeName { get; set; }
        public string UPIId { get; set; }
        public string BranchId { get; set; }
    }

    public class UploadDocumentsRequest
    {
        /// <summary>
        /// The document image travels as a string in DocumentImageData rather than as a file
        /// upload.
        /// </summary>
        public string DocumentImageData { get; set; }
        public bool IsRegistraion { get; set; }
        public string VehicleNumber { get; set; }
    }

    public class UploadDocumentsResponse
    {
        public string DocumentImageUrl { get; set; }

    }
        /// <summary>
        /// ImageData is sent as a string tied to VisitId. UploadPhotoResponse returns the stored
        /// image's URL, and DeletePhotoRequest later names the image by that same URL.
        /// </summary>
        public class UploadPhotoRequest
    {
        public string VisitId { get; set; }
        public string ImageData { get; set; }
    }

    public class UploadPhotoResponse
    {
        public string ImageUrl { get; set; }
    }

    public class  DeletePhotoRequest
    {
        public string ImageUrl { get; set; }
    }

    public class DeletePhotoResponse
    {
        public bool IsDeleted { get; set; }
    }

    public class UserProfileRequest
    {
        public string UserId { get; set; }
        public string BusinessId { get; set; }
        public UserProfile User { get; set; }
        public string ProfileImage { get; set; }
        /// <summary>
        /// NewUser defaults to false, so a request must set it explicitly for the new-user case.
        /// </summary>
        public bool NewUser { get; set; } = false;
    }

    public class UserProfileResponse
    {
        public List<UserProfile> Users { get; set; }
        public bool Success { get; set; }
    }

    public class ValidateRegistrationRequest
    {
        /// <summary>
        /// GSTIN is a boolean flag, not the number itself; the identifier goes in RegistrationId.
        /// </summary>
        public bool GSTIN { get; set; }
        public string RegistrationId { get; set; }
    }

    public class ValidateRegistrationResponse
    {
        /// <summary>
        /// Valid starts false, so a response that is never marked valid reads as invalid.
        /// </summary>
        public bool Valid { get; set; } = false;
        public string CompanyName { get; set; }
        public string Website { get; set; }
        public string LogoUrl { get; set; }
        public BusinessCategories Category { get; set; }
        public string Message { get; set; }
        public string MessageId { get; set; }
    }

    public class VehicleInsuranceSearchRequest
    {
        public DateTime InsuranceExpStartDate { get; set; }
        public DateTime InsuranceExpEndDate { get; set; }
    }

    public class VehicleInsuranceSearchResponse
    {
        public List<CustomerPass> CustomerPassList { get; set; }
    }

    public class VisitsDataRequest
    {
        public string BranchId { get; set; }
        public DateTime StartDT { get; set; }
        public DateTime EndDT { get; set; }
    }

    public class VisitsDataResponse
    {
        /// <summary>
        /// Visits starts as an empty list, so a response with no matches returns an empty list
        /// rather than null.
        /// </summary>
        public List<CustomerVisit> Visits { get; set; } = new List<CustomerVisit>();
    }

    public class WalletPayRequest
    {
        /// <summary>
        /// CurrentDT is set to DateTime.UtcNow when the object is constructed. A deserialized
        /// request that lacks the field therefore gets the receiving side's construction time, of
        /// kind Utc, not the sender's clock.
        /// </summary>
        public DateTime CurrentDT { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// The flags default to false and Tip, Paid and PaymentTotal default to 0, all decimal for
        /// exact currency arithmetic.
        /// </summary>
        public bool TaxFree { get; set; } = false;
        public bool IncludeFees { get; set; } = false;
        public bool AcceptPayLater { get; set; } = false;
        public decimal Tip { get; set; } = 0;
        public decimal Paid { get; set; } = 0;
        public decimal PaymentTotal { get; set; } = 0;
        public string BookingRef { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CustomerId { get; set; }
        public string MessagingId { get; set; }
        public string UserId { get; set; }
        public string Username { get; set; }
        public string SidecarId { get; set; }
        public string TerminalId { get; set; }
        public string Request { get; set; }
        public string Country { get; set; }
        public string Currency { get; set; }
        public string Comments { get; set; }
        public FeeMethod FeeMethod { get; set; }
        public CustomerPass Pass { get; set; }
        public CustomerVisit Visit { get; set; }
        public Discount PointsRedemption { get; set; }
        public List<Discount> Comps { get; set; }
        public List<Discount> Offers { get; set; }
        public List<ServiceItem> ServiceItems { get; set; }
    }
}
