/*
 * Wraps a branch location for a selection list by copying its data in, and adds a notifying
 * Selected flag plus the id of the owning business for grouping.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class SelectBranchViewModel : BranchLocation, INotifyPropertyChanged
    {
        private bool _selected;

        // Grouping
        public string BusinessId { get; set; }

        // On UI
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The business id comes from the caller rather than from the branch, which lets lists
        /// group branches under their business.
        /// </summary>
        public SelectBranchViewModel(string businessId, BranchLocation branch, bool selected)
        {
            BusinessId = businessId;
            Utils.Copy(branch, this);
            Selected = selected;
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
