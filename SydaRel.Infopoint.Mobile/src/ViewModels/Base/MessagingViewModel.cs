/*
 * Builds the display state for one chat message bubble from a MessageData record that it copies
 * into itself. The constructor works out flags for text, media kind, reply preview and read
 * status. It then picks the alignment, colors and grid widths according to whether the local user
 * sent the message. SetMessagingMedia fills SelectedMediaList and runs any pending media loads at
 * the same time. After construction, ShowMenu rearranges the action icons. The width, column,
 * color, time and playing properties raise PropertyChanged, but the flags with private setters do
 * not.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
    using System.Threading.Tasks;
    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Struct;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Helpers;
    using SydaRel.Infopoint.Mobile.Interfaces;
    using SydaRel.Infopoint.Mobile.Resx;

    using Xamarin.Essentials;
	using Xamarin.Forms;

    public class MessagingViewModel : MessageData, INotifyPropertyChanged
	{
		/// <summary>
		/// These flags and values are set only in the constructor and never raise PropertyChanged,
		/// so a later change to them would not reach a bound view.
		/// </summary>
		public bool ShowMessage { get; private set; } = false;
		public bool ShowReplyImage { get; private set; } = false;
        public bool ShowSeparator { get; private set; } = false;
        public bool Sender { get; private set; } = false;
        public bool ShowName { get; private set; } = false;
        public bool HasImage { get; private set; } = false;
        public bool IsReply { get; private set; } = false;
        public bool IsReplyAudio { get; private set; } = false;
        public bool IsReplyVideo { get; private set; } = false;
        public bool IsReplyNewsArticle { get; private set; } = false;
        public bool IsReplyDocument { get; private set; } = false;
        public bool IsAudio { get; private set; } = false;
        public bool IsNewsArticle { get; private set; } = false;
        public bool IsDocument { get; private set; } = false;
        public int Column { get; private set; } = 0;
        public int IconColumn { get; private set; } = 0;
		public string ReplyMessageTime { get; private set; } = null;
		public string ReplyAudioDuration { get; private set; } = null;
        public string MessageId { get; private set; } = null;
        public string FromUser { get; private set; } = null;
        public ImageSource ReplyImageSource { get; private set; } = null;
        public LayoutOptions Alignment { get; private set; } = LayoutOptions.End;
        public Color BGColor { get; private set; } = Color.Transparent;
        public Color BorderColor { get; private set; } = Color.Transparent;
		public Color TextColor { get; private set; } = Color.Black;

		public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<MessageMediaViewModel> SelectedMediaList { get; private set; } = new ObservableCollection<MessageMediaViewModel>();

        /// <summary>
        /// Throws if messageData is null, because it is dereferenced after the guarded copy. When
        /// the local user is not the sender, MessageUsers must contain an entry marked Sender, or
        /// First throws.
        /// </summary>
        public MessagingViewModel(IMediaService mediaService, MessageData messageData, bool showDate)
        {
            if (messageData != null)
            {
                // Later steps read this.Sent, this.ReplyMessageDT, this.ReplyMessageText, this.Id
                // and base.MediaList, which nothing else here sets, so their values must come from
                // this copy.
                Utils.Copy(messageData, this);
            }

            ShowMessage = true;
            if (messageData.MediaList?.Any() ?? false)
            {
                // The returned task is not awaited. The method runs synchronously up to its first
                // incomplete await, and the rest of the media loading continues after the
                // constructor returns.
                SetMessagingMedia(mediaService);
                if (string.IsNullOrWhiteSpace(messageData.Message))
                {
                    ShowSeparator = false;
                    ShowMessage = false;
                }
                else ShowSeparator = true;
            }

            MessageId = messageData.Id;
            MessageTime = showDate ? messageData.MessageDT.GetLocalDateString("MMM dd, HH:mm") : string.Empty;
            MessageSent = this.Sent;
            // Seen is true when every non-sender user has a non-default SeenAt. For example, with
            // two recipients of whom one has never seen the message, the result is false. With an
            // empty MessageUsers list the result is true.
            Seen = !messageData.MessageUsers.Any(c => !c.Sender && c.SeenAt == default);
            Sender = messageData.UserId == LocalSettings.User.Id;
            IsAudio = messageData.MediaList?.Any(c => c.MediaType == MediaTypes.Audio) ?? false;
            // This takes the MediaInfo of the first media item whatever its type, so it is only a
            // duration when that item is audio.
            AudioMessageTimer = messageData.MediaList?.FirstOrDefault()?.MediaInfo ?? string.Empty;
            IsDocument = messageData.MediaList?.Any(c => c.MediaType == MediaTypes.Document) ?? false;

            IsReply = !string.IsNullOrWhiteSpace(messageData.ReplyMessageId);
            if (!IsReply)
            {
                // HasImage counts any non-audio media, including video and documents, and it stays
                // false for replies. ShowMenu uses it to decide whether to measure media widths.
                HasImage = messageData.MediaList?.Any(c => c.MediaType != MediaTypes.Audio) ?? false;
            }
            else
            {
                // The reply's media flags come from the LocalSettings.Messages cache. If the
                // replied-to message is not cached, all four stay false or null and the text
                // fallback below shows the photo label.
                if (!string.IsNullOrWhiteSpace(messageData.ReplyMessageId) && LocalSettings.Messages.ContainsKey(messageData.ReplyMessageId))
                {
                    IsReplyDocument = LocalSettings.Messages[messageData.ReplyMessageId].MediaList?.Any(c => c.MediaType == MediaTypes.Document) ?? false;
                    IsReplyVideo = LocalSettings.Messages[messageData.ReplyMessageId].MediaList?.Any(c => c.MediaType == MediaTypes.Video) ?? false;
                    IsReplyAudio = LocalSettings.Messages[messageData.ReplyMessageId].MediaList?.Any(c => c.MediaType == MediaTypes.Audio) ?? false;
                    ReplyAudioDuration = LocalSettings.Messages[messageData.ReplyMessageId].MediaList?.FirstOrDefault()?.MediaInfo ?? string.Empty;
                }

                ReplyMessageTime = this.ReplyMessageDT.GetLocalDateString("MMM dd, HH:mm");
                ShowReplyImage = !string.IsNullOrWhiteSpace(messageData.ReplyMedia);

                if (ShowReplyImage)
                {
                    // ReplyMedia starting with "http" is loaded as a URI. Any other value is
                    // treated as Base64 image bytes.
                    if (messageData.ReplyMedia.StartsWith("http"))
                    {
                        ReplyImageSource = ImageSource.FromUri(new Uri(messageData.ReplyMedia));
                    }
                    else ReplyImageSource = ImageSource.FromStream(() =>
                    {
                        MemoryStream ms = new MemoryStream(Convert.FromBase64String(messageData.ReplyMedia));
                        ms.Seek(0, SeekOrigin.Begin);
                        return ms;
                    });
                }

                // In a reply, the separator between the preview and the text is shown only when
                // the message has its own text.
                ShowSeparator = !string.IsNullOrWhiteSpace(messageData.Message);

                // When the reply has no text, a label stands in, with video checked before
                // document and photo as the fallback. Each label starts with an icon-font glyph.
                if (string.IsNullOrWhiteSpace(this.ReplyMessageText))
                {
                    if (IsReplyVideo)
                    {
                        this.ReplyMessageText = $"\uF4CD {AppResources.StringVideo}";
                    }
                    else if (IsReplyDocument)
                    {
                        this.ReplyMessageText = $"\uF12E {AppResources.StringDocument}";
                    }
                    else this.ReplyMessageText = $"\uF148 {AppResources.StringPhoto}";
                }
            }

            // This check comes last, so a blank message hides the text and separator whatever the
            // media or reply branches set above.
            if (string.IsNullOrWhiteSpace(messageData.Message))
            {
                ShowSeparator = false;
                ShowMessage = false;
            }

            // Sent bubbles align right with a 25/75 column split and light blue fill, and received
            // ones align left with a 75/25 split and gray fill. ShowMenu restores these same
            // widths when the menu closes.
            if (Sender)
            {
                IconCol1Width = GridLength.Auto;
                IconCol2Width = GridLength.Star;
                IconColumn = 0;
                IconForwardColumn = 2;
                IconReplyColumn = 1;
                IconDeleteColumn = 0;
                Column = 1;
                FromUser = string.Empty;
                Alignment = LayoutOptions.End;
                BGColor = Color.LightSkyBlue;
                BorderColor = Color.LightSkyBlue;
                TextColor = Color.Black;
                ShowName = false;
                Col1Width = new GridLength(25, GridUnitType.Star);
                Col2Width = new GridLength(75, GridUnitType.Star);
            }
            else
            {
                IconCol1Width = GridLength.Star;
                IconCol2Width = GridLength.Auto;
                IconColumn = 1; 
                IconForwardColumn = 0;
                IconReplyColumn = 1;
                IconDeleteColumn = 2;
                Column = 0;
                FromUser = messageData.MessageUsers.First(c => c.Sender).FirstName;
                Alignment = LayoutOptions.Start;
                BGColor = Color.DimGray;
                BorderColor = Color.DimGray;
                TextColor = Color.White;
                // The name is shown only when GroupId lists more than two comma-separated members.
                // For example, "a,b,c" gives 3 and shows the name, while "a,b" gives 2 and hides
                // it.
                ShowName = messageData.GroupId.Split(",".ToCharArray()).Length > 2;
                Col1Width = new GridLength(75, GridUnitType.Star);
                Col2Width = new GridLength(25, GridUnitType.Star);
            }
        }

		/// <summary>
		/// Fetches media view models for this message and appends each one to SelectedMediaList.
		/// Items still loading get a deferred LoadMedia call, and local videos get a thumbnail
		/// right away.
		/// </summary>
		private async Task SetMessagingMedia(IMediaService mediaService)
		{
			if (base.MediaList?.Any() ?? false)
			{
                var messageMediaList = await Utils.GetMessagingMedia(this.Id, base.MediaList, false);

                // Loads are collected as Func<Task> so none of them starts before the loop ends;
                // all of them then start together at the WhenAll below.
                List<Func<Task>> tasks = new List<Func<Task>>();


                foreach (var media in messageMediaList)
                {
                    SelectedMediaList.Add(media);
                    // The lambda captures the loop variable, which C# scopes per iteration, so
                    // each deferred load targets its own media item.
                    if (media.Loading) tasks.Add(() => media.LoadMedia(mediaService));
                    else if (media.IsVideo)
                    {
                        var videoInfo = mediaService.GetVideoInfo(media.MediaPathLocal);
                        // The null-conditionals skip a null info or thumbnail, and an empty byte
                        // array leaves Thumbnail unset.
                        if (videoInfo?.Thumbnail?.Length > 0)
                        {
                            media.ThumbnailBytes = videoInfo.Thumbnail;
                            // Each load gets a new MemoryStream over the same bytes, so the image
                            // can be decoded more than once.
                            media.Thumbnail = ImageSource.FromStream(() =>
                            {
                                MemoryStream ms = new MemoryStream(videoInfo.Thumbnail);
                                ms.Seek(0, SeekOrigin.Begin);
                                return ms;
                            });
                        }
                    }
                }

				if (tasks.Any()) await Task.WhenAll(tasks.Select(task => task()).ToArray());
			}
		}

        bool _isPlaying = false;
        public bool IsPlaying
        {
            get => _isPlaying;
            set { _isPlaying = value; NotifyPropertyChanged(); }
        }
        bool _showMenu = false;
        /// <summary>
        /// Opening the menu swaps the bubble columns to Auto/Star. If the images are too wide, the
        /// delete icon drops to a second row. Closing it resets row spacing and the column widths
        /// to their constructor values.
        /// </summary>
        public bool ShowMenu
        {
            get => _showMenu;
            set
            {
                _showMenu = value;
                if (_showMenu)
                {
                    Col1Width = Sender ? GridLength.Auto : GridLength.Star;
                    Col2Width = Sender ? GridLength.Star : GridLength.Auto;
                    if (HasImage)
                    {
                        // Each image is scaled to a 133-unit height and the widths are summed. For
                        // example, two 1200×900 images give about 177 each, or 355 in total. On a
                        // 1080-pixel screen at density 2.625 the limit is 411 × 0.67 ≈ 276, so the
                        // icons wrap.
                        if (MediaList.Sum(c => 133d / c.Height * c.Width) >= DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * 0.67d)
                        {
                            MenuRowSpacing = 15;
                            IconDeleteRow = 1;
                            if (Sender)
                            {
                                IconCol1Width = new GridLength(25, GridUnitType.Star);
                                IconCol2Width = new GridLength(75, GridUnitType.Star);
                                IconForwardColumn = 1;
                                IconReplyColumn = 0;
                                IconDeleteColumn = 1;
                            }
                            else
                            {
                                IconDeleteColumn = 0;
                                IconCol2Width = new GridLength(25, GridUnitType.Star);
                                IconCol1Width = new GridLength(75, GridUnitType.Star);
                            }
                        }
                    }
                }
                else
                {
                    MenuRowSpacing = 0;
                    if (Sender)
                    {
                        IconCol1Width = GridLength.Auto;
                        IconCol2Width = GridLength.Star;
                        Col1Width = new GridLength(25, GridUnitType.Star);
                        Col2Width = new GridLength(75, GridUnitType.Star);
                    }
                    else
                    {
                        Col1Width = new GridLength(75, GridUnitType.Star);
                        Col2Width = new GridLength(25, GridUnitType.Star);
                        IconCol1Width = GridLength.Star;
                        IconCol2Width = GridLength.Auto;
                    }
                }
                NotifyPropertyChanged();
            }
        }

        bool _seen;
        public bool Seen
        {
            get => _seen;
            // Only SeenAtColor raises PropertyChanged here; setting Seen itself sends no
            // notification.
            set
            {
                _seen = value;
                SeenAtColor = _seen ? Color.LimeGreen : Color.Silver;
            }
        }
        Color _seenAtColor;
        public Color SeenAtColor
        {
            get => _seenAtColor;
            set
            {
                _seenAtColor = value;
                NotifyPropertyChanged();
            }
        }
        bool _messageSent;
        public bool MessageSent
        {
            get => _messageSent;
            // As with Seen, the notification comes from the color setter: green once sent, silver
            // otherwise.
            set
            {
                _messageSent = value;
                MessageSentColor = _messageSent ? Color.LimeGreen : Color.Silver;
            }
        }
        Color _messageSentColor;
        public Color MessageSentColor
        {
            get => _messageSentColor;
            set
            {
                _messageSentColor = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// An implicit conversion from double turns 0 into an absolute zero width until the
        /// constructor assigns a real value.
        /// </summary>
        GridLength _col1Width = 0;
        public GridLength Col1Width
        {
            get => _col1Width;
            set
            {
                _col1Width = value;
                NotifyPropertyChanged();
            }
        }

        GridLength _col2Width = 0;
        public GridLength Col2Width
        {
            get => _col2Width;
            set
            {
                _col2Width = value;
                NotifyPropertyChanged();
            }
        }
        GridLength _iconCol1Width = 0;
        public GridLength IconCol1Width
        {
            get => _iconCol1Width;
            set
            {
                _iconCol1Width = value;
                NotifyPropertyChanged();
            }
        }
        GridLength _iconCol2Width = 0;
        public GridLength IconCol2Width
        {
            get => _iconCol2Width;
            set
            {
                _iconCol2Width = value;
                NotifyPropertyChanged();
            }
        }
        string _messageTime = null;
        public string MessageTime
        {
            get => _messageTime;
            set
            {
                _messageTime = value;
                NotifyPropertyChanged();
            }
        }
        string _audioMessageTimer = null;

        public string AudioMessageTimer
        {
            get => _audioMessageTimer;
            set
            {
                _audioMessageTimer = value;
                NotifyPropertyChanged();
            }
        }
        int _iconForwardColumn = 0;
        public int IconForwardColumn
        {
            get => _iconForwardColumn;
            set
            {
                _iconForwardColumn = value;
                NotifyPropertyChanged();
            }
        }
        int _iconReplyColumn = 0;
        public int IconReplyColumn
        {
            get => _iconReplyColumn;
            set
            {
                _iconReplyColumn = value;
                NotifyPropertyChanged();
            }
        }
        int _iconDeleteColumn = 0;
        public int IconDeleteColumn
        {
            get => _iconDeleteColumn;
            set
            {
                _iconDeleteColumn = value;
                NotifyPropertyChanged();
            }
        }
        int _iconDeleteRow = 0;
        public int IconDeleteRow
        {
            get => _iconDeleteRow;
            set
            {
                _iconDeleteRow = value;
                NotifyPropertyChanged();
            }
        }
        double _menuRowSpacing = 0;
        public double MenuRowSpacing
        {
            get => _menuRowSpacing;
            set
            {
                _menuRowSpacing = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so every setter above reports
        /// itself without a string literal.
        /// </summary>
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
