/*
 * Represents a selectable customer segment with a name, a value, tiers and a count. Each Selected
 * assignment notifies bindings and broadcasts "TargetCustomersCount" with no payload, prompting
 * listeners to recompute. Count only notifies bindings.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class SegmentViewModel : INotifyPropertyChanged
    {
        private bool _selected;
        private long _count;

        public string Name { get; set; }
        public string Value { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public List<LocalityTier> Tiers { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                NotifyPropertyChanged(nameof(Selected));
                // Sent on every assignment, even with the same value, so setting many segments in
                // a loop sends one message per item.
                MessagingCenter.Send<object>(LocalSettings.DummyObject, "TargetCustomersCount");
            }
        }

        public long Count
        {
            get => _count;
            set
            {
                _count = value;
                NotifyPropertyChanged(nameof(Count));
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
