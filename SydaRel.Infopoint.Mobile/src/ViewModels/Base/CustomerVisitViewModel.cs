/*
 * Wraps a customer visit (invoice or jobcard) for display. The constructor copies the visit's
 * fields into this object and then computes the payable total, payment-state flags, masked contact
 * text, the invoice label and status text and color. Automobile businesses get jobcard, technician
 * and status-button handling, and other businesses get a simpler completed-or-not status. Profit
 * and JobcardCreatedAT are computed on each read and are notified once at the end of construction.
 * SetSelection highlights only unpaid visits.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using System;
    using System.ComponentModel;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Core;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Helpers;

    public class CustomerVisitViewModel : SydaRel.Infopoint.Base.Struct.CustomerVisit, INotifyPropertyChanged
    {
        private bool _selected;

        private bool _isAutomobile;

        private bool _isFourWheeler;

        private bool _isTechnicianAssigned;

        private bool _isJobcard;

        private bool _mask;

        private bool _showProfit;

        private Color _bgColor;

        /// <summary>
        /// Sums each item's TotalPrice − Cost × Quantity − DiscountTotal and subtracts the visit
        /// Fees. Example: one item with TotalPrice 100, Cost 30, Quantity 2 and DiscountTotal 10
        /// gives 30, and Fees of 5 leave 25.
        /// </summary>
        private decimal CalculateProfit()
        {
            var total = 0m;
            foreach(var serviceItem in ServiceItems)
            {
                total += serviceItem.TotalPrice - serviceItem.Cost * serviceItem.Quantity - serviceItem.DiscountTotal;
            }

            return total - this.Fees;
        }

        private string _maskedMobileNumber;

        private string _invoiceNumberToDisplay;

        private string _userNameToDisplay;

        public decimal Profit
        {
            get
            {
                return CalculateProfit();
            }
        }

        /// <summary>
        /// Formats the local creation time in 12-hour form with AM/PM, day before month.
        /// </summary>
        public string JobcardCreatedAT
        {
            get
            {
                return CreatedDT.GetLocalDateString("dd/MM/yyyy hh:mm tt");
            }
        }


        /// <summary>
        /// Mask is computed before both phone numbers, which depend on it. Here an unmasked
        /// MaskedMobileNumber holds the real number.
        /// </summary>
        public CustomerVisitViewModel(SydaRel.Infopoint.Base.Struct.CustomerVisit customerVisit)
        {
            // Background
            this.BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;

            // Copy
            Utils.Copy(customerVisit,
                this);

            this.Mask = !App.Admin &&
                LocalSettings.User != null &&
                LocalSettings.User.MaskCustomerDetails;

            // Service
            this.Service = ServiceQty > 0 ?
                $"{ServiceQty} {ServiceDesc}" :
                ServiceDesc;

            // Points
            this.PointsEarned = $"{(BasePoints + BonusPoints):N0}";

            // Customer
            var maskedMobileNumber = Mask ? MaskHelper.MaskMobileNumber(CustomerMobileNumber) : CustomerMobileNumber;
            this.MaskedMobileNumber = maskedMobileNumber;
            var maskedReceiptMobileNumber = Mask ? MaskHelper.MaskMobileNumber(ReceiptMobileNumber) : ReceiptMobileNumber;
            // Business visits show receipt name, receipt number and email. Other visits show name,
            // number, id and points. An empty middle part leaves a four-space gap, which Replace
            // cuts to three, and Trim removes only the outer spaces.
            this.CustomerInfo = IsBusiness ?
                $"{ReceiptCustomerName}  {maskedReceiptMobileNumber}  {ReceiptEmailId}".Replace("   ", "  ").Trim() :
                $"{CustomerName}  {maskedMobileNumber}  {CustomerId}  {BasePoints + BonusPoints:N0} {Resx.AppResources.StringPoints}".Replace("   ", "  ").Trim();

            // Invoice
            this.InvoiceNumberToDisplay = !string.IsNullOrWhiteSpace(customerVisit.InvoiceLabelDescription) ? customerVisit.InvoiceLabelDescription + "-" + customerVisit.InvoiceNumber : customerVisit.InvoiceNumber;

            //User
            this.UserNameToDisplay = LoginIdHelper.GetLoginId(customerVisit.CheckOutUsername);

            // Total
            this.Total = PaymentAmount + Tip - RefundAmount;
            // Relies on Total, set just before. Example: PaymentAmount 100, Tip 10, RefundAmount 0
            // gives Total 110, and PaidAmount 110 makes Paid true.
            this.Paid = (customerVisit.PaidAmount - customerVisit.RefundAmount) >= Total;
            // Refund is allowed only while some paid amount is still unrefunded.
            this.CanRefund = customerVisit.PaidAmount > customerVisit.RefundAmount;
            // Void requires a charged amount, nothing paid yet, and VoidedDT still at its default
            // value (not voided).
            this.CanVoid = customerVisit.PaymentAmount > 0 &&
                customerVisit.PaidAmount <= 0 &&
                customerVisit.VoidedDT == default;
            // A null FeeMethod makes this false.
            this.CanPayLater = customerVisit.FeeMethod?.PaymentMethod == PaymentMethodTypes.ClearDues &&
                this.PaidAmount <= 0;

            // Automobile
            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
            IsJobcard = IsAutomobile && customerVisit.VisitType == VisitType.Jobcard;
            // The && short-circuit means VehicleServiceDetails is read only for automobile
            // businesses.
            IsTechnicianAssigned = IsAutomobile && !string.IsNullOrWhiteSpace(customerVisit.VehicleServiceDetails.TechnicianName);
            if (IsAutomobile)
            {
                if (!string.IsNullOrWhiteSpace(Status))
                {
                    // Cancelled, Completed and Waiting are shown as their enum names. Any other
                    // status is looked up as a resource key. A blank Status leaves VisitStatus
                    // unassigned here.
                    VisitStatus = Status == VisitStatuses.Cancelled.ToString() ?
                        VisitStatuses.Cancelled.ToString() :
                        Status == VisitStatuses.Completed.ToString() ?
                        VisitStatuses.Completed.ToString() :
                        Status == VisitStatuses.Waiting.ToString() ?
                        VisitStatuses.Waiting.ToString() : Resx.AppResources.ResourceManager.GetString(Status);
                }
                // Waiting, WorkInProgress and Cancelled are orange, Completed is green, and every
                // other status, Open included, is red.
                VisitStatusColor = Status == VisitStatuses.Waiting.ToString() ||
                    Status == VisitStatuses.WorkInProgress.ToString() ||
                    Status == VisitStatuses.Cancelled.ToString() ?
                        Color.DarkOrange :
                        Status == VisitStatuses.Completed.ToString() ?
                        Color.Green : Color.Red;
                // The status button shows for every automobile status except Completed and Open.
                ShowStatusButton = true;
                if (Status == VisitStatuses.Completed.ToString() ||
                    Status == VisitStatuses.Open.ToString())
                {
                    ShowStatusButton = false;
                }
            }
            else
            {
                ShowStatusButton = false;

                if (!string.IsNullOrWhiteSpace(Status))
                {
                    VisitStatus = Status == VisitStatuses.Completed.ToString() ?
                        VisitStatuses.Completed.ToString() : Resx.AppResources.ResourceManager.GetString(Status);
                }
                // Only Completed is green, and anything else is red.
                VisitStatusColor = Status == VisitStatuses.Completed.ToString() ? Color.Green : Color.Red;
            }

            // A null VehicleDetails counts as four-wheeler, because null is not equal to
            // TwoWheeler.
            this.IsFourWheeler = this.VehicleDetails?.VehicleType != VehicleTypes.TwoWheeler;

            // Show
            if (String.IsNullOrEmpty(customerVisit.InvoiceNumber))
            {
                // Writes the placeholder into the caller's customerVisit after
                // InvoiceNumberToDisplay was already built from the earlier value.
                customerVisit.InvoiceNumber = "-";
            }

            // Computed properties have no setter, so they are announced here explicitly.
            NotifyPropertyChanged("Profit");
            NotifyPropertyChanged("JobcardCreatedAT");
        }

        public bool CanVoid { get; private set; }

        public bool CanRefund { get; private set; }

        public bool CanPayLater { get; private set; }

        public bool Paid { get; private set; }

        public decimal Total { get; private set; }

        public string Service { get; private set; }

        public string PointsEarned { get; private set; }

        public string CustomerInfo { get; private set; }

        public string VisitStatus { get; private set; }

        public Color VisitStatusColor { get; set; }

        public bool ShowStatusButton { get; set; }

        public bool ShowResend { get; set; } = true;



        /// <summary>
        /// A paid visit can never become selected. Calling this on one always clears the selection
        /// and restores the theme background.
        /// </summary>
        public void SetSelection()
        {
            if (!Selected &&
                !Paid)
            {
                Selected = true;
                this.BGColor = Color.LightSkyBlue;
            }
            else
            {
                Selected = false;
                this.BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        public Color BGColor
        {
            get
            {
                return _bgColor;
            }
            set
            {
                _bgColor = value;
                NotifyPropertyChanged("BGColor");
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                NotifyPropertyChanged("Selected");
            }
        }

        public bool ShowProfit
        {
            get
            {
                return _showProfit;
            }
            set
            {
                _showProfit = value;
                NotifyPropertyChanged("ShowProfit");
            }
        }

        public bool IsAutomobile
        {
            get
            {
                return _isAutomobile;
            }
            set
            {
                _isAutomobile = value;
                NotifyPropertyChanged("IsAutomobile");
            }
        }

        public bool IsTechnicianAssigned
        {
            get
            {
                return _isTechnicianAssigned;
            }
            set
            {
                _isTechnicianAssigned = value;
                NotifyPropertyChanged("IsTechnicianAssigned");
            }
        }

        public bool IsFourWheeler
        {
            get
            {
                return _isFourWheeler;
            }
            set
            {
                _isFourWheeler = value;
                NotifyPropertyChanged("IsFourWheeler");
            }
        }

        public bool IsJobcard
        {
            get
            {
                return _isJobcard;
            }
            set
            {
                _isJobcard = value;
                NotifyPropertyChanged("IsJobcard");
            }
        }

        public string MaskedMobileNumber
        {
            get
            {
                return _maskedMobileNumber;
            }
            set
            {
                _maskedMobileNumber = value;
                NotifyPropertyChanged("MaskedMobileNumber");
            }
        }

        public bool Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                _mask = value;
                NotifyPropertyChanged("Mask");
            }
        }

        public string InvoiceNumberToDisplay
        {
            get
            {
                return _invoiceNumberToDisplay;
            }
            set
            {
                _invoiceNumberToDisplay = value;
                NotifyPropertyChanged("InvoiceNumberToDisplay");
            }
        }

        public string UserNameToDisplay
        {
            get
            {
                return _userNameToDisplay;
            }
            set
            {
                _userNameToDisplay = value;
                NotifyPropertyChanged("UserNameToDisplay");
            }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
