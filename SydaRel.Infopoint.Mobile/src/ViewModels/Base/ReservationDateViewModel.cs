/*
 * Holds one selectable reservation date together with a count, and notifies bindings when the
 * count or the selection changes. SetSelection flips the Selected flag.
 */
using System;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ReservationDateViewModel : INotifyPropertyChanged
    {
        private int _count;
        private bool _selected;

        public DateTime Date { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public ReservationDateViewModel(DateTime date, int count)
        {
            // The value is rebuilt field by field to mark it DateTimeKind.Local without converting
            // it, and fractional seconds are dropped. For example, 10:15:30.500 UTC becomes
            // 10:15:30 Local, keeping the same clock digits.
            Date = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, DateTimeKind.Local);
            Count = count;
        }

        public void SetSelection()
        {
            Selected = !Selected;
        }

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                NotifyPropertyChanged(nameof(Count));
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
