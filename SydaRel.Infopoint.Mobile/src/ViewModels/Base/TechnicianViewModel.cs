/*
 * Holds a technician's name, id, status and selection flag for display. Each property raises a
 * change notification on every set, even when the value is unchanged.
 */
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class TechnicianViewModel : INotifyPropertyChanged
    {
        private string _technitianName;
        private string _technicianId;
        private string _status;
        private bool _isSelected;

        /// <summary>
        /// Bindings must use the property name exactly as spelled here, because nameof raises the
        /// notification under that name.
        /// </summary>
        public string TechnitianName
        {
            get => _technitianName;
            set
            {
                _technitianName = value;
                NotifyPropertyChanged(nameof(TechnitianName));
            }
        }

        public string TechnicianId
        {
            get => _technicianId;
            set
            {
                _technicianId = value;
                NotifyPropertyChanged(nameof(TechnicianId));
            }
        }

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                NotifyPropertyChanged(nameof(Status));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
