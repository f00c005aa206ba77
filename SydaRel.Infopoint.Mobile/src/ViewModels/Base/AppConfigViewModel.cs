/*
 * Holds one named setting with a description, a length limit, four type flags and one value slot
 * per type, for binding. Only the four value slots raise PropertyChanged when set; the name,
 * description, limit and flags are plain auto-properties.
 */
using System.ComponentModel;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class AppConfigViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int MaxLength { get; set; }
        public bool IsBool { get; set; }
        public bool IsInteger { get; set; }
        public bool IsDouble { get; set; }
        public bool IsString { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// The four typed values are separate fields. Setting one changes neither the others nor
        /// the type flags, so whoever fills this object must keep the flags and the value in use in
        /// agreement.
        /// </summary>
        private int _intValue;
        public int IntValue
        {
            get { return _intValue; }
            set 
            { 
                _intValue = value;
                NotifyPropertyChanged(nameof(IntValue));
            }
        }

        private bool _boolValue;
        public bool BoolValue
        {
            get { return _boolValue; }
            set 
            { 
                _boolValue = value;
                NotifyPropertyChanged(nameof(BoolValue));
            }
        }

        private double _doubleValue;
        public double DoubleValue
        {
            get { return _doubleValue; }
            set 
            { 
                _doubleValue = value;
                NotifyPropertyChanged(nameof(DoubleValue));
            }
        }

        private string _stringValue;
        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                _stringValue = value;
                NotifyPropertyChanged(nameof(StringValue));
            }
        }

        /// <summary>
        /// Fires on every assignment, even when the value is unchanged, and does nothing without a
        /// subscriber.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
