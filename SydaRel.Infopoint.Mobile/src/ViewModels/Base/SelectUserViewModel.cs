/*
 * Adapts a message user for selection lists, adding selection, a mobile number and an icon string,
 * all of which notify bindings. Data comes in by copying from a MessageUser and goes out through
 * GetUser, which copies into a fresh MessageUser. Callers therefore get a plain object rather than
 * this view model.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using System.ComponentModel;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class SelectUserViewModel : MessageUser, INotifyPropertyChanged
    {
        private bool _selected;
        private string _mobile;
        private string _userTypeIcon;

        public bool Entry { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaves every field at its default, including a null UserTypeIcon.
        /// </summary>
        public SelectUserViewModel()
        {
        }

        public SelectUserViewModel(MessageUser user)
        {
            // A null user is allowed. The copy is skipped, but the icon is still set.
            if (user != null)
            {
                Utils.Copy(user, this);
            }

            // Every instance built through this constructor gets the same fixed icon string.
            UserTypeIcon = "\uF007";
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

        public string Mobile
        {
            get => _mobile;
            set
            {
                _mobile = value;
                NotifyPropertyChanged(nameof(Mobile));
            }
        }

        public string UserTypeIcon
        {
            get => _userTypeIcon;
            set
            {
                _userTypeIcon = value;
                NotifyPropertyChanged(nameof(UserTypeIcon));
            }
        }

        /// <summary>
        /// Copies onto a new MessageUser, so later changes to the returned object do not affect
        /// this instance.
        /// </summary>
        public MessageUser GetUser()
        {
            var user = new MessageUser();
            Utils.Copy(this, user);
            return user;
        }

        void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
