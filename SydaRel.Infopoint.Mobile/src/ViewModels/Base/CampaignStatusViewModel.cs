/*
 * Holds one campaign status name with a selected flag for binding. Only Selected raises
 * PropertyChanged, so later changes to Status are not announced.
 */
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class CampaignStatusViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Status { get; set; }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                NotifyPropertyChanged(nameof(Selected));
            }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
