/*
 * Represents one payout row: amounts, visit ids and settlement state copied in at construction,
 * plus a background color that changes when an admin selects an unsettled row. Status text and
 * CanPay are fixed in the constructor and do not follow later changes to Settled. Selection
 * affects only this instance's own flag and color.
 */
using SydaRel.Infopoint.Mobile.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Prism.Mvvm;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class PayoutViewModel : BindableBase, INotifyPropertyChanged
    {
        private Color _bgColor;

        public int Visits { get; set; }
        public bool Settled { get; set; }
        public bool Selected { get; set; }
        public bool CanPay { get; set; }
        public string Status { get; set; }
        public string TransactionStatus { get; set; }
        public string Confirmation { get; set; }
        public decimal Spend { get; set; }
        public decimal Discount { get; set; }
        public decimal Tax { get; set; }
        public decimal Fees { get; set; }
        public decimal FeesPaid { get; set; }
        public decimal Cash { get; set; }
        public decimal Payout { get; set; }
        public DateTime Date { get; set; }
        private ObservableCollection<PayoutAmountViewModel> _payoutAmount = new ObservableCollection<PayoutAmountViewModel>();
        public List<string> VisitIds { get; set; }
        /// <summary>
        /// This event is declared here alongside the one BindableBase supplies. BGColor notifies
        /// through this event, while PayoutAmount notifies through BindableBase's SetProperty.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public PayoutViewModel(List<string> visitIds,
            string confirmation,
            string transactionStatus,
            DateTime date,
            bool settled,
            int visits,
            decimal spend,
            decimal discount,
            decimal tax,
            decimal fees,
            decimal feesPaid,
            decimal cash,
            decimal payout,
            ObservableCollection<PayoutAmountViewModel> payoutAmountViewModels)
        {
            // ToList makes a separate list, so later changes to the caller's list do not reach
            // VisitIds. A null visitIds throws here.
            VisitIds = visitIds.ToList();
            Confirmation = confirmation;
            TransactionStatus = transactionStatus;
            Date = date;
            // The localized Paid or Unpaid text is chosen once, from the settled argument.
            Status = settled ? AppResources.StringPaid : AppResources.StringUnpaid;
            Settled = settled;
            Spend = spend;
            Visits = visits;
            Discount = discount;
            Tax = tax;
            Fees = fees;
            FeesPaid = feesPaid;
            Cash = cash;
            Payout = payout;
            // The default background follows the app's current theme: black in dark mode, white
            // otherwise.
            BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            // Paying is allowed only for admins, and only on unsettled rows.
            CanPay = App.Admin && !settled;
            // The caller's collection reference is stored as is, not copied.
            PayoutAmount = payoutAmountViewModels;
        }

        /// <summary>
        /// A row becomes selected only when it is currently unselected, the user is an admin and
        /// the row is unsettled. Any other case deselects it and restores the theme background, so
        /// a non-admin tap always leaves the row unselected.
        /// </summary>
        public void SetSelection()
        {
            if (!Selected && App.Admin && !Settled)
            {
                Selected = true;
                BGColor = Color.LightSkyBlue;
            }
            else
            {
                Selected = false;
                BGColor = Application.Current.RequestedTheme == OSAppTheme.Dark ? Color.Black : Color.White;
            }
        }

        public Color BGColor
        {
            get => _bgColor;
            set
            {
                _bgColor = value;
                NotifyPropertyChanged(nameof(BGColor));
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<PayoutAmountViewModel> PayoutAmount
        {
            get => _payoutAmount;
            set => SetProperty(ref _payoutAmount, value);
        }
    }
}
