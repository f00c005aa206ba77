/*
 * Wraps a Product for list display by copying its data into this derived instance, and adds
 * selection state plus commands for details and quantity changes. Changing Selected notifies
 * bindings and also broadcasts a "ProductSelected" message with no payload, so listeners have to
 * re-read the selection themselves.
 */
using System.ComponentModel;
using System.Windows.Input;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ProductViewModel : Product, INotifyPropertyChanged
    {
        private bool _selected;
        private bool _isProduct;

        public bool SelectionEnabled { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CommandDetails { get; set; }
        public ICommand CommandDecrease { get; set; }
        public ICommand CommandIncrease { get; set; }

        /// <summary>
        /// This details-only variant always sets IsProduct to false, and the decrease and increase
        /// commands stay null.
        /// </summary>
        public ProductViewModel(ICommand commandDetails, Product product)
        {
            Utils.Copy(product, this);
            IsProduct = false;
            CommandDetails = commandDetails;
        }

        public ProductViewModel(ICommand commandDetails, ICommand commandDecrease, ICommand commandIncrease, Product product)
        {
            Utils.Copy(product, this);
            // IsProduct is true only for items that are neither materials nor services, and only
            // when the user has add or edit access.
            IsProduct = !product.IsMaterial && !product.Service && (UserControlHelper.UserHasAccessToAdd() || UserControlHelper.UserHasAccessToEdit());
            CommandDetails = commandDetails;
            CommandDecrease = commandDecrease;
            CommandIncrease = commandIncrease;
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
                // The message is sent on every assignment, even an unchanged one. The sender is
                // the shared LocalSettings.DummyObject, so subscribers must listen with an object
                // sender type and this message name.
                MessagingCenter.Send<object>(LocalSettings.DummyObject, "ProductSelected");
            }
        }

        public bool IsProduct
        {
            get => _isProduct;
            set
            {
                _isProduct = value;
                NotifyPropertyChanged(nameof(IsProduct));
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
