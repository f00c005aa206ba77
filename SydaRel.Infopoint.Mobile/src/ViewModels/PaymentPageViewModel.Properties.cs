/*
 * Holds the bindable state of a payment page as properties over private fields. The state covers
 * shipping origin and destination contacts, tax and offer switches, vehicle details, card entry,
 * invoice labels, service staff and other payment options. Every getter returns its field, and
 * every setter hands the field and the new value to SetProperty from ViewModelBase. Four setters
 * also pass a callback to SetProperty: VehicleMake passes OnSelectMake, SelectedInvoiceLabel
 * passes OnSelectInvoiceLabel, and NameOnCard and CardLast4 pass a lambda calling
 * CardDetailsFulfilled. Those methods are therefore tied to assignments made through the property,
 * not to direct writes of the field.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {

        /// <summary>
        /// ShippingFromDefault and ShippingFromNew are separate flags, and neither setter changes
        /// the other. If only one of them may be true, whoever sets them has to keep that rule.
        /// </summary>
        public bool ShippingFromDefault
        {
            get => _shippingFromDefault;
            set => SetProperty(ref _shippingFromDefault, value);
        }

        public bool ShippingFromNew
        {
            get => _shippingFromNew;
            set => SetProperty(ref _shippingFromNew, value);
        }

        public string ShippingFromStateCode
        {
            get => _shippingFromStateCode;
            set => SetProperty(ref _shippingFromStateCode, value);
        }

        public string ShippingFromPhoneNumber
        {
            get => _shippingFromPhoneNumber;
            set => SetProperty(ref _shippingFromPhoneNumber, value);
        }

        public string ShippingFromEmailId
        {
            get => _shippingFromEmailId;
            set => SetProperty(ref _shippingFromEmailId, value);
        }

        public string ShippingToPhoneNumber
        {
            get => _shippingToPhoneNumber;
            set => SetProperty(ref _shippingToPhoneNumber, value);
        }

        public string ShippingToEmailId
        {
            get => _shippingToEmailId;
            set => SetProperty(ref _shippingToEmailId, value);
        }

        /// <summary>
        /// No and Yes are independent booleans with plain setters. Setting one leaves the other
        /// unchanged, so both can be true or both false unless the caller clears the other.
        /// </summary>
        public bool No
        {
            get => _no;
            set => SetProperty(ref _no, value);
        }

        public bool Yes
        {
            get => _yes;
            set => SetProperty(ref _yes, value);
        }


        public ShippingAddress ShippingToAddress
        {
            get => _shippingToAddress;
            set => SetProperty(ref _shippingToAddress, value);
        }


        public ShippingAddress ShippingFromAddress
        {
            get => _shippingFromAddress;
            set => SetProperty(ref _shippingFromAddress, value);
        }

        /// <summary>
        /// CustomerAddress is backed by _address, not by a field named after the property. A search
        /// for a field by the property's name will miss it.
        /// </summary>
        public string CustomerAddress
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public bool ReverseChargeAppilicable
        {
            get => _reverseChargeAppilicable;
            set => SetProperty(ref _reverseChargeAppilicable, value);
        }

        public bool ShowOffers
        {
            get => _showOffers;
            set => SetProperty(ref _showOffers, value);
        }

        public bool IsUSBusiness
        {
            get => _isUSBusiness;
            set => SetProperty(ref _isUSBusiness, value);
        }

        public bool Mask
        {
            get => _mask;
            set => SetProperty(ref _mask, value);
        }

        public bool SendInvoice
        {
            get => _sendInvoice;
            set => SetProperty(ref _sendInvoice, value);
        }



        public bool IsNormalCheckoutAndAutomobile
        {
            get => _isNormalCheckoutAndAutomobile;
            set => SetProperty(ref _isNormalCheckoutAndAutomobile, value);
        }

        public string VehicleNumber
        {
            get => _vehicleNumber;
            set => SetProperty(ref _vehicleNumber, value);
        }

        public string VehicleModel
        {
            get => _vehicleModel;
            set => SetProperty(ref _vehicleModel, value);
        }

        /// <summary>
        /// The setter hands OnSelectMake to SetProperty, so the make-selection handler is attached
        /// here. Writing _vehicleMake directly bypasses it.
        /// </summary>
        public string VehicleMake
        {
            get => _vehicleMake;
            set => SetProperty(ref _vehicleMake, value, OnSelectMake);
        }

        /// <summary>
        /// FuelTypes is a List, which raises no change events of its own. Adding or removing items
        /// in place will not update bound views, so a new list has to be assigned through this
        /// setter for a view to see the change.
        /// </summary>
        public List<string> FuelTypes
        {
            get => _fuelTypes;
            set => SetProperty(ref _fuelTypes, value);
        }

        public string FuelType
        {
            get => _fuelType;
            set => SetProperty(ref _fuelType, value);
        }

        public bool IndianCard
        {
            get => _indianCard;
            set => SetProperty(ref _indianCard, value);
        }

        /// <summary>
        /// NameOnCard and CardLast4 both run CardDetailsFulfilled from their setters, so the check
        /// runs again whenever either card field is set through its property. Writing _nameOnCard
        /// or _cardLast4 directly skips it.
        /// </summary>
        public string NameOnCard
        {
            get => _nameOnCard;
            set => SetProperty(ref _nameOnCard, value, () => CardDetailsFulfilled());
        }

        public string CardLast4
        {
            get => _cardLast4;
            set => SetProperty(ref _cardLast4, value, () => CardDetailsFulfilled());
        }

        /// <summary>
        /// IsDetailsFilled has a plain setter with no callback, and no code in this file derives it
        /// from the card fields.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public string CardPayDescription
        {
            get => _cardPayDescription;
            set => SetProperty(ref _cardPayDescription, value);
        }

        /// <summary>
        /// VehicleModels and VehicleMakes are ObservableCollections. Views see items added or
        /// removed in place, and also see a whole collection swapped through the setter.
        /// </summary>
        public ObservableCollection<string> VehicleModels
        {
            get => _vehicleModels;
            set => SetProperty(ref _vehicleModels, value);
        }

        public ObservableCollection<string> VehicleMakes
        {
            get => _vehicleMakes;
            set => SetProperty(ref _vehicleMakes, value);
        }

        public bool IsCustomMakeModel
        {
            get => _isCustomMakeModel;
            set => SetProperty(ref _isCustomMakeModel, value);
        }

        public bool ShowPaymentProcessedBy
        {
            get => _showPaymentProcessedBy;
            set => SetProperty(ref _showPaymentProcessedBy, value);
        }

        public string PaymentReceivedBy
        {
            get => _paymentReceivedBy;
            set => SetProperty(ref _paymentReceivedBy, value);
        }

        public bool NetBanking
        {
            get => _netBanking;
            set => SetProperty(ref _netBanking, value);
        }

        public bool Keypad
        {
            get => _keypad;
            set => SetProperty(ref _keypad, value);
        }


        /// <summary>
        /// InvoiceLabels is an ObservableCollection, so in-place changes to the label list reach
        /// bound views without reassigning the property.
        /// </summary>
        public ObservableCollection<InvoiceLabel> InvoiceLabels
        {
            get => _invoiceLabels;
            set => SetProperty(ref _invoiceLabels, value);
        }

        /// <summary>
        /// Assigning a label passes OnSelectInvoiceLabel to SetProperty along with the new value,
        /// so the selection handler is tied to this setter.
        /// </summary>
        public InvoiceLabel SelectedInvoiceLabel
        {
            get => _selectedInvoiceLabel;
            set => SetProperty(ref _selectedInvoiceLabel, value, OnSelectInvoiceLabel);
        }

        public bool MultipleLabelAvailable
        {
            get => _multipleLabelAvailable;
            set => SetProperty(ref _multipleLabelAvailable, value);
        }

        public bool ConfirmConflictingPlans
        {
            get => _confirmConflictingPlans;
            set => SetProperty(ref _confirmConflictingPlans, value);
        }

        public bool ShowServiceStaffs
        {
            get => _showServiceStaffs;
            set => SetProperty(ref _showServiceStaffs, value);

        }
        /// <summary>
        /// ServiceStaffs holds one ServiceStaffViewModel per entry in an ObservableCollection. Its
        /// visibility is governed separately by ShowServiceStaffs and ShowServiceStaffHeader, which
        /// this setter does not touch.
        /// </summary>
        public ObservableCollection<ServiceStaffViewModel> ServiceStaffs
        {
            get => _serviceStaffs;

            set => SetProperty(ref _serviceStaffs, value);
        }

        public bool ShowServiceStaffHeader
        {
            get => _showServiceStaffHeader;
            set => SetProperty(ref _showServiceStaffHeader, value);
        }

        public string SelectedProductId
        {
            get => _selectedProductId;
            set => SetProperty(ref _selectedProductId, value);
        }

        #region Other Payments
        /// <summary>
        /// ShowOtherPayments and ShowWhatsapp are plain flags with no callbacks, and changing one
        /// does not change the other.
        /// </summary>
        public bool ShowOtherPayments
        {
            get => _showOtherPayments;
            set => SetProperty(ref _showOtherPayments, value);
        }

        public bool ShowWhatsapp
        {
            get => _showWhatsapp;
            set => SetProperty(ref _showWhatsapp, value);
        }
        #endregion
    }
}
