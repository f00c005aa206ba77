/*
 * Holds the state behind a payment screen as private backing fields and Prism DelegateCommand
 * properties. Fields cover money amounts as decimals, many visibility and mode flags, keypad text,
 * QR-code image views, shipping addresses, vehicle details and a Stripe terminal service
 * reference. No logic runs here beyond field initialisers, so every value starts at its type
 * default unless an initialiser below says otherwise. The command properties have private setters,
 * except CommandSetTip, so the commands must be created inside the class before the view binds to
 * them.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;
using ZXing.Net.Mobile.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        
        #region Private Members

        /// <summary>
        /// Typed int rather than bool, unlike the neighbouring flags, and starts at 0. Code that
        /// reads it must compare numbers, not test true or false.
        /// </summary>
        private int _paymentTerminalConnected = 0;
        private int _cashDrawerConnected = 0;
        private bool _cash;
        private bool _autoPay;
        /// <summary>
        /// The three availability flags start differently: pay-now is available (true), while
        /// auto-pay and terminal pay are not (false) until something sets them.
        /// </summary>
        private bool _canAutoPay = false;
        private bool _payNow;
        private bool _canPayNow = true;
        private bool _payTerminal;
        private bool _canTerminalPay = false;
        private bool _isAddCompEnabled;
        private bool _isCompsAdded;
        private bool _hideButtons;
        private bool _indianCard;
        private bool _isDetailsFilled;

        private bool _showKeypad;
        private bool _showShortCut;
        private bool _processingPayNow;
        private bool _payNowReceived;
        private bool _anonymous;
        private bool _showQRCode;
        private bool _showReceiptOptions;
        /// <summary>
        /// Money is held as decimal, so sums of totals, tax, tips and fees avoid binary
        /// floating-point rounding, for example 0.1 + 0.2 stays exactly 0.3.
        /// </summary>
        private decimal _total;
        private decimal _tax;
        /// <summary>
        /// The explicit 0 matches the decimal default, so dropping the initialiser changes nothing.
        /// </summary>
        private decimal _discount = 0;
        /// <summary>
        /// Six independent flags rather than one selected value: nothing in these declarations
        /// stops more than one from being true at once.
        /// </summary>
        private bool _pct0;
        private bool _pct5;
        private bool _pct10;
        private bool _pct15;
        private bool _pct20;
        private bool _pct25;
        private bool _showTip;
        private bool _showComp;
        private bool _showPaymentTypes;
        private bool _taxIncluded;
        private bool _feesIncluded;
        private bool _paymentTerminalUpdateAvailable;
        private bool _showTerminalMessage;
        private bool _showComments;
        private bool _showSidecar;
        private bool _cardPay;
        private bool _showGST;
        private bool _showSidecarConfirmation;
        /// <summary>
        /// Starts true, unlike most flags here, so the printer counts as enabled until turned off.
        /// </summary>
        private bool _printerEnabled = true;
        private bool _loyalty;
        private bool _upi;
        private bool _processingUpi;
        private bool _showUpiQRCode;
        private bool _payLater;
        private bool _canPayLater;
        private bool _showPayLaterQRCode;
        private bool _cashDrawerInstalled;
        private bool _showAddressTypes;
        private bool _yes;
        private bool _no;
        private bool _isVisitEdit;
        private bool _shippingToDefault;
        private bool _shippingToNew;
        private bool _shippingFromDefault;
        private bool _shippingFromNew;
        private bool _reverseChargeAppilicable;
        private bool _showOffers;
        private bool _emailSent;
        private bool _smsSent;
        private bool _isUSBusiness;
        private bool _isMobileNumberValid;
        private bool _sentFromSelectCheckout;
        private bool _mask;
        private bool _sendInvoice;
        private decimal _fees;
        private decimal _paymentAmount;
        private bool _isNormalCheckoutAndAutomobile;
        private bool _isCustomMakeModel;
        private bool _showPaymentProcessedBy;
        private bool _netBanking;
        private bool _keypad;

        private decimal _selectedCompValue;
        /// <summary>
        /// Keypad input is kept as text, so it must be parsed before any arithmetic with the
        /// decimal amounts. An empty or partial entry such as "12." needs handling at that point.
        /// </summary>
        private string _keypadValue;
        private decimal _tip;
        private decimal _subtotal;
        private decimal _paid;
        private string _payNowText;
        private string _emailIds;
        private string _mobileNumbers;
        private string _bookingRef;
        /// <summary>
        /// Text form kept alongside the decimal _tip. They are separate fields, so assigning one
        /// does not update the other.
        /// </summary>
        private string _tipAmount;
        private string _terminalMessage;
        private string _comments;
        private string _customerName;
        /// <summary>
        /// Like _keypadValue, these are strings. Any balance computed from them has to be converted
        /// back to decimal and formatted again.
        /// </summary>
        private string _cashKeypadValue;
        private string _cashKeypadBalance;
        /// <summary>
        /// The two tax parts sit beside _tax as independent fields. Their sum is not enforced to
        /// equal it.
        /// </summary>
        private decimal _sgst;
        private decimal _cgst;
        /// <summary>
        /// The full namespace pins this field to the app's own HybridWebView control.
        /// </summary>
        private SydaRel.Infopoint.Mobile.Controls.HybridWebView _source;
        /// <summary>
        /// Four separate barcode views, so each code can be shown or replaced without disturbing
        /// the others.
        /// </summary>
        private ZXingBarcodeImageView _qrCode;
        private ZXingBarcodeImageView _qrCode1;
        private ZXingBarcodeImageView _upiQRCode;
        private ZXingBarcodeImageView _payLaterQRCode;
        private string _upiPaymentCaption;
        private ShippingAddress _shippingFromAddress;
        private ShippingAddress _shippingToAddress;
        private string _shippingToDefaultAddress;
        private string _shippingToNewAddress;
        private string _address;
        private string _shippingToStateCode;
        private string _shippingFromDefaultAddress;
        private string _shippingFromNewAddress;
        private string _shippingFromStateCode;
        private string _shippingFromPhoneNumber;
        private string _shippingToPhoneNumber;
        private string _shippingFromEmailId;
        private string _shippingToEmailId;
        private string _vehicleNumber;
        private string _vehicleMake;
        private string _vehicleModel;
        private string _fuelType;
        private string _nameOnCard;
        private string _cardLast4;
        private string _cardPayDescription;
        private string _paymentReceivedBy;
        private string _selectedProductId;
        /// <summary>
        /// Starts at OfferTypes.NONE explicitly rather than whatever the enum's zero value is.
        /// </summary>
        private OfferTypes _selectedCompType = OfferTypes.NONE;
        private bool _confirmConflictingPlans;
        private bool _isAMCPurchase;

        private CustomerVisit _visit;
        #endregion

        #region Public Members
        /// <summary>
        /// Plain auto-property: setting it raises no property-changed notification by itself, so
        /// the UI only sees changes if something else signals them.
        /// </summary>
        public bool CanBook { get; private set; }

        /// <summary>
        /// The typed parameter means the bound CommandParameter must be a RadioButton. Prism's
        /// DelegateCommand&lt;T&gt; checks the parameter type when executed.
        /// </summary>
        public DelegateCommand<RadioButton> CommandToggleRadiobutton { get; private set; }

        public DelegateCommand CommandOK { get; private set; }

        public DelegateCommand CommandSMS { get; private set; }

        public DelegateCommand CommandWhatsapp { get; private set; }
        public DelegateCommand CommandShare { get; private set; }
        public DelegateCommand CommandTip { get; private set; }

        public DelegateCommand CommandBook { get; private set; }
        public DelegateCommand CommandComp { get; private set; }

        public DelegateCommand CommandPrint { get; private set; }

        public DelegateCommand CommandEmail { get; private set; }
        public DelegateCommand CommandCancel { get; private set; }

        public DelegateCommand CommandSidecar { get; private set; }

        public DelegateCommand CommandAddComp { get; private set; }

        public DelegateCommand CommandEditComp { get; private set; }

        public DelegateCommand CommandBookCash { get; private set; }

        public DelegateCommand CommandTerminal { get; private set; }

        public DelegateCommand CommandCloseTip { get; private set; }


        public DelegateCommand CommandCloseBook { get; private set; }


        public DelegateCommand CommandCloseComp { get; private set; }


        public DelegateCommand CommandComments { get; private set; }

        public DelegateCommand CommandOpenCashDrawer { get; private set; }
        public DelegateCommand CommandSetupCashDrawer { get; private set; }

        public DelegateCommand CommandSaveComments { get; private set; }
        public DelegateCommand CommandIncreaseComp { get; private set; }

        public DelegateCommand CommandDecreaseComp { get; private set; }
        public DelegateCommand CommandCloseBookCash { get; private set; }

        public DelegateCommand CommandClosePayLater { get; private set; }


        public DelegateCommand CommandDisplayQRCode { get; private set; }


        public DelegateCommand CommandCloseReceiptOptions { get; private set; }


        public DelegateCommand CommandCloseTerminalMessage { get; private set; }


        public DelegateCommand CommandCloseSidecarConfirmation { get; private set; }

        /// <summary>
        /// The only command with a public setter, so code outside the class can replace it after
        /// construction.
        /// </summary>
        public DelegateCommand<string> CommandSetTip { get; set; }

        /// <summary>
        /// String-parameter commands receive the CommandParameter text from the view, for example a
        /// digit or a mode key, and must interpret it themselves.
        /// </summary>
        public DelegateCommand<string> CommandKeypad { get; private set; }

        public DelegateCommand<string> CommandCashKeypad { get; private set; }

        public DelegateCommand<string> CommandPaymentMode { get; private set; }


        /// <summary>
        /// Receives the Discount instance to remove, so the command acts on that object rather than
        /// on an index.
        /// </summary>
        public DelegateCommand<Discount> CommandRemoveComp { get; private set; }

        public DelegateCommand<OfferViewModel> CommandSelectOffer { get; private set; }
        /// <summary>
        /// Takes the tapped service item. _compServiceItem below is a separate field, so the item
        /// is not remembered unless assigned there.
        /// </summary>
        public DelegateCommand<ServiceItemViewModel> CommandItemDiscount { get; private set; }

        public DelegateCommand CommandUpiCancel { get; private set; }
        public DelegateCommand CommandUpiConfirm { get; private set; }
        public DelegateCommand CommandCardCancel { get; private set; }
        public DelegateCommand CommandCardConfirm { get; private set; }


        /// <summary>
        /// Private despite sitting in the public region.
        /// </summary>
        private CustomerViewModel _pass;
        public DelegateCommand CommandAddressProceed { get; private set; }
        public DelegateCommand CommandToggleOfferVisibility { get; private set; }
        public DelegateCommand CommandOpenPaymentReceivedBy { get; private set; }
        public DelegateCommand CommandSavePaymentReceivedBy { get; private set; }
        public DelegateCommand CommandActivateNow { get; private set; }
        public DelegateCommand CommandAddToQueue { get; private set; }
        public DelegateCommand CommandCloseConfirmConflictingPlans { get; private set; }
        public DelegateCommand CommandSaveServiceStaffs { get; private set; }
        public DelegateCommand<ServiceItemViewModel> CommandOpenServiceStaffs { get; private set; }

        /// <summary>
        /// No access modifier, so it is private by C# default.
        /// </summary>
        ServiceItemViewModel _compServiceItem;
        #endregion

        #region private members
        /// <summary>
        /// Readonly: it can only be assigned in an initialiser or a constructor, and every later
        /// use shares that one instance.
        /// </summary>
        private readonly IStripeTerminalService _stripeTerminalService;
        #endregion

        /// <summary>
        /// A public field rather than a property, so reassigning it raises no change notification.
        /// </summary>
        public MakeAndModels MakeAndModel;
        private bool _showServiceStaffHeader;
        private bool _showServiceStaffs;
        private InvoiceLabel _selectedInvoiceLabel;
        /// <summary>
        /// Until assigned, this holds DateTime.MinValue, which code reading it may need to treat as
        /// not set.
        /// </summary>
        private DateTime _planStartDT;
        private bool _multipleLabelAvailable;
        private bool _conflictingPlansFound;
        /// <summary>
        /// Null until assigned, so readers must allow for no plan being held.
        /// </summary>
        private CustomerAMCPlan _currentOngoingCustomerAMCPlan;

        private bool _activateNow;

        /// <summary>
        /// Null until assigned. Reading its members before then throws NullReferenceException.
        /// </summary>
        private VehicleDetails _vehicleDetails;
        private bool _showOtherPayments;
        private bool _processingIndianPayments;
        
    }
}
