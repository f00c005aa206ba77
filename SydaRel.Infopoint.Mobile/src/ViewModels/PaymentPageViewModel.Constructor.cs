/*
 * Payment-screen view model setup: the constructor wires every screen command, subscribes to three
 * app-wide messages and seeds branch-dependent display flags and vehicle defaults. The message
 * handlers react to payments and visit confirmations that arrive from outside the page and feed
 * them into the same state (Paid, Tip, totals, pass details) the page's own commands work on. The
 * private methods handle the per-item staff picker: opening it marks the item's current staff, and
 * saving copies the choice to both the item view models and the raw service items.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Stripe.Terminal.Forms;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Base.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public partial class PaymentPageViewModel : ViewModelBase
    {
        #region Vars

        /// <summary>
        /// Raw service items behind ServiceItems; the staff picker writes ServiceItemStaffs here as
        /// well as on the view models, so both stay in step.
        /// </summary>
        private readonly List<ServiceItem> _serviceItemList = new List<ServiceItem>();
        private List<SydaRel.Infopoint.Base.Struct.Discount> _orderComps = new List<SydaRel.Infopoint.Base.Struct.Discount>();
        private List<ServiceItem> _serviceItemCheckOutList = new List<ServiceItem>();
        private ObservableCollection<Discount> _comps = new ObservableCollection<Discount>();
        private ObservableCollection<ServiceItemViewModel> _serviceItems = new ObservableCollection<ServiceItemViewModel>();
        private ObservableCollection<OfferViewModel> _offers = new ObservableCollection<OfferViewModel>();
        private ObservableCollection<StripeTerminalReader> _terminals = new ObservableCollection<StripeTerminalReader>();
        private List<String> _fuelTypes = new List<String>();
        private ObservableCollection<InvoiceLabel> _invoiceLabels = new ObservableCollection<InvoiceLabel>();
        private ObservableCollection<string> _vehicleMakes = new ObservableCollection<string>();
        /// <summary>
        /// Vehicle models start with one empty entry, which matches the empty VehicleModel the
        /// constructor sets.
        /// </summary>
        private ObservableCollection<string> _vehicleModels = new ObservableCollection<string>() { string.Empty };
        private List<BenefitApplicableServiceItems> _applicableServiceItems = new List<BenefitApplicableServiceItems>();
        private ObservableCollection<ServiceStaffViewModel> _serviceStaffs = new ObservableCollection<ServiceStaffViewModel>();
        #endregion Vars

        #region Properties

        /// <summary>
        /// Starts true; the constructor then sets ShowWhatsapp from the branch country.
        /// </summary>
        private bool _showWhatsapp = true;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Commands must exist before the page binds to them, and each handler below relies on
        /// _bookingRef and the other fields of this instance.
        /// </summary>
        public PaymentPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IStripeTerminalService stripeTerminalService)
            : base(navigationService, serviceClient, storageClient)
        {
            _stripeTerminalService = stripeTerminalService;
            // Reader connection notifications are registered only on iOS; on other platforms
            // OnReaderConnection is not hooked up here.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
                _stripeTerminalService.RegisterConnectionMessageNotifications(OnReaderConnection);

            // ObservesCanExecute makes Prism re-query CanExecute whenever CanNavigate raises
            // PropertyChanged, so every command gated this way is disabled together while
            // CanNavigate is false.
            CommandToggleRadiobutton = new DelegateCommand<RadioButton>(ToggleRadiobutton).ObservesCanExecute(() => CanNavigate);
            CommandOK = new DelegateCommand(OK).ObservesCanExecute(() => CanNavigate);
            CommandSMS = new DelegateCommand(SMSReceipt).ObservesCanExecute(() => CanNavigate);
            CommandWhatsapp = new DelegateCommand(WhatsappReceipt).ObservesCanExecute(() => CanNavigate);
            CommandTip = new DelegateCommand(DisplayTip).ObservesCanExecute(() => CanNavigate);
            CommandComp = new DelegateCommand(DisplayComp).ObservesCanExecute(() => CanNavigate);
            CommandEmail = new DelegateCommand(EmailReceipt).ObservesCanExecute(() => CanNavigate);
            CommandPrint = new DelegateCommand(PrintReceipt).ObservesCanExecute(() => CanNavigate);

            // Indian branches run the conflicting-plan check before payment types are shown; other
            // branches go straight to payment types.
            if (App.Branch.IsBusinessCountryIndia())
                CommandBook = new DelegateCommand(CheckForConflictingPlans).ObservesCanExecute(() => CanNavigate);
            else
                CommandBook = new DelegateCommand(DisplayPaymentTypes).ObservesCanExecute(() => CanNavigate);

            CommandCancel = new DelegateCommand(Cancel).ObservesCanExecute(() => CanNavigate);
            CommandBookCash = new DelegateCommand(Book).ObservesCanExecute(() => CanNavigate);
            CommandEditComp = new DelegateCommand(EditComp).ObservesCanExecute(() => CanNavigate);
            CommandTerminal = new DelegateCommand(SetupPaymentTerminal).ObservesCanExecute(() => CanNavigate);
            // Closing the tip or comp panel reuses the same handler that opens it.
            CommandCloseTip = new DelegateCommand(DisplayTip).ObservesCanExecute(() => CanNavigate);
            CommandCloseComp = new DelegateCommand(DisplayComp).ObservesCanExecute(() => CanNavigate);
            CommandCloseBook = new DelegateCommand(DisplayPaymentTypes).ObservesCanExecute(() => CanNavigate);
            CommandCloseBookCash = new DelegateCommand(CloseBookCash).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseComp = new DelegateCommand(IncreaseComp).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseComp = new DelegateCommand(DecreaseComp).ObservesCanExecute(() => CanNavigate);
            CommandSelectOffer = new DelegateCommand<OfferViewModel>(SelectOffer).ObservesCanExecute(() => CanNavigate);
            CommandSetTip = new DelegateCommand<string>(SetTip).ObservesCanExecute(() => CanNavigate);
            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandCashKeypad = new DelegateCommand<string>(CashKeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandPaymentMode = new DelegateCommand<string>(SetPaymentMode).ObservesCanExecute(() => CanNavigate);
            CommandSidecar = new DelegateCommand(ProcessSidecar).ObservesCanExecute(() => CanNavigate);
            CommandAddComp = new DelegateCommand(AddComp).ObservesCanExecute(() => CanNavigate);
            CommandClosePayLater = new DelegateCommand(ClosePayLater).ObservesCanExecute(() => CanNavigate);
            CommandDisplayQRCode = new DelegateCommand(DisplayQRCode).ObservesCanExecute(() => CanNavigate);
            CommandRemoveComp = new DelegateCommand<Discount>(RemoveComp).ObservesCanExecute(() => CanNavigate);
            CommandCloseReceiptOptions = new DelegateCommand(CloseReceiptOptions).ObservesCanExecute(() => CanNavigate);
            CommandCloseTerminalMessage = new DelegateCommand(CloseTerminalMessage).ObservesCanExecute(() => CanNavigate);
            CommandCloseSidecarConfirmation = new DelegateCommand(CloseSidecarConfirmation).ObservesCanExecute(() => CanNavigate);
            CommandComments = new DelegateCommand(SetShowComments).ObservesCanExecute(() => CanNavigate);
            CommandSaveComments = new DelegateCommand(SaveComments).ObservesCanExecute(() => CanNavigate);
            CommandItemDiscount = new DelegateCommand<ServiceItemViewModel>(DisplayItemComp).ObservesCanExecute(() => CanNavigate);
            CommandShare = new DelegateCommand(ShareDetails).ObservesCanExecute(() => CanNavigate);
            // The UPI commands are gated on ProcessingUpi rather than CanNavigate, so they stay
            // usable while a UPI payment is in progress even if navigation is blocked.
            CommandUpiCancel = new DelegateCommand(UpiCancel).ObservesCanExecute(() => ProcessingUpi);
            CommandUpiConfirm = new DelegateCommand(UpiConfirm).ObservesCanExecute(() => ProcessingUpi);
            CommandCardCancel = new DelegateCommand(CardCancel).ObservesCanExecute(() => CanNavigate);
            CommandCardConfirm = new DelegateCommand(CardConfirm).ObservesCanExecute(() => CanNavigate);
            CommandOpenCashDrawer = new DelegateCommand(OpenCashDrawer).ObservesCanExecute(() => CanNavigate);
            CommandSetupCashDrawer = new DelegateCommand(SetupCashDrawer).ObservesCanExecute(() => CanNavigate);
            CommandAddressProceed = new DelegateCommand(DisplayPaymentTypes).ObservesCanExecute(() => CanNavigate);
            CommandToggleOfferVisibility = new DelegateCommand(ToggleOfferVisibility).ObservesCanExecute(() => CanNavigate);
            CommandOpenPaymentReceivedBy = new DelegateCommand(OpenPaymentReceivedBy).ObservesCanExecute(() => CanNavigate);
            CommandSavePaymentReceivedBy = new DelegateCommand(SavePaymentReceivedBy).ObservesCanExecute(() => CanNavigate);
            CommandActivateNow = new DelegateCommand(ActivateNow).ObservesCanExecute(() => CanNavigate);
            CommandAddToQueue = new DelegateCommand(AddToQueue).ObservesCanExecute(() => CanNavigate);
            CommandCloseConfirmConflictingPlans = new DelegateCommand(CloseConfirmConflictingPlans).ObservesCanExecute(() => CanNavigate);

            IsUSBusiness = App.Branch.IsBusinessCountryUSA();
            ShowWhatsapp = !App.Branch.IsBusinessCountryUAE();
            ShowOtherPayments = App.Branch.IsOtherPayments();
            CommandOpenServiceStaffs = new DelegateCommand<ServiceItemViewModel>(OpenServiceItemStaffs).ObservesCanExecute(() => CanNavigate);
            CommandSaveServiceStaffs = new DelegateCommand(SaveServiceItemStaffs).ObservesCanExecute(() => CanNavigate);

            // The subscriber key is the shared LocalSettings.DummyObject rather than this
            // instance, so unsubscribing first drops any handler left by an earlier view model and
            // stops one message from being handled twice.
            MessagingCenter.Unsubscribe<object, CustomerPaymentResponse>(LocalSettings.DummyObject, "CustomerPayment");
            MessagingCenter.Subscribe<object, CustomerPaymentResponse>(LocalSettings.DummyObject, "CustomerPayment", (vm, payment) =>
            {
                // The handler changes bound properties and shows a toast, so the work is posted to
                // the UI thread in case the message is sent from another thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Payments for other bookings are ignored.
                    if (payment.BookingRef == _bookingRef)
                    {
                        // A positive PaidAmount means only part was paid; zero or less is treated
                        // as the full amount.
                        var toastConfig = new ToastConfig(payment.PaidAmount > 0.0M ? AppMessages.PartialPaymentReceived : AppMessages.PaymentReceived)
                        {
                            BackgroundColor = System.Drawing.Color.LimeGreen,
                            Duration = TimeSpan.FromSeconds(2),
                            MessageTextColor = System.Drawing.Color.White,
                            BackgroundColorRectangleHeight = 10,
                            Rounded = true,
                            BackgroundColorRectangleX = 20,
                        };

                        UserDialogs.Instance.Toast(toastConfig);
                        SetCustomerPaid(payment.PaidAmount);
                    }
                });
            });

            // Same unsubscribe-then-subscribe pattern as above, for wallet payments that carry the
            // customer's pass.
            MessagingCenter.Unsubscribe<object, WalletPayRequest>(LocalSettings.DummyObject, "WalletPay");
            MessagingCenter.Subscribe<object, WalletPayRequest>(LocalSettings.DummyObject, "WalletPay", (vm, request) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Wallet requests with no pass or for another booking are ignored.
                    if (request.Pass != null && request.BookingRef == _bookingRef)
                    {
                        UserDialogs.Instance.ShowLoading();
                        Pass = new CustomerViewModel(request.Pass);
                        _visit = request.Visit;
                        // Business passes take contact details from the visit; other passes use
                        // the pass's own details, masked when Mask is set. MobileNumbers below
                        // follows the same rule.
                        EmailIds = Pass != null ? Pass.IsBusiness ? _visit.CustomerEmailId : Mask ? MaskHelper.MaskEmailId(Pass.EmailId) : Pass.EmailId : string.Empty;
                        MobileNumbers = Pass != null ? Pass.IsBusiness ? _visit.CustomerMobileNumber : Mask ? MaskHelper.MaskMobileNumber(Pass.MobileNumber) : Pass.MobileNumber : string.Empty;
                        Anonymous = false;
                        CanPayNow = App.Branch.PaymentsEnabled;
                        // The chained assignment sets both flags: true only for a pass with
                        // auto-pay enabled at a US branch.
                        CanAutoPay = AutoPay = Pass.AutoPayEnabled && App.Branch.IsBusinessCountryUSA();
                        // Discounts for the new pass are awaited before the tip and SetTotals, so
                        // the totals are worked out with them in place.
                        await InitAvailableDiscounts();
                        Tip = request.Tip;
                        TipAmount = Tip.ToString("0.00");
                        SetTotals();
                        // Paid is set after SetTotals, from the request, and is not recalculated
                        // here.
                        Paid = request.Paid;
                        // The loading dialog shown above is hidden only after all steps succeed;
                        // an exception in the awaited call would leave it on screen.
                        ShowQRCode = false;
                        UserDialogs.Instance.HideLoading();
                    }
                });
            });

            // Unlike the other two handlers, this one has no booking reference check, so every
            // ConfirmVisitResponse replaces _visit.
            MessagingCenter.Unsubscribe<object, CustomerVisit>(LocalSettings.DummyObject, "ConfirmVisitResponse");
            MessagingCenter.Subscribe<object, CustomerVisit>(LocalSettings.DummyObject, "ConfirmVisitResponse", (vm, visit) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    _visit = visit;
                    Tip = visit.Tip;
                    TipAmount = Tip.ToString("0.00");
                    SetTotals();

                    // Invoice visits close the pay-later flow without an alert. Other methods show
                    // the confirmation alert first and hide the sidecar confirmation only after it
                    // is dismissed, because the alert is awaited.
                    if (_visit.FeeMethod.PaymentMethod == PaymentMethodTypes.Invoice)
                    {
                        ShowSidecarConfirmation = false;
                        ClosePayLater();
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(
                            AppMessages.VisitConfirmed,
                            AppResources.StringInfo,
                            AppResources.StringOK);
                        ShowSidecarConfirmation = false;
                    }
                });
            });

            ShowGST = App.Branch.IsBusinessCountryIndia();
            // The sidecar option appears only when a non-blank SidecarId is stored in preferences.
            ShowSidecar = !string.IsNullOrWhiteSpace(Preferences.Get("SidecarId", string.Empty));
            Loyalty = App.BusinessEntityConfiguration.Loyalty;
            SelectedCompType = OfferTypes.Individual;
            // The flag passed is true for any branch vehicle type other than four-wheeler.
            FuelTypes = SydaRel.Infopoint.Base.Struct.AutomobileHelper.GetFuelTypes(App.Branch.VehicleType != VehicleTypes.FourWheeler);
            // First() throws if the helper returns an empty list; otherwise the first fuel type is
            // the default.
            FuelType = FuelTypes.First();
            VehicleModel = string.Empty;
            IsCustomMakeModel = false;
            Keypad = false;
        }
        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// The customer's payment from their phone has arrived: a part of it, or (no amount) all
        /// that was asked.
        /// </summary>
        private void SetCustomerPaid(decimal paidAmount)
        {
            // Example: when 40.00 of a 100.00 PaymentAmount arrives, Paid becomes 40.00; when 0
            // arrives, Paid becomes 100.00.
            Paid = paidAmount > 0.0M ? paidAmount : PaymentAmount;
            PayNowReceived = true;
        }

        /// <summary>
        /// A null button does nothing; otherwise its checked state flips.
        /// </summary>
        private void ToggleRadiobutton(RadioButton radioButton)
        {
            if (radioButton != null)
            {
                radioButton.IsChecked = !radioButton.IsChecked;
            }
        }

        /// <summary>
        /// Only the first selected staff member is kept, so the result is always a one-entry list.
        /// If no staff is selected or no product is set, nothing changes and the picker just
        /// closes.
        /// </summary>
        private void SaveServiceItemStaffs()
        {
            var selectedStaff = ServiceStaffs.FirstOrDefault(ss => ss.Selected);

            if (selectedStaff != null && !string.IsNullOrWhiteSpace(SelectedProductId))
            {
                var tempServiceStaffs = new List<ServiceItemStaff>{ new ServiceItemStaff{ Id = selectedStaff.Id, Name = selectedStaff.Name } };

                // Select(...).ToList() is used only to run the setter lambda on each matching
                // item; LINQ is lazy, so without ToList the lambda would never run. The same
                // applies to the other Select/ToList calls below.
                ServiceItems.Where(s => s.ProductId == SelectedProductId).Select(s =>
                {
                    if (tempServiceStaffs.Any())
                    {
                        s.SelectedServiceStaffName = tempServiceStaffs.First().Name;
                        s.ServiceStaffIconColor = Color.LimeGreen;
                        // The view model and the matching raw item below get the same list
                        // instance.
                        s.SelectedServiceStaffs = tempServiceStaffs;
                    }
                    else
                    {
                        s.SelectedServiceStaffName = string.Empty;
                        s.ServiceStaffIconColor = Color.RoyalBlue;
                        s.SelectedServiceStaffs = default(List<ServiceItemStaff>);
                    }
                    return s;
                }).ToList();

                // Every raw item with the selected ProductId gets the staff, so duplicate entries
                // for one product all change together.
                _serviceItemList.Where(s => s.ProductId == SelectedProductId).Select(s =>
                {
                    s.ServiceItemStaffs = tempServiceStaffs;
                    return s;
                }).ToList();
            }

            // The picker closes whether or not anything was saved.
            ShowServiceStaffs = false;
        }

        /// <summary>
        /// The ProductId is remembered so SaveServiceItemStaffs knows which items to update; model
        /// must not be null.
        /// </summary>
        private void OpenServiceItemStaffs(ServiceItemViewModel model)
        {
            SelectedProductId = model.ProductId;
            // Every staff entry is cleared first, so marks from a previously opened item do not
            // carry over.
            ServiceStaffs.Select(s =>
            {
                s.Selected = false;
                return s;
            }).ToList();
            if (model.SelectedServiceStaffs != null && model.SelectedServiceStaffs.Any())
            {
                // Each staff member already assigned to the item is marked selected by Id;
                // assigned Ids missing from ServiceStaffs are skipped.
                foreach (var selectedStaff in model.SelectedServiceStaffs)
                {
                    ServiceStaffs.Where(s => s.Id == selectedStaff.Id).Select(s =>
                    {
                        s.Selected = true;
                        return s;
                    }).ToList();
                }
            }

            // The picker opens even when the item has no staff, with nothing selected.
            ShowServiceStaffs = true;
        }
        #endregion Private Methods
    }
}
