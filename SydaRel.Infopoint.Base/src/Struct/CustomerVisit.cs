/*
 * Records one customer visit, reservation or job at a branch: who checked it in and out, what was
 * served, the money breakdown by payment mode, refunds, payouts, pay-later card data, receipt and
 * shipping details, and vehicle and location information. Each nested object or list is paired
 * with a string property whose name ends in Local. SQLite persists the object as serialized text
 * in that string, while Azure Table and MongoDB ignore the string. GetReservationStatus derives a
 * status from the reservation, confirmation, cancellation and check-in/out timestamps, separately
 * from the stored ReservationStatus.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using SQLiteNetExtensions.Attributes;
using Microsoft.WindowsAzure.Storage.Table;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class CustomerVisit : StorageBase
    {
        /// <summary>
        /// VisitType and the other enum properties in this class are written by name in JSON and
        /// MongoDB, so existing records depend on the member names staying the same.
        /// </summary>
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public VisitType VisitType { get; set; }         //vty


        public string CustomerId { get; set; }           //cus   
        public string CustomerKey { get; set; }          //ciq

        public string CustomerName { get; set; }         //ncs
        public string CustomerEmailId { get; set; }
        public string CustomerCountryCode { get; set; }  //ccs
        
        public string CustomerMobileNumber { get; set; } //mcs

        public string CustomerTaxId { get; set; }        //tcs

        public string BranchId { get; set; }   //vbi

        /// <summary>
        /// CheckIn, CheckOut, VoidedDT and the other DateTime fields here use DateTime.MinValue to
        /// mean the event has not happened, and GetReservationStatus relies on this for CheckOut
        /// and the reservation timestamps.
        /// </summary>
        public DateTime CheckIn { get; set; }  //vci
        public string CheckInCode { get; set; }   //vcc
        public string CheckInUser { get; set; }     //vcu
        public string CheckInUsername { get; set; } //vcs

        public DateTime CheckOut { get; set; }  //vco
        public string CheckOutUser { get; set; }    //vou
        public string CheckOutUsername { get; set; } //vos
        public string CheckOutTerminalId { get; set; } //vod
        
        public DateTime VoidedDT { get; set; }  //vvd
        public string VoidedUser { get; set; }       //vvu
        public string VoidedUsername { get; set; }  //vvs

        public string BookingRef { get; set; }
        /// <summary>
        /// ServiceTime and ServiceQty are decimals, so fractional durations and quantities can be
        /// stored.
        /// </summary>
        public decimal ServiceTime { get; set; }
        public decimal ServiceQty { get; set; }
        public string ServiceType { get; set; }              //vsd
       
        public string ServiceDesc { get; set; }              //vsc

        public decimal Cost { get; set; }                              //vcs

        public decimal Spend { get; set; }                             //vsn
        public decimal Discount { get; set; }                          //vsd
        public decimal Tax { get; set; }
        public decimal Tip { get; set; }
        public decimal Fees { get; set; }         
        public decimal BasePoints { get; set; }                        //vpb
        public decimal BonusPoints { get; set; }                       //vpp
        public decimal PointsRedeemed { get; set; }                    //vpr
        public decimal PointsValue { get; set; }                       //vpv
        public DateTime PointsExpiry { get; set; }                     //vpy
        
        public bool IncludeFees { get; set; }
        
        public bool IsBusiness { get; set; }

        //payment
        public bool Paid { get; set; }                                 //vpa
        
        /// <summary>
        /// PaymentAmount, PaidAmount and RefundAmount are independent fields, and no balance is
        /// computed from them in this class.
        /// </summary>
        public DateTime PaidDT { get; set; }                           //vpd
        public decimal PaymentAmount { get; set; }                     //vpt
        public decimal PaidAmount { get; set; }                        //vpc
        public decimal RefundAmount { get; set; }                      //vrm
        public string RefundReason { get; set; }                       //vrs
        public string RefundUser { get; set; }                         //vru
        public string RefundUsername { get; set; }                     //vrs
        
        //Payment modes
        public decimal UpiPayment { get; set; }
        /// <summary>
        /// Cash, card, UPI and net banking amounts are held separately, and nothing in this class
        /// checks that they add up to PaidAmount.
        /// </summary>
        public decimal CashPayment { get; set; }
        public decimal CardPayment { get; set; }
        public decimal NetBankingPayment { get; set; }
        public string CardNetwork { get; set; }
        public string CardLast4 { get; set; }
        public string PaymentId { get; set; }
        public string PaymentDesc { get; set; }
        public string PaymentReceiptUrl { get; set; }
        public string InvoiceNumber { get; set; }
        public string JobcardNumber { get; set; }
        public string PayoutId { get; set; }
        public DateTime PayoutDT { get; set; }
        public decimal PayoutAmount { get; set; }
        
        public decimal ReimbursedAmount { get; set; }                   //vyr
        public bool TaxFree { get; set; }                               //vtf
        public string Comments { get; set; }                        //vcm

        //Customer Receipt Information
        public string ReceiptEmailId { get; set; } //rex
        public string ReceiptMobileNumber { get; set; }//rmx
        public string ReceiptCustomerName { get; set; }//rn
        public string ReceiptAddress { get; set; } //ra

        //PayLater Information
        public bool PayLaterFinalize { get; set; }                      //vfl
        public string PayLaterAuthId { get; set; }                      //vau
        public string PayLaterSourceId { get; set; }                    //vsi
        public string PayLaterChargeId { get; set; }                    //vci
        public string PayLaterStatus { get; set; }                      //vst
        public string NameOnCard { get; set; }                          //vnc
        public string PaymentReceivedBy { get; set; }

        //FeeMethod Local
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string FeeMethodLocal { get; set; }

        /// <summary>
        /// FeeMethod has no initializer, so it is null on a new visit until assigned; SQLite stores
        /// it as text in FeeMethodLocal.
        /// </summary>
        [TextBlob("FeeMethodLocal")]
        public FeeMethod FeeMethod { get; set; }

        //Service Items Local
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string ServiceItemsLocal { get; set; }

        /// <summary>
        /// ServiceItems, Offers and Comps start as empty lists. Offers and Comps both hold Discount
        /// entries but are separate lists, each with its own text column.
        /// </summary>
        [TextBlob("ServiceItemsLocal")]
        public List<ServiceItem> ServiceItems { get; set; } = new List<ServiceItem>();

        //Offers Local
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string OffersLocal { get; set; }

        [TextBlob("OffersLocal")]
        public List<Discount> Offers { get; set; } = new List<Discount>();

        //Comps Local
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string CompsLocal { get; set; }

        [TextBlob("CompsLocal")]
        public List<Discount> Comps { get; set; } = new List<Discount>();

        public DateTime ReservationDT { get; set; }
        public DateTime ReservationCanceledDT { get; set; }
        public DateTime ReservationConfirmationDT { get; set; }
        public DateTime ReservationConfirmationRequestDT { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public ReservationStatuses ReservationStatus { get; set; }
        public string ReservationCode { get; set; }
        public string ReservationByUserId { get; set; }             //rbu
        public string ReservationByUsername { get; set; }           //rbs
        public string ReservationForUserId { get; set; }            //rfu
        public string ReservationForUsername { get; set; }          //rfs
        public bool ExternalReservation { get; set; }               //rei
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public VisitSource Source { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Checks run in a fixed order and the first match wins. A cancel timestamp gives Canceled,
        /// no reservation gives None, and a check-out or a reservation whose local date is before
        /// today gives Closed. A reservation on the check-in date gives CheckedIn, a confirmation
        /// request without a confirmation gives Pending, and anything else is Active. A reservation
        /// for tomorrow with a request sent and no reply is Pending, and becomes Active once
        /// ReservationConfirmationDT is set. The method reads DateTime.Now, so its result changes
        /// with the clock, and it never consults the stored ReservationStatus.
        /// </summary>
        public ReservationStatuses GetReservationStatus()
        {
            // The CheckedIn test compares ReservationDT.Date and CheckIn.Date without local
            // conversion, unlike the Closed test, which converts ReservationDT to local time
            // first.
            return ReservationCanceledDT != DateTime.MinValue
                ? ReservationStatuses.Canceled
                : ReservationDT == DateTime.MinValue
                    ? ReservationStatuses.None
                    : CheckOut != DateTime.MinValue || ReservationDT.ToLocalTime().Date < DateTime.Now.Date
                        ? ReservationStatuses.Closed
                        : ReservationDT.Date == CheckIn.Date
                            ? ReservationStatuses.CheckedIn
                            : ReservationConfirmationRequestDT != DateTime.MinValue && ReservationConfirmationDT == DateTime.MinValue
                                ? ReservationStatuses.Pending
                                : ReservationStatuses.Active;
        }

        public bool IsTaxIncluded { get; set; }
        public string InvoiceLabelDescription { get; set; }

        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string ShippingFromAddressLocal { get; set; }

        /// <summary>
        /// Both shipping addresses have no initializer and stay null until assigned.
        /// </summary>
        [TextBlob("ShippingFromAddressLocal")]
        public ShippingAddress ShippingFromAddress { get; set; }

        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        [BsonIgnore]
        public string ShippingToAddressLocal { get; set; }

        [TextBlob("ShippingToAddressLocal")]
        public ShippingAddress ShippingToAddress { get; set; }
        public bool ReverseChargeApplicable { get; set; }
        /// <summary>
        /// Excluded from Azure Table and MongoDB persistence, unlike the fields around it.
        /// </summary>
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty, BsonIgnore]
        public bool SendNotificationToBranch { get; set; }
        
        //VehicleDetails
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty, BsonIgnore]
        public string VehicleDetailsLocal { get; set; }

        /// <summary>
        /// VehicleDetails and VehicleServiceDetails start as new instances, so they are non-null on
        /// a new visit, and SQLite serializes each one to its Local text column.
        /// </summary>
        [TextBlob("VehicleDetailsLocal")]
        public VehicleDetails VehicleDetails { get; set; } = new VehicleDetails();

        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty, BsonIgnore]
        public string VehicleServiceDetailsLocal { get; set; }

        [TextBlob("VehicleServiceDetailsLocal")]
        public VehicleServiceDetails VehicleServiceDetails { get; set; } = new VehicleServiceDetails();

        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty, BsonIgnore]
        public string ServiceLocationsLocal { get; set; }

        /// <summary>
        /// Starts empty, and each JobcardLocationInformation entry carries its own location type
        /// and capture time.
        /// </summary>
        [TextBlob("ServiceLocationsLocal")]
        public List<JobcardLocationInformation> ServiceLocations { get; set; } = new List<JobcardLocationInformation>();
    }
}
