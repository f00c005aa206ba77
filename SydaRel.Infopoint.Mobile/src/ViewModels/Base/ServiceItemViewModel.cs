/*
 * Display model for one line of a service bill: quantity text, description, prices, tax and the
 * staff attached to the line. The constructor formats the quantity and tax labels and derives the
 * total including tax. Staff selection, icon visibility, icon color and staff name notify bindings
 * when set, while the other properties do not.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Resx;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ServiceItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// This uses System.Drawing.Color, not the Xamarin.Forms type, and defaults to RoyalBlue.
        /// </summary>
        private System.Drawing.Color _serviceStaffIconColor = System.Drawing.Color.RoyalBlue;
        /// <summary>
        /// Starts as an empty list, so readers see an empty list rather than null until it is
        /// replaced.
        /// </summary>
        private List<ServiceItemStaff> _selectedServiceStaffs = new List<ServiceItemStaff>();
        private bool _showServiceStaffIcon;
        private string _selectedServiceStaffName;

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Discount { get; set; }
        public bool RedeemPoints { get; set; }
        public string ProductId { get; set; }
        public string Quantity { get; set; }
        public string Description { get; set; }
        public string DescriptionDetail { get; set; }
        public decimal Price { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal TaxPercent { get; set; }
        public decimal TotalProductAmount { get; set; }
        public string TaxPercentDesc { get; set; }
        public List<ServiceItemStaff> SelectedServiceStaffs
        {
            get { return _selectedServiceStaffs; }
            set
            {
                _selectedServiceStaffs = value;
                NotifyPropertyChanged("SelectedServiceStaffs");
            }
        }

        public bool ShowServiceStaffIcon
        {
            get { return _showServiceStaffIcon; }
            set
            {
                _showServiceStaffIcon = value;
                NotifyPropertyChanged("ShowServiceStaffIcon");
            }
        }

        public Color ServiceStaffIconColor
        {
            get
            {
                return _serviceStaffIconColor;
            }
            set
            {
                _serviceStaffIconColor = value;
                NotifyPropertyChanged("ServiceStaffIconColor");
            }
        }
        public string SelectedServiceStaffName
        {
            get { return _selectedServiceStaffName; }
            set
            {
                _selectedServiceStaffName = value;
                NotifyPropertyChanged("SelectedServiceStaffName");
            }
        }


        public ServiceItemViewModel(decimal quantity, string description, string descriptionDetail, decimal price, decimal totalPrice, bool discount, decimal taxPercent = 0m)
        {
            // Zero or negative quantities show as blank text: 2 becomes "2", while 0 becomes "".
            Quantity = quantity > 0 ? quantity.ToString() : string.Empty;
            Description = description;
            DescriptionDetail = descriptionDetail;
            Price = price;
            TotalPrice = totalPrice;
            Discount = discount;
            TaxPercent = taxPercent;
            // The percent is divided by 100 because the P format multiplies by 100. For example,
            // 18 becomes 0.18 and is shown as about "+ 18.00 %" followed by the tax word, with
            // exact spacing depending on culture.
            TaxPercentDesc = taxPercent > 0 ? string.Format("+ {0:P2} {1}", taxPercent / 100m, AppResources.StringTax) : string.Empty;
            // The tax is rounded to two decimals before it is added. For example, 99.99 at 18%
            // gives 17.9982, which rounds to 18.00, for a total of 117.99.
            TotalProductAmount = TotalPrice + Math.Round(TotalPrice * taxPercent / 100m, 2);
        }
    }
}
