/*
 * Wraps a staff member for selection lists by copying the staff data in, and adds a Selected flag
 * that notifies bindings.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ServiceStaffViewModel : ServiceStaff, INotifyPropertyChanged
    {
        private bool _selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public ServiceStaffViewModel(ServiceStaff serviceStaff, bool selected)
        {
            // Selected is set before the copy. A null staff member gives an instance with only
            // Selected set.
            Selected = selected;
            if (serviceStaff != null)
            {
                Utils.Copy(serviceStaff, this);
            }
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
