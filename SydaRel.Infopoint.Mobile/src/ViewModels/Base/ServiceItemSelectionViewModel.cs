/*
 * Wraps a service item for a selection list. It computes how much quantity is still refundable and
 * whether the item can be selected at all. Each Selected assignment notifies bindings and sends
 * "ServiceItemSelected" with this instance as the payload.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using System.ComponentModel;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ServiceItemSelectionViewModel : ServiceItem, INotifyPropertyChanged
    {
        private bool _selected;

        // Extended Properties
        public bool IsTip { get; set; }
        public bool CanSelect { get; set; }
        public decimal RefundableQuantity { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ServiceItemSelectionViewModel(ServiceItem serviceItem)
        {
            // Computed from the input before the copy. For example, a quantity of 3 with 1
            // refunded gives 2 and is selectable, while 3 with 3 refunded gives 0 and is not.
            RefundableQuantity = serviceItem.Quantity - serviceItem.RefundQuantity;
            CanSelect = RefundableQuantity > 0;
            Utils.Copy(serviceItem, this);
        }

        public void SetSelection()
        {
            Selected = !Selected;
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                NotifyPropertyChanged(nameof(Selected));
                // Sent on every assignment, including a repeated value. The payload tells
                // listeners which item changed.
                MessagingCenter.Send<object, ServiceItemSelectionViewModel>(LocalSettings.DummyObject, "ServiceItemSelected", this);
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
