/*
 * Summarizes one conversation for a conversation list. The constructor builds a group key from the
 * participants, lists the participants other than the logged-in user, sets the muted flag, and
 * builds a last-message preview with a media icon. For messages the user sent, it sets sent and
 * seen colors. Every value is fixed at construction except Muted, which notifies on change.
 * LocalSettings.User must be set, since its Id is read directly.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;

    using Xamarin.Essentials;
    using Xamarin.Forms;

    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Struct;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Resx;

    public class MessageViewModel : INotifyPropertyChanged
    {
        private bool _muted;

        public ObservableCollection<MessageUser> MessageUsers { get; private set; } = new ObservableCollection<MessageUser>();

        public int Count { get; private set; }

        public bool ShowLastMessageStatus { get; private set; }

        public bool LastMessageFromSender { get; private set; }

        public string LastMessageIcon { get; private set; }

        public string LastMessageDescription { get; private set; }

        public string LastMessage { get; private set; }

        public string LastMessageDT { get; private set; }

        public string Group { get; private set; }

        public string SentColor { get; private set; }

        public string SeenColor { get; private set; }

        public MessageViewModel(int count,
            MessageData messageData)
        {
            // User ids are sorted before joining, so the same participants give the same key in
            // any order, for example ids 7 and 3 give "3,7".
            Group = string.Join(",",
                messageData.MessageUsers.Select(c => c.UserId)
                .OrderBy(d => d));

            // The participant list is sorted by name and excludes the logged-in user.
            foreach (var messageUser in messageData.MessageUsers.OrderBy(c => c.Name))
            {
                if (messageUser.UserId != LocalSettings.User.Id)
                {
                    MessageUsers.Add(messageUser);
                }
            }

            // The whole conversation shows as muted if any participant has muted it.
            Muted = messageData.MessageUsers.Any(c => c.Muted);

            // With more than two participants the sender's first name is prefixed, as in "Ann:
            // hi". Blank text gives an empty preview.
            this.LastMessage = !string.IsNullOrWhiteSpace(messageData.Message) ?
                messageData.MessageUsers.Count > 2 ?
                messageData.MessageUsers.FirstOrDefault(c => c.Sender)?.FirstName + ": " + messageData.Message :
                messageData.Message :
                string.Empty;
            // Checks run in the order audio, document, image, video, so only the first matching
            // type sets the icon. Audio replaces the text with the first media item's MediaInfo.
            // The other types keep the text and fall back to a localized label when it is blank.
            if (messageData.MediaList.Any(c => c.MediaType == MediaTypes.Audio))
            {
                ShowLastMessageStatus = true;
                this.LastMessageIcon = "\uF204";
                this.LastMessage = messageData.MediaList.FirstOrDefault()?.MediaInfo ?? string.Empty;
            }
            else if (messageData.MediaList.Any(c => c.MediaType == MediaTypes.Document))
            {
                ShowLastMessageStatus = true;
                this.LastMessageIcon = "\uF12E";
                this.LastMessage = string.IsNullOrWhiteSpace(LastMessage) ? AppResources.StringDocument : LastMessage;
            }
            else if (messageData.MediaList.Any(c => c.MediaType == MediaTypes.Image))
            {
                ShowLastMessageStatus = true;
                this.LastMessageIcon = "\uF148";
                this.LastMessage = string.IsNullOrWhiteSpace(LastMessage) ? AppResources.StringPhoto : LastMessage;
            }
            else if (messageData.MediaList.Any(c => c.MediaType == MediaTypes.Video))
            {
                ShowLastMessageStatus = true;
                this.LastMessageIcon = "\uF4CD";
                this.LastMessage = string.IsNullOrWhiteSpace(LastMessage) ? AppResources.StringVideo : LastMessage;
            }

            // Sent and seen colors are set only for the user's own last message and stay null
            // otherwise.
            LastMessageFromSender = messageData.UserId == LocalSettings.User.Id;
            if (LastMessageFromSender)
            {
                // Stays Silver until every non-sender has a SeenAt value.
                this.SeenColor = messageData.MessageUsers.Any(c => !c.Sender && c.SeenAt == default) == true ?
                    "Silver" : "LimeGreen";
                this.SentColor = messageData.Sent ? "LimeGreen" : "Silver";
            }

            this.LastMessageDT = messageData.MessageDT.GetLocalDateString("MMM dd, HH:mm") ?? "";

            Count = count;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Muted
        {
            get
            {
                return this._muted;
            }
            set
            {
                _muted = value;
                NotifyPropertyChanged("Muted");
            }
        }

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
