using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using Prism.Navigation;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>Job card item view model.</summary>
    public class JobCardItemViewModel : ServiceItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Copies the fields of the given item into this one, then raises the price notifications
        /// so bound views pick up the copied values.
        /// </summary>
        public void CopyData(ServiceItem visit)
        {

            Utils.Copy(this, visit);
            RefreshPriceAndTotalPriceInclusiveOfTax();
        }
        /// <summary>Gets or sets the item name.</summary>
        public string Name { get => base.Description; set { base.Description = value; NotifyPropertyChanged(@"Name"); } }


        /// <summary>Gets or sets the item total quantity.</summary>
        public decimal TotalQuantity { get => base.Quantity; set { base.Quantity = value; NotifyPropertyChanged(@"TotalQuantity"); } }

        /// <summary>Gets or sets the item price.</summary>
        public decimal ItemPrice { get => base.Price; set { if (base.Price != value) { base.Price = value; NotifyPropertyChanged(@"Price"); NotifyPropertyChanged(@"TotalPriceIncludingTax"); } } }



        /// <summary>Gets or sets the recalculated total price.
        /// </summary>
        public decimal RecalculatedTotalPrice { get => base.TotalPrice; set { base.TotalPrice = value; NotifyPropertyChanged(@"TotalPriceIncludingTax"); NotifyPropertyChanged(@"RecalculatedTotalPrice"); } }

        /// <summary>Gets the price inclusive of tax total.
        /// </summary>
        public decimal TotalPriceInctax => base.TotalPrice + base.TaxAmount;

        /// <summary>Occurs when property changed.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty name is the default, which tells bindings that every property may have changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = @"")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises change notices for "TotalPriceIncludingTax" and "Price", the names the setters
        /// above also raise.
        /// </summary>
        public void RefreshPriceAndTotalPriceInclusiveOfTax()
        {
            NotifyPropertyChanged(@"TotalPriceIncludingTax");
            NotifyPropertyChanged(@"Price");
        }
    }
}
