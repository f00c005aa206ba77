/*
 * Wraps a campaign product for a selection list by copying its fields in, and keeps an optional
 * reference to the full Product and a details command. SetSelection flips Selected, which notifies
 * bindings.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using System.ComponentModel;
using System.Windows.Input;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class SelectProductViewModel : CampaignProduct, INotifyPropertyChanged
    {
        private bool _selected;
        public Product Product { get; private set; }

        public ICommand CommandDetails { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public SelectProductViewModel(ICommand commandDetails, CampaignProduct campaignProduct, Product product = null)
        {
            CommandDetails = commandDetails;
            // Product stays null when none is passed, and its private setter means only this
            // constructor assigns it.
            Product = product;
            Utils.Copy(campaignProduct, this);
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
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
