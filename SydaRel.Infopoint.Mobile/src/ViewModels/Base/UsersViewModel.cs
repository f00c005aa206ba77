/*
 * Pairs a user profile with a display id derived from the profile's id by
 * LoginIdHelper.GetLoginId. DisplayId notifies bindings when set.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class UsersViewModel : INotifyPropertyChanged
    {
        private string _displayId;

        public UserProfile User { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        public UsersViewModel(UserProfile user)
        {
            User = user;
            // Set to empty first, so a null user yields "" rather than null.
            DisplayId = string.Empty;

            if (user != null)
            {
                DisplayId = LoginIdHelper.GetLoginId(user.Id);
            }
        }

        public string DisplayId
        {
            get => _displayId;
            set
            {
                _displayId = value;
                NotifyPropertyChanged(nameof(DisplayId));
            }
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
