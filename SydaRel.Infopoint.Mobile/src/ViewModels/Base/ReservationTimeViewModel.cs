/*
 * Holds one selectable reservation time slot, with a Selected flag that SetSelection flips and
 * that notifies bindings.
 */
using System;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ReservationTimeViewModel : INotifyPropertyChanged
    {
        private bool _selected;

        public DateTime Time { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public ReservationTimeViewModel(DateTime time)
        {
            // Keeps the same clock fields and forces Kind to Local with no time-zone conversion.
            // Any fraction of a second is discarded.
            Time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Local);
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
