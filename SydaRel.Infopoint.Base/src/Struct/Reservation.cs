/*
 * Builds a flat reservation view from a business entity, a customer pass and an optional visit.
 * The parameterless constructor leaves fields at their defaults. The three-argument constructor
 * copies customer and loyalty figures from the pass, and booking, payment, staff and
 * vehicle-service fields from the visit. Wherever a source is absent it uses zero,
 * DateTime.MinValue, an empty list or the Created status instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydaRel.Infopoint.Base.Struct
{
    public class Reservation
    {
        public Reservation()
        {
        }

        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public string CompanyName { get; set; }

        public string CustomerId { get; set; }

        public string CustomerName { get; set; }

        public string EmailId { get; set; }

        public string PictureURL { get; set; }

        public string CountryCode { get; set; }

        public string MobileNumber { get; set; }

        public string TierName { get; set; }

        public string TierLevel { get; set; }

        public string TierCardColor { get; set; }

        public int Visits { get; set; }

        public decimal Profit { get; set; }

        public decimal Points { get; set; }

        public decimal Revenue { get; set; }

        public decimal PaymentAmount { get; set; }

        public decimal PaidAmount { get; set; }

        public string ReservationId { get; set; }

        public string ReservationCode { get; set; }

        public DateTime ReservationDT { get; set; }

        public DateTime ReservationCanceledDT { get; set; }

        public string ReservationByUserId { get; set; }

        public string ReservationByUsername { get; set; }

        public string ReservationForUserId { get; set; }

        public string ReservationForUsername { get; set; }

        public string ServiceDesc { get; set; }

        /// <summary>
        /// Starts as an empty list, so an instance built with the parameterless constructor can
        /// take items without a null check.
        /// </summary>
        public List<ServiceItem> ServiceItems { get; set; } = new List<ServiceItem>();

        public ReservationStatuses Status { get; set; }

        public bool ExternalReservation { get; set; }

        #region Vehicle Service Details
        public string VehicleType { get; set; }

        public string ReservationRequestComments { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null when no visit is given.
        /// </summary>
        public List<Integration.AdditionalServiceData> AdditionalData { get; set; }
        #endregion

        /// <summary>
        /// businessEntity is read without a null check and must be supplied. Either pass or visit
        /// may be null, and then only the fields that source feeds fall back to defaults.
        /// </summary>
        public Reservation(BusinessEntity businessEntity, CustomerPass pass, CustomerVisit visit = null)
        {
            BranchId = visit?.BranchId;
            BusinessId = pass?.BusinessId;
            CompanyName = businessEntity.CompanyName;
            CountryCode = pass?.CountryCode;
            CustomerId = pass?.CustomerId;
            CustomerName = pass?.UserName;
            EmailId = pass?.EmailId;
            MobileNumber = pass?.MobileNumber;
            PaymentAmount = visit?.PaymentAmount ?? 0;
            PaidAmount = visit?.PaidAmount ?? 0;
            PictureURL = pass?.PictureURL;
            Points = pass?.Points ?? 0;
            Profit = pass?.Profit ?? 0;
            ReservationByUserId = visit?.ReservationByUserId;
            ReservationByUsername = visit?.ReservationByUsername;
            // DateTime.MinValue marks an absent date, both here and for ReservationDT below, so
            // readers should treat that value as not set.
            ReservationCanceledDT = visit?.ReservationCanceledDT ?? DateTime.MinValue;
            ReservationCode = visit?.ReservationCode;
            ReservationDT = visit?.ReservationDT ?? DateTime.MinValue;
            ReservationForUserId = visit?.ReservationForUserId;
            ReservationForUsername = visit?.ReservationForUsername;
            ReservationId = visit?.Id;
            Revenue = pass?.Revenue ?? 0;
            ServiceDesc = visit?.ServiceDesc;
            // ToList makes a new list, so adding or removing items here leaves the visit's
            // collection untouched, though both lists hold the same ServiceItem objects.
            ServiceItems = visit?.ServiceItems?.ToList() ?? new List<ServiceItem>();
            // With no visit the status is Created; otherwise the visit's own GetReservationStatus
            // decides it.
            Status = visit?.GetReservationStatus() ?? ReservationStatuses.Created;
            TierCardColor = pass?.TierCardColor;
            TierLevel = pass?.TierLevel;
            TierName = pass?.TierName;
            Visits = pass?.Visits ?? 0;
            ExternalReservation = visit?.ExternalReservation ?? false;
            VehicleType = visit?.VehicleServiceDetails.VehicleType;
            ReservationRequestComments = visit?.VehicleServiceDetails.ReservationRequestComments;
            AdditionalData = visit?.VehicleServiceDetails.AdditionalData;
        }
    }
}
