/*
 * Runs a chat screen: it composes and sends messages with text, images, videos, documents,
 * recorded audio or a quoted reply, and shows the messages of one conversation group. Stored
 * messages live in LocalSettings.Messages, keyed by id, and the bound Messages collection holds
 * view models built from them. Sending goes through LocalSettings.HubMessaging. Updates for new
 * messages, seen times and sent confirmations arrive through MessagingCenter handlers that
 * OnNavigatedTo registers. Changes to composer state end in SetMessage, which recomputes CanSend.
 * The _returnFromPage flag is set before a child page opens, so OnNavigatedTo and OnNavigatedFrom
 * keep the loaded conversation and its subscriptions across that round trip.
 */
using Acr.UserDialogs;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AppCenter.Crashes;
using MediaManager;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Plugin.AudioRecorder;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// Most handlers clear CanNavigate while they work, which disables the CanNavigate-gated
    /// commands, and set it back at their end or in a finally block.
    /// </summary>
    public class MessagingPageViewModel : ViewModelBase
    {
        #region "Members"

        private string _message;
        private bool _isImage;
        private bool _enableAdd;
        private bool _canSend;
        private bool _keepOpen;
        /// <summary>
        /// Set by ReceiveMessage when an update arrives for the open screen. OnNavigatedFrom then
        /// posts a seen time for the group and clears the flag.
        /// </summary>
        private bool _received;
        private bool _showSend;
        /// <summary>
        /// Set just before a child page opens (user picker, image viewer or video viewer). The next
        /// OnNavigatedTo resets it and returns before any reload. While it is set, OnNavigatedFrom
        /// keeps the MessagingCenter subscriptions.
        /// </summary>
        private bool _returnFromPage;
        private bool _showMenu;
        private bool _isNewsArticle;
        private bool _showReply;
        private bool _showReplyImage;
        private bool _hideButtons;
        private bool _isAudioMessage;
        private bool _replyIsAudio;
        private bool _replyIsVideo;
        private bool _replyIsNewsArticle;
        private bool _replyIsDocument;
        private bool _replyIsImage;
        private bool _showActionSheet;
        /// <summary>
        /// Id of the open conversation, built in SendMessage from the sorted user ids of recipients
        /// and sender, joined by commas. Null or whitespace means a new conversation with no
        /// history yet.
        /// </summary>
        private string _group;
        private string _replyName;
        private string _replyMessageText;
        private string _replyAudioDuration;
        /// <summary>
        /// Base64 thumbnail of a quoted video. SendMessage sends it as ReplyMedia in place of the
        /// video's own MediaUrl.
        /// </summary>
        private string _replyThumbnail;
        private string _audioMessageTimer;
        private string _sendButtonBGColor;
        private readonly AudioRecorderService _audioRecorderService;
        private readonly IMediaService _mediaService;
        /// <summary>
        /// Elapsed time shared by the recording timer in InitAudioMessage and the playback timer in
        /// MessageSelect. Each one resets it before it starts ticking. The audio input handler
        /// reads it as the duration of the recorded clip.
        /// </summary>
        private TimeSpan _audioMessageTimeSpan;
        /// <summary>
        /// The stored message being quoted. While it is non-null, SetMessage allows sending even
        /// with no text and no attachment.
        /// </summary>
        private MessageData _replyMessage;
        private ImageSource _replyImage;
        /// <summary>
        /// The audio message whose playback MessageSelect toggled last. OnNavigatedFrom clears its
        /// IsPlaying flag when it stops playback.
        /// </summary>
        private MessagingViewModel _selectedMessage;
        /// <summary>
        /// Payload of the attachments, with base64 content, that goes into MessageData.MediaList.
        /// It runs in parallel with SelectedMediaList, which holds the view models shown in the
        /// composer, and the two are matched by MediaId.
        /// </summary>
        private readonly List<MessageMedia> _selectedMedia = new List<MessageMedia>();
        /// <summary>
        /// Customer list fetched from the server the first time SelectUser or ProcessUserId needs
        /// it, then reused through the ??= assignments.
        /// </summary>
        private IEnumerable<MessageUser> _contacts;
        /// <summary>
        /// Recipients shown while composing; this can include a row flagged Entry that holds a
        /// typed-in user id. ToUserListFinal holds the conversation's recipients. It is filled from
        /// the navigation users, from the stored group, or from ToUserList on the first send.
        /// </summary>
        private ObservableCollection<SelectUserViewModel> _toUserList = new ObservableCollection<SelectUserViewModel>();
        private ObservableCollection<SelectUserViewModel> _toUserListFinal = new ObservableCollection<SelectUserViewModel>();
        private ObservableCollection<MessageMediaViewModel> _selectedMediaList = new ObservableCollection<MessageMediaViewModel>();
        private ObservableCollection<MessagingViewModel> _messages = new ObservableCollection<MessagingViewModel>();

        #endregion

        #region "Properties"

        /// <summary>
        /// Scroll callback. It gets an empty string after messages are appended, and MessageSelect
        /// passes a ReplyMessageId to reach the quoted message. The calls that use ?. do nothing
        /// while it is unset.
        /// </summary>
        public Action<string> RefreshScrollDown { get; set; }
        public DelegateCommand<MessageMediaViewModel> CommandViewImage { get; set; }
        public DelegateCommand<MessageMediaViewModel> CommandRemoveMedia { get; set; }
        public DelegateCommand<SelectUserViewModel> CommandDeleteUser { get; set; }
        public DelegateCommand<string> CommandForwardMessage { get; set; }
        public DelegateCommand<string> CommandDeleteMessage { get; set; }
        public DelegateCommand<string> CommandReplyMessage { get; set; }
        public DelegateCommand<string> CommandMessageMenu { get; set; }
        public DelegateCommand<string> CommandMessageSelect { get; set; }
        public DelegateCommand<string> CommandPlayVideo { get; set; }
        public DelegateCommand CommandSend { get; set; }
        public DelegateCommand CommandSelectUser { get; set; }
        public DelegateCommand CommandSelectImage { get; set; }
        public DelegateCommand CommandCaptureImage { get; set; }
        public DelegateCommand CommandSelectVideo { get; set; }
        public DelegateCommand CommandCaptureVideo { get; set; }
        public DelegateCommand CommandProcessUserId { get; set; }
        public DelegateCommand CommandRemoveReply { get; set; }
        public DelegateCommand CommandRemoveAudioMessage { get; set; }
        public DelegateCommand CommandActionSheet { get; set; }
        public DelegateCommand CommandSelectDocument { get; set; }
        public DelegateCommand CommandShareNewsArticle { get; set; }
        public DelegateCommand CommandRemoveNewsArticle { get; set; }

        /// <summary>
        /// Each change to the text re-runs SetMessage, so CanSend follows what is typed. SetMessage
        /// reads Message.Length, so the text must stay non-null; the constructor starts it as an
        /// empty string.
        /// </summary>
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value, () => SetMessage());
        }

        public bool IsMedia
        {
            get => _isImage;
            set => SetProperty(ref _isImage, value);
        }

        public bool IsNewsArticle
        {
            get => _isNewsArticle;
            set => SetProperty(ref _isNewsArticle, value);
        }

        public bool EnableAdd
        {
            get => _enableAdd;
            set => SetProperty(ref _enableAdd, value);
        }

        public bool CanSend
        {
            get => _canSend;
            set => SetProperty(ref _canSend, value);
        }

        public bool ShowSend
        {
            get => _showSend;
            set => SetProperty(ref _showSend, value);
        }

        public bool KeepOpen
        {
            get => _keepOpen;
            set => SetProperty(ref _keepOpen, value);
        }

        public bool ShowMenu
        {
            get => _showMenu;
            set => SetProperty(ref _showMenu, value);
        }

        public bool ShowReply
        {
            get => _showReply;
            set => SetProperty(ref _showReply, value);
        }

        public bool ShowReplyImage
        {
            get => _showReplyImage;
            set => SetProperty(ref _showReplyImage, value);
        }

        public bool HideButtons
        {
            get => _hideButtons;
            set => SetProperty(ref _hideButtons, value);
        }

        public bool IsAudioMessage
        {
            get => _isAudioMessage;
            set => SetProperty(ref _isAudioMessage, value);
        }

        public string ReplyName
        {
            get => _replyName;
            set => SetProperty(ref _replyName, value);
        }

        public string ReplyMessageText
        {
            get => _replyMessageText;
            set => SetProperty(ref _replyMessageText, value);
        }

        public string SendButtonBGColor
        {
            get => _sendButtonBGColor;
            set => SetProperty(ref _sendButtonBGColor, value);
        }

        public string AudioMessageTimer
        {
            get => _audioMessageTimer;
            set => SetProperty(ref _audioMessageTimer, value);
        }

        public bool ReplyIsAudio
        {
            get => _replyIsAudio;
            set => SetProperty(ref _replyIsAudio, value);
        }

        public bool ReplyIsNewsArticle
        {
            get => _replyIsNewsArticle;
            set => SetProperty(ref _replyIsNewsArticle, value);
        }

        public bool ReplyIsVideo
        {
            get => _replyIsVideo;
            set => SetProperty(ref _replyIsVideo, value);
        }

        public bool ReplyIsDocument
        {
            get => _replyIsDocument;
            set => SetProperty(ref _replyIsDocument, value);
        }

        public bool ReplyIsImage
        {
            get => _replyIsImage;
            set => SetProperty(ref _replyIsImage, value);
        }

        public bool ShowActionSheet
        {
            get => _showActionSheet;
            set => SetProperty(ref _showActionSheet, value);
        }

        public string ReplyAudioDuration
        {
            get => _replyAudioDuration;
            set => SetProperty(ref _replyAudioDuration, value);
        }

        public ImageSource ReplyImage
        {
            get => _replyImage;
            set => SetProperty(ref _replyImage, value);
        }

        public ObservableCollection<MessagingViewModel> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }

        public ObservableCollection<MessageMediaViewModel> SelectedMediaList
        {
            get => _selectedMediaList;
            set => SetProperty(ref _selectedMediaList, value);
        }

        /// <summary>
        /// One more than the highest id in SelectedMediaList, so an id stays unique after removals.
        /// </summary>
        private int NextMediaId => SelectedMediaList.Select(c => c.MediaId).DefaultIfEmpty().Max() + 1;

        public ObservableCollection<SelectUserViewModel> ToUserList
        {
            get => _toUserList;
            set => SetProperty(ref _toUserList, value);
        }

        public ObservableCollection<SelectUserViewModel> ToUserListFinal
        {
            get => _toUserListFinal;
            set => SetProperty(ref _toUserListFinal, value);
        }

        #endregion

        #region "Constructor"

        //  Initializes instance
        public MessagingPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IMediaService mediaService) : base(navigationService, serviceClient, storageClient)
        {
            // CommandSend follows ShowSend, which SendMessage turns off while a send is in
            // progress. The remaining commands follow CanNavigate.
            CommandSend = new DelegateCommand(SendMessage).ObservesCanExecute(() => ShowSend);
            CommandSelectImage = new DelegateCommand(SelectImage).ObservesCanExecute(() => CanNavigate);
            CommandCaptureImage = new DelegateCommand(CaptureImage).ObservesCanExecute(() => CanNavigate);
            CommandSelectVideo = new DelegateCommand(SelectVideo).ObservesCanExecute(() => CanNavigate);
            CommandCaptureVideo = new DelegateCommand(CaptureVideo).ObservesCanExecute(() => CanNavigate);
            CommandRemoveMedia = new DelegateCommand<MessageMediaViewModel>(RemoveMedia).ObservesCanExecute(() => CanNavigate);
            CommandSelectUser = new DelegateCommand(SelectUser).ObservesCanExecute(() => CanNavigate);
            CommandProcessUserId = new DelegateCommand(ProcessUserId).ObservesCanExecute(() => CanNavigate);
            CommandDeleteUser = new DelegateCommand<SelectUserViewModel>(DeleteUser).ObservesCanExecute(() => CanNavigate);
            CommandViewImage = new DelegateCommand<MessageMediaViewModel>(ViewImage).ObservesCanExecute(() => CanNavigate);
            CommandForwardMessage = new DelegateCommand<string>(ForwardMessage).ObservesCanExecute(() => CanNavigate);
            CommandDeleteMessage = new DelegateCommand<string>(DeleteMessage).ObservesCanExecute(() => CanNavigate);
            CommandReplyMessage = new DelegateCommand<string>(ReplyMessage).ObservesCanExecute(() => CanNavigate);
            CommandMessageMenu = new DelegateCommand<string>(MessageMenu).ObservesCanExecute(() => CanNavigate);
            CommandMessageSelect = new DelegateCommand<string>(MessageSelect).ObservesCanExecute(() => CanNavigate);
            CommandRemoveReply = new DelegateCommand(RemoveReply).ObservesCanExecute(() => CanNavigate);
            CommandRemoveAudioMessage = new DelegateCommand(RemoveAudioMessage).ObservesCanExecute(() => CanNavigate);
            CommandActionSheet = new DelegateCommand(ActionSheet).ObservesCanExecute(() => CanNavigate);
            CommandPlayVideo = new DelegateCommand<string>(PlayVideo).ObservesCanExecute(() => CanNavigate);
            CommandSelectDocument = new DelegateCommand(SelectDocument).ObservesCanExecute(() => CanNavigate);

            // Setting Message already runs SetMessage. That works here because the recipient and
            // media collections exist from their field initializers.
            Message = string.Empty;
            SendButtonBGColor = "SeaGreen";
            // With StopRecordingOnSilence false, silence does not end a recording. It ends through
            // the StopRecording calls in SendMessage and RemoveAudioMessage, and the finished file
            // reaches the AudioInputReceived handler subscribed below.
            _audioRecorderService = new AudioRecorderService
            {
                StopRecordingOnSilence = false,
                AudioSilenceTimeout = TimeSpan.FromSeconds(10)
            };
            _audioRecorderService.AudioInputReceived += AudioRecorderService_AudioInputReceived;
            _mediaService = mediaService;
        }

        #endregion

        #region "Overrides"

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            ShowSend = true;
            KeepOpen = true;
            // Each subscription is removed before it is added, so repeated navigations leave one
            // handler per message name. The handlers hop to the main thread because they change
            // bound collections.
            MessagingCenter.Unsubscribe<object, MessageData>(LocalSettings.DummyObject, "MessageData");
            MessagingCenter.Subscribe<object, MessageData>(LocalSettings.DummyObject, "MessageData", (vm, messagingData) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReceiveMessage(messagingData);
                });
            });
            MessagingCenter.Unsubscribe<object, string>(LocalSettings.DummyObject, "SeenAtData");
            MessagingCenter.Subscribe<object, string>(LocalSettings.DummyObject, "SeenAtData", (vm, group) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReceiveSeenAt(group);
                });
            });
            MessagingCenter.Unsubscribe<object, string>(LocalSettings.DummyObject, "SentData");
            MessagingCenter.Subscribe<object, string>(LocalSettings.DummyObject, "SentData", (vm, messageId) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    ReceiveSent(messageId);
                });
            });
            // Return from SelectUserPage. Either the chosen recipients for a new conversation come
            // back, or, with MessageForward set, the forwarded message does.
            if (parameters.GetValue<bool>("SelectUserPage"))
            {
                if (!parameters.GetValue<bool>("MessageForward"))
                {
                    var selectedUsers = parameters.GetValue<List<SelectUserViewModel>>("SelectedUsers");
                    if (selectedUsers != null && selectedUsers.Any())
                    {
                        foreach (var selectedUser in selectedUsers)
                        {
                            // Users already listed by UserId are skipped, so picking someone twice
                            // adds one row. After the merge, only the first row flagged Entry is
                            // removed.
                            if (!ToUserList.ToList().Exists(c => c.UserId == selectedUser.UserId))
                            {
                                ToUserList.Add(selectedUser);
                            }
                        }
                        for (var index = 0; index < ToUserList.Count; index++)
                        {
                            if (ToUserList[index].Entry)
                            {
                                ToUserList.RemoveAt(index);
                                break;
                            }
                        }
                        SetMessage();
                    }
                }
                else
                {
                    // A forwarded message appears here only when it went to the open group. If the
                    // newest shown message is the current user's and falls in the same minute, its
                    // time label is cleared, so the new message carries the label for both.
                    var message = parameters.GetValue<MessageData>("Message");
                    if (message is not null)
                    {
                        if (message.GroupId == _group)
                        {
                            if (Messages.Any())
                            {
                                var fMsg = Messages.OrderByDescending(c => c.MessageDT).First();
                                if (fMsg.MessageTime == message.MessageDT.GetLocalDateString("MMM dd, HH:mm") && fMsg.UserId == LocalSettings.User.Id)
                                {
                                    fMsg.MessageTime = string.Empty;
                                }
                            }
                            var vm = new MessagingViewModel(_mediaService, message, true);
                            Messages.Add(vm);
                            RefreshScrollDown?.Invoke(string.Empty);
                        }
                    }
                }
            }
            // On return from a child page the loaded conversation is kept as is. The reload and
            // reset below run only on a fresh navigation.
            if (_returnFromPage)
            {
                _returnFromPage = false;
                return;
            }
            // MessageUsers seeds both recipient lists for an existing conversation and replaces
            // whatever ToUserList held before.
            var users = parameters.GetValue<List<MessageUser>>("MessageUsers");
            if (users != null && users.Any())
            {
                ToUserList.Clear();
                foreach (var user in users)
                {
                    var usr = new SelectUserViewModel(user)
                    {
                        Entry = false,
                        UserTypeIcon = "\uF007"
                    };
                    ToUserList.Add(usr);
                    ToUserListFinal.Add(usr);
                }
            }
            // A group id loads that group's history and locks the recipient list. Without one, the
            // page resets to an empty new message. UpdateSeenAt is started without awaiting, so it
            // runs while the messages load.
            _group = parameters.GetValue<string>("MessageGroup");
            if (!string.IsNullOrWhiteSpace(_group))
            {
                UpdateSeenAt();
                EnableAdd = false;
                LoadMessagesForGroup(_group);
                Title = AppResources.StringMessages;
            }
            else
            {
                EnableAdd = true;
                Title = AppResources.StringNewMessage;
                Messages.Clear();
                ToUserList.Clear();
                ToUserListFinal.Clear();
                SelectedMediaList.Clear();
            }
            base.OnNavigatedTo(parameters);
        }

        public async override void OnNavigatedFrom(INavigationParameters parameters)
        {
            ShowActionSheet = false;
            // Leaving the page stops any playback and clears the playing message's IsPlaying flag.
            // Because the method is async void, the base call runs only after Stop completes.
            if (CrossMediaManager.Current.IsPlaying())
            {
                await CrossMediaManager.Current.Stop();
                if (_selectedMessage != null)
                {
                    _selectedMessage.IsPlaying = false;
                }
            }
            if (_received && !string.IsNullOrWhiteSpace(_group))
            {
                UpdateSeenAt();
                _received = false;
            }
            // During a child-page trip the subscriptions stay active, so updates keep arriving. A
            // real leave removes all three subscriptions and turns KeepOpen off.
            if (!_returnFromPage)
            {
                KeepOpen = false;
                MessagingCenter.Unsubscribe<object, MessageData>(LocalSettings.DummyObject, "MessageData");
                MessagingCenter.Unsubscribe<object, string>(LocalSettings.DummyObject, "SeenAtData");
                MessagingCenter.Unsubscribe<object, string>(LocalSettings.DummyObject, "SentData");
            }
            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region "Methods"

        // Updates the seen at.
        private async Task UpdateSeenAt()
        {
            try
            {
                // A seen time is posted only if the group holds a message from someone else. On
                // success, the current user's entry in each group message gets that same UTC time.
                // A message whose MessageUsers lacks the current user makes First throw, and the
                // catch only tracks the error.
                var messagesToUpdate = LocalSettings.Messages.Values.Where(c => c.GroupId == _group);
                if (messagesToUpdate.Any(c => c.UserId != LocalSettings.User.Id))
                {
                    var seenAt = DateTime.UtcNow;
                    var updated = await ServiceClient.PostAsync<MessagingRequest, bool>(MethodOperations.Update, "SeenAt", "{0}/Messaging/MessagingData", new MessagingRequest
                    {
                        GroupId = _group,
                        SeenAt = seenAt,
                        UserId = LocalSettings.User.Id
                    }, LocalSettings.DeviceInfo.Token);
                    if (updated)
                    {
                        foreach (var message in messagesToUpdate)
                        {
                            message.MessageUsers.First(c => c.UserId == LocalSettings.User.Id).SeenAt = seenAt;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        // Selects the user.
        private async void SelectUser()
        {
            await SelectUser(false, string.Empty);
        }

        // Selects the user.
        private async Task SelectUser(bool forwardMessage, string messageId)
        {
            try
            {
                // The child-page flag is set before anything else, including the early return
                // below. In compose mode the picker does not open while an Entry row holds a typed
                // user id.
                _returnFromPage = true;
                CanNavigate = false;
                if (!forwardMessage)
                {
                    var selectedUser = ToUserList.FirstOrDefault(c => c.Entry);
                    if (!string.IsNullOrWhiteSpace(selectedUser?.UserId))
                    {
                        return;
                    }
                }
                UserDialogs.Instance.ShowLoading();
                // Contacts are fetched once for the business entity and cached. The picker
                // receives them as view models stamped with the current branch.
                _contacts ??= await ServiceClient.PostAsync<string, List<MessageUser>>(MethodOperations.Update, string.Empty, "{0}/Messaging/GetCustomers", App.BusinessEntityConfiguration!.Id, LocalSettings.DeviceInfo.Token);
                var users = _contacts.Select(c => new SelectUserViewModel(c)
                {
                    BranchId = App.Branch.BranchId,
                    BranchName = App.Branch.BranchName,
                    UserTypeIcon = "\uF007"
                }).ToList();
                KeepOpen = false;
                if (!forwardMessage)
                {
                    await NavigationService.NavigateAsync("SelectUserPage", new NavigationParameters
                    {
                        { "Users", users }
                    });
                }
                else
                {
                    // The forward path passes MessageForward and MessageId along with the same
                    // user list. OnNavigatedTo reads the returned Message in its forward branch.
                    await NavigationService.NavigateAsync("SelectUserPage", new NavigationParameters
                    {
                        { "MessageForward", true },
                        { "MessageId", messageId },
                        { "Users", users }
                    });
                }
            }
            catch (Exception ex)
            {
                // HideLoading runs here and again in finally. When online, a failure is tracked
                // and its text shown; when offline, the no-internet alert is shown instead.
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }

        }

        // Deletes the user.
        private async void DeleteUser(SelectUserViewModel user)
        {
            // Recipients can only be removed while EnableAdd is true, which means before a new
            // conversation's first send and never in a loaded group. On confirmation, rows with
            // that user id are removed. When a news article is being shared, sending stays enabled
            // only while a recipient remains.
            if (!EnableAdd)
            {
                return;
            }
            CanNavigate = false;
            if (await UserDialogs.Instance.ConfirmAsync(string.Format(AppMessages.RemoveUser, user.Name), AppResources.StringRemove, AppResources.StringYes, AppResources.StringNo))
            {
                for (var index = 0; index < ToUserList.Count; index++)
                {
                    if (ToUserList[index].UserId == user.UserId)
                    {
                        ToUserList.RemoveAt(index);
                    }
                }
                if (IsNewsArticle)
                {
                    ShowSend = ToUserList.Any();
                }
            }
            SetMessage();
            CanNavigate = true;
        }

        // Captures the image.
        private async void CaptureImage()
        {
            try
            {
                CanNavigate = false;
                ShowActionSheet = false;
                IsMedia = false;
                // The next media id is one more than the highest id in the list, so it stays
                // unique after removals. RemoveMedia deletes by id.
                var count = NextMediaId;
                using var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Messaging",
                    Name = $"msgimg{count}.jpg",
                    AllowCropping = true,
                    SaveToAlbum = false,
                    DefaultCamera = CameraDevice.Front,
                    SaveMetaData = false,
                    CompressionQuality = 50,
                    PhotoSize = PhotoSize.Full,
                    RotateImage = true
                });
                // A missing file or empty path means nothing was captured. Nothing is added, but
                // SetMessage still runs. A selected document or video is replaced, because images
                // share the composer only with other images.
                if (!string.IsNullOrWhiteSpace(file?.Path ?? string.Empty))
                {
                    IsNewsArticle = false;
                    if (SelectedMediaList.Any(c => c.IsDocument || c.IsVideo))
                    {
                        SelectedMediaList.Clear();
                        _selectedMedia.Clear();
                    }
                    IsMedia = true;
                    // The photo stream is read twice: once as base64 for the payload, and once as
                    // bytes to measure the dimensions stored with it.
                    var media = Utils.ConvertToBase64(file.GetStream());
                    var size = _mediaService.GetImageDimensions(Utils.ToByteArray(file.GetStream()));
                    _selectedMedia.Add(new MessageMedia
                    {
                        MediaId = count,
                        MediaType = MediaTypes.Image,
                        MediaUrl = media,
                        Height = size.Height,
                        Width = size.Width
                    });
                    SelectedMediaList.Add(new MessageMediaViewModel
                    {
                        IsImage = true,
                        Image = ImageSource.FromFile(file.Path),
                        MediaId = count
                    });
                }
                SetMessage();
                RefreshScrollDown?.Invoke(string.Empty);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Selects the image.
        private async void SelectImage()
        {
            try
            {
                CanNavigate = false;
                ShowActionSheet = false;
                IsMedia = false;
                var images = await CrossMedia.Current.PickPhotosAsync(new PickMediaOptions
                {
                    CompressionQuality = 50,
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    PhotoSize = PhotoSize.Full,
                    RotateImage = true,
                    SaveMetaData = false
                });
                if (images is not null && images.Any())
                {
                    IsNewsArticle = false;
                    if (SelectedMediaList.Any(c => c.IsDocument || c.IsVideo))
                    {
                        SelectedMediaList.Clear();
                        _selectedMedia.Clear();
                    }
                    IsMedia = true;
                    // Ids continue from the highest existing id and rise by one per picked image.
                    // With ids 1 and 3 selected and two photos picked, the new ones get 4 and 5.
                    // After a clear, or with nothing selected, numbering starts at 1.
                    var count = NextMediaId;
                    foreach (var image in images)
                    {
                        var media = Utils.ConvertToBase64(image.GetStream());
                        var size = _mediaService.GetImageDimensions(Utils.ToByteArray(image.GetStream()));
                        _selectedMedia.Add(new MessageMedia
                        {
                            MediaId = count,
                            MediaType = MediaTypes.Image,
                            MediaUrl = media,
                            Height = size.Height,
                            Width = size.Width
                        });
                        SelectedMediaList.Add(new MessageMediaViewModel
                        {
                            IsImage = true,
                            Image = ImageSource.FromFile(image.Path),
                            MediaId = count
                        });
                        count++;
                    }
                }
                SetMessage();
                RefreshScrollDown?.Invoke(string.Empty);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Captures the video.
        private async void CaptureVideo()
        {
            try
            {
                CanNavigate = false;
                ShowActionSheet = false;
                IsMedia = false;
                using var file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions
                {
                    Directory = "Messaging",
                    Name = "msgvid.mp4",
                    AllowCropping = true,
                    SaveToAlbum = false,
                    DefaultCamera = CameraDevice.Front,
                    SaveMetaData = true,
                    Quality = VideoQuality.High
                });
                if (!string.IsNullOrWhiteSpace(file?.Path ?? string.Empty))
                {
                    var video = Utils.ConvertToBase64(file.GetStream());
                    // Video info supplies the width, height and thumbnail; without it the clip is
                    // dropped. Selected images or documents are replaced, but earlier videos stay
                    // next to the new one.
                    var info = _mediaService.GetVideoInfo(file.Path);
                    if (info is not null)
                    {
                        IsNewsArticle = false;
                        if (SelectedMediaList.Any(c => c.IsDocument || c.IsImage))
                        {
                            SelectedMediaList.Clear();
                            _selectedMedia.Clear();
                        }
                        // NextMediaId is read twice, but both reads come before
                        // SelectedMediaList.Add, so the payload and the view model get the same
                        // id.
                        _selectedMedia.Add(new MessageMedia
                        {
                            Height = info.Height,
                            MediaType = MediaTypes.Video,
                            MediaId = NextMediaId,
                            MediaUrl = video,
                            Width = info.Width
                        });
                        SelectedMediaList.Add(new MessageMediaViewModel
                        {
                            IsVideo = true,
                            MediaBytes = Utils.ToByteArray(file.GetStream()),
                            MediaHeight = info.Height,
                            MediaId = NextMediaId,
                            MediaPathLocal = file.Path,
                            MediaWidth = info.Width,
                            MediaWidthScaled = 100d / info.Height * info.Width,
                            Thumbnail = ImageSource.FromStream(() =>
                            {
                                // Each call of this factory builds a new stream over the thumbnail
                                // bytes and positions it at the start for the image loader.
                                var stream = new MemoryStream(info.Thumbnail);
                                stream.Seek(0, SeekOrigin.Begin);
                                return stream;
                            })
                        });
                        IsMedia = true;
                    }
                }
                SetMessage();
                RefreshScrollDown?.Invoke(string.Empty);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Selects the video.
        private async void SelectVideo()
        {
            try
            {
                CanNavigate = false;
                ShowActionSheet = false;
                IsMedia = false;
                var file = await CrossMedia.Current.PickVideoAsync();
                // Same flow as CaptureVideo, but from the gallery picker. A null file or empty
                // path adds nothing.
                if (!string.IsNullOrWhiteSpace(file?.Path ?? string.Empty))
                {
                    var video = Utils.ConvertToBase64(file.GetStream());
                    var info = _mediaService.GetVideoInfo(file.Path);
                    if (info is not null)
                    {
                        IsNewsArticle = false;
                        if (SelectedMediaList.Any(c => c.IsDocument || c.IsImage))
                        {
                            SelectedMediaList.Clear();
                            _selectedMedia.Clear();
                        }
                        _selectedMedia.Add(new MessageMedia
                        {
                            Height = info.Height,
                            MediaType = MediaTypes.Video,
                            MediaId = NextMediaId,
                            MediaUrl = video,
                            Width = info.Width
                        });
                        SelectedMediaList.Add(new MessageMediaViewModel
                        {
                            IsVideo = true,
                            MediaBytes = Utils.ToByteArray(file.GetStream()),
                            MediaHeight = info.Height,
                            MediaId = NextMediaId,
                            MediaPathLocal = file.Path,
                            MediaWidth = info.Width,
                            MediaWidthScaled = 100d / info.Height * info.Width,
                            Thumbnail = ImageSource.FromStream(() =>
                            {
                                var stream = new MemoryStream(info.Thumbnail);
                                stream.Seek(0, SeekOrigin.Begin);
                                return stream;
                            })
                        });
                        IsMedia = true;
                    }
                }
                SetMessage();
                RefreshScrollDown?.Invoke(string.Empty);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Selects the document.
        private async void SelectDocument()
        {
            try
            {
                CanNavigate = false;
                ShowActionSheet = false;
                IsMedia = false;
                // By default, allow all types
                var mimeType = new[] { "application/*" };
                // On iOS the picker filters by uniform type identifiers rather than MIME types, so
                // a fixed list replaces the wildcard.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    mimeType = new[]
                        {
                                "public.text",
                                "com.adobe.pdf",
                                "org.openxmlformats.wordprocessingml.document",
                                "com.microsoft.powerpoint.\u200bppt",
                                "org.openxmlformats.spreadsheetml.sheet",
                                "org.openxmlformats.presentationml.presentation",
                                "com.microsoft.excel.xls",
                                "com.microsoft.waveform-\u200baudio",
                                "com.microsoft.windows-\u200bmedia-wmv",
                                "com.adobe.illustrator.ai-\u200bimage",
                            };
                }
                var file = await CrossFilePicker.Current.PickFile(mimeType);
                // A null result means the picker was closed without a choice. A document replaces
                // selected images or videos. Its full content is kept as base64 for the payload
                // and as raw bytes for local preview, and the file name becomes MediaInfo.
                if (file is not null)
                {
                    IsNewsArticle = false;
                    if (SelectedMediaList.Any(c => c.IsImage || c.IsVideo))
                    {
                        SelectedMediaList.Clear();
                        _selectedMedia.Clear();
                    }
                    _selectedMedia.Add(new MessageMedia
                    {
                        MediaType = MediaTypes.Document,
                        MediaId = NextMediaId,
                        MediaInfo = file.FileName,
                        MediaUrl = Convert.ToBase64String(file.DataArray)
                    });
                    SelectedMediaList.Add(new MessageMediaViewModel
                    {
                        IsDocument = true,
                        MediaBytes = file.DataArray,
                        MediaId = NextMediaId,
                        MediaInfo = file.FileName
                    });
                    IsMedia = true;
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
                // SetMessage is in finally, so CanSend is recomputed after a cancel or an error
                // too.
                SetMessage();
            }
        }

        // Views the image.
        private async void ViewImage(MessageMediaViewModel image)
        {
            _returnFromPage = true;
            CanNavigate = false;
            // The viewer gets the whole media list of the stored message the tapped image belongs
            // to, titled with the sender's name and the local send time. An id missing from the
            // store opens nothing.
            if (LocalSettings.Messages.ContainsKey(image.MessageId))
            {
                KeepOpen = false;
                var sender = LocalSettings.Messages[image.MessageId].MessageUsers.Find(c => c.Sender);
                await NavigationService.NavigateAsync("ImageViewerPage", new NavigationParameters
                {
                    { "Images", LocalSettings.Messages[image.MessageId].MediaList },
                    { "MessageId", image.MessageId },
                    { "Title", sender.Name },
                    { "Subtitle", LocalSettings.Messages[image.MessageId].MessageDT.GetLocalDateString("MMM dd, HH:mm") }
                });
            }
            CanNavigate = true;
        }

        // Removes the image.
        private void RemoveMedia(MessageMediaViewModel media)
        {
            CanNavigate = false;
            // The view model is removed by reference and the payload by id. IsMedia stays true
            // while any attachment remains.
            SelectedMediaList.Remove(media);
            _selectedMedia.RemoveAll(c => c.MediaId == media.MediaId);
            IsMedia = SelectedMediaList.Any();
            CanNavigate = true;
            SetMessage();
        }

        // Forwards the message.
        private async void ForwardMessage(string messageId)
        {
            CanNavigate = false;
            // Reuses the recipient picker in forward mode. CanNavigate is cleared here as well as
            // inside SelectUser, and set back after it returns.
            await SelectUser(true, messageId);
            CanNavigate = true;
        }

        // Replies the message.
        private void ReplyMessage(string messageId)
        {
            CanNavigate = false;
            // All reply-kind flags and any previous quote are cleared first. An empty or unknown
            // id therefore leaves no quote but still recomputes CanSend.
            ReplyIsAudio = false;
            ReplyIsDocument = false;
            ReplyIsImage = false;
            ReplyIsNewsArticle = false;
            ReplyIsVideo = false;
            _replyMessage = null;
            if (!string.IsNullOrWhiteSpace(messageId))
            {
                if (LocalSettings.Messages.ContainsKey(messageId))
                {
                    _replyMessage = LocalSettings.Messages[messageId];
                    ReplyName = _replyMessage.MessageUsers.FirstOrDefault(c => c.Sender).Name;

                    // The preview flags and image come from the first attachment of the shown view
                    // model whose Id matches. The stored message's MediaList only decides whether
                    // a preview is shown.
                    ShowReplyImage = _replyMessage.MediaList?.Any() ?? false;
                    if (ShowReplyImage)
                    {
                        var media = Messages.ToList().Find(c => c.Id == messageId).SelectedMediaList.FirstOrDefault();
                        if (media is not null)
                        {
                            ReplyIsAudio = media.IsAudio;
                            ReplyIsDocument = media.IsDocument;
                            ReplyIsImage = media.IsImage;
                            ReplyIsVideo = media.IsVideo;
                            ReplyAudioDuration = media.IsAudio ? media.MediaInfo : string.Empty;
                            // An image shows its own picture and a video its thumbnail; other
                            // kinds get an empty source through the string-to-ImageSource
                            // conversion.
                            ReplyImage = media.IsImage ? media.Image : media.IsVideo ? media.Thumbnail : string.Empty;
                            if (media.IsVideo && (media.ThumbnailBytes?.Length ?? 0) != 0)
                            {
                                // The video thumbnail is saved as base64 for the ReplyMedia field
                                // that SendMessage fills.
                                _replyThumbnail = Convert.ToBase64String(media.ThumbnailBytes);
                            }
                        }
                    }
                    // A quote with no text gets a label for video, document or image content. A
                    // quote with text shows that text.
                    if (string.IsNullOrWhiteSpace(_replyMessage.Message))
                    {
                        if (ReplyIsVideo)
                        {
                            ReplyMessageText = $"\uF4CD {AppResources.StringVideo}";
                        }
                        else if (ReplyIsDocument)
                        {
                            ReplyMessageText = $"\uF12E {AppResources.StringDocument}";
                        }
                        else if (ReplyIsImage)
                        {
                            ReplyMessageText = $"\uF148 {AppResources.StringPhoto}";
                        }
                    }
                    else
                    {
                        ReplyMessageText = _replyMessage.Message;
                    }
                    // Quoting turns IsMedia and IsNewsArticle off and hides the attachment buttons
                    // until the quote is removed or sent.
                    IsMedia = false;
                    IsNewsArticle = false;
                    HideButtons = true;
                    ShowReply = true;
                }
            }
            CanNavigate = true;
            SetMessage();
        }

        // Removes the reply.
        private void RemoveReply()
        {
            // Drops the quote and brings back the attachment buttons. SetMessage then checks
            // whether anything is left to send.
            IsMedia = false;
            IsNewsArticle = false;
            HideButtons = false;
            ShowReply = false;
            _replyMessage = null;
            SetMessage();
        }

        // Removes the audio message.
        private async void RemoveAudioMessage()
        {
            // Discards the recording together with every selected attachment, stops a recording
            // still in progress, and returns the send button to its idle colour.
            HideButtons = false;
            IsAudioMessage = false;
            SelectedMediaList.Clear();
            _selectedMedia.Clear();
            AudioMessageTimer = string.Empty;
            if (_audioRecorderService.IsRecording)
            {
                await _audioRecorderService.StopRecording(false);
            }
            SendButtonBGColor = "SeaGreen";
            SetMessage();
        }

        // Actions the sheet.
        private void ActionSheet()
        {
            // Toggles the attachment sheet, but it opens only while ShowSend is true. With
            // ShowSend false the result is false either way.
            ShowActionSheet = !ShowActionSheet && ShowSend;
        }

        // Plays the video.
        private async void PlayVideo(string messageId)
        {
            try
            {
                CanNavigate = false;
                if (LocalSettings.Messages.TryGetValue(messageId, out var message))
                {
                    // The video plays from the local path of the first attachment of the shown
                    // message; an empty path opens nothing. Height and width are taken from the
                    // stored message's first media entry.
                    var url = Messages.ToList().Find(c => c.MessageId == messageId)?.SelectedMediaList.First().MediaPathLocal ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(url))
                    {
                        return;
                    }
                    _returnFromPage = true;
                    KeepOpen = false;
                    var sender = message.MessageUsers.Find(c => c.Sender);
                    await NavigationService.NavigateAsync("VideoViewerPage", new NavigationParameters
                    {
                        { "Subtitle", message.MessageDT.GetLocalDateString("MMM dd, HH:mm") },
                        { "Title", sender.Name },
                        { "VideoUrl", url },
                        { "VideoHeight", message.MediaList.First().Height },
                        { "VideoWidth", message.MediaList.First().Width }
                    });
                }
                CanNavigate = true;
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Deletes the message.
        private async void DeleteMessage(string messageId)
        {
            try
            {
                CanNavigate = false;
                // Deleting needs network access and a confirmation. The message is first removed
                // from the store and the list, then the delete request is posted. That task is
                // discarded, so this method neither waits for nor sees the server's reply.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    return;
                }
                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteMessages, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    if (LocalSettings.Messages.TryRemove(messageId, out var message))
                    {
                        // Only the first shown view model with this id is removed.
                        for (var index = 0; index < Messages.Count; index++)
                        {
                            if (Messages[index].MessageId == messageId)
                            {
                                var msg = Messages[index];
                                Messages.Remove(msg);
                                break;
                            }
                        }
                        // Delete the message for all
                        _ = ServiceClient.PostAsync<MessagingRequest, bool>(MethodOperations.Delete, string.Empty, "{0}/Messaging/MessagingData", new MessagingRequest
                        {
                            GroupId = message.GroupId,
                            MessageId = messageId,
                            MessageUserId = message.UserId,
                            MessageBusinessId = message.BusinessId,
                            UserId = LocalSettings.User.Id
                        }, LocalSettings.DeviceInfo.Token);
                    }
                }
            }
            catch (Exception ex)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Messages the menu.
        private void MessageMenu(string messageId)
        {
            // Closes every other open menu before opening this one, so at most one message shows
            // its menu afterwards.
            foreach (var msg in Messages.Where(c => c.MessageId != messageId && c.ShowMenu))
            {
                msg.ShowMenu = false;
            }
            var message = Messages.ToList().Find(c => c.MessageId == messageId);
            if (message is not null)
            {
                message.ShowMenu = true;
            }
        }

        // Messages the select.
        private async void MessageSelect(string messageId)
        {
            try
            {
                CanNavigate = false;
                if (LocalSettings.Messages.ContainsKey(messageId))
                {
                    var message = LocalSettings.Messages[messageId];
                    if (message is not null)
                    {
                        // Picks one action in this order: a reply scrolls to the quoted message;
                        // otherwise a document opens a preview, an image opens the image viewer, a
                        // video opens the video viewer, and audio toggles playback. A message that
                        // holds several kinds gets the first match.
                        if (!string.IsNullOrWhiteSpace(message.ReplyMessageId))
                        {
                            RefreshScrollDown.Invoke(message.ReplyMessageId);
                        }
                        else if (message.MediaList?.Any(c => c.MediaType == MediaTypes.Document) ?? false)
                        {
                            var media = Messages.ToList().Find(c => c.MessageId == messageId)?.SelectedMediaList.FirstOrDefault();
                            if (media is not null)
                            {
                                // PreviewDocument returns error text, and a null or whitespace
                                // result is treated as success.
                                var error = _mediaService.PreviewDocument(media.MediaBytes, media.MediaInfo, media.MediaPathLocal);
                                if (!string.IsNullOrWhiteSpace(error))
                                {
                                    await UserDialogs.Instance.AlertAsync(error, AppResources.StringError, AppResources.StringOK);
                                }
                            }
                        }
                        else if (message.MediaList?.Any(c => c.MediaType == MediaTypes.Image) ?? false)
                        {
                            _returnFromPage = true;
                            KeepOpen = false;
                            var sender = message.MessageUsers.Find(c => c.Sender);
                            await NavigationService.NavigateAsync("ImageViewerPage", new NavigationParameters
                            {
                                { "Images", message.MediaList },
                                { "MessageId", messageId },
                                { "Title", sender.Name },
                                { "Subtitle", message.MessageDT.GetLocalDateString("MMM dd, HH:mm") }
                            });
                        }
                        else if (message.MediaList?.Any(c => c.MediaType == MediaTypes.Video) ?? false)
                        {
                            var url = Messages.FirstOrDefault(c => c.MessageId == messageId)?.SelectedMediaList.First().MediaPathLocal ?? string.Empty;
                            if (string.IsNullOrWhiteSpace(url))
                            {
                                return;
                            }
                            _returnFromPage = true;
                            KeepOpen = false;
                            var sender = message.MessageUsers.Find(c => c.Sender);
                            await NavigationService.NavigateAsync("VideoViewerPage", new NavigationParameters
                            {
                                { "Subtitle", message.MessageDT.GetLocalDateString("MMM dd, HH:mm") },
                                { "Title", sender.Name },
                                { "VideoUrl", url },
                                { "VideoHeight", message.MediaList.First().Height },
                                { "VideoWidth", message.MediaList.First().Width }
                            });
                        }
                        else if (message.MediaList?.Any(c => c.MediaType == MediaTypes.Audio) ?? false)
                        {
                            _selectedMessage = Messages.ToList().Find(c => c.MessageId == messageId);
                            // If anything is playing, playback pauses and this message is marked
                            // as not playing. Otherwise its local file starts and the shared
                            // elapsed time restarts from zero.
                            if (CrossMediaManager.Current.IsPlaying())
                            {
                                await CrossMediaManager.Current.Pause();
                                _selectedMessage.IsPlaying = false;
                            }
                            else
                            {
                                await CrossMediaManager.Current.Play(_selectedMessage.SelectedMediaList.First().MediaPathLocal);
                                _selectedMessage.IsPlaying = true;
                                _audioMessageTimeSpan = new TimeSpan();
                                // The timer fires every second. The callback's return value keeps
                                // it running while playback continues, and a tick that finds
                                // playback stopped clears IsPlaying. After three ticks, for
                                // example, the message shows 00:00:03.
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (CrossMediaManager.Current.IsPlaying())
                                        {
                                            _audioMessageTimeSpan = _audioMessageTimeSpan.Add(TimeSpan.FromSeconds(1));
                                            _selectedMessage.AudioMessageTimer = _audioMessageTimeSpan.ToString(@"hh\:mm\:ss");
                                        }
                                        else
                                        {
                                            _selectedMessage.IsPlaying = false;
                                        }
                                    });
                                    return CrossMediaManager.Current.IsPlaying();
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        // Processes the user id.
        public async void ProcessUserId()
        {
            try
            {
                // Turns the typed id of the first Entry row into a full recipient. It stops
                // without change if the id is empty or already belongs to a recipient. Cached
                // contacts are used directly; other ids are looked up as user profiles. The
                // current user's own id and unknown ids are refused with an alert.
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();
                _contacts ??= await ServiceClient.PostAsync<string, List<MessageUser>>(MethodOperations.Update, string.Empty, "{0}/Messaging/GetCustomers", App.BusinessEntityConfiguration!.Id, LocalSettings.DeviceInfo.Token);
                SelectUserViewModel user = null;
                for (var index = 0; index < ToUserList.Count; index++)
                {
                    if (ToUserList[index].Entry)
                    {
                        if (string.IsNullOrWhiteSpace(ToUserList[index].UserId))
                        {
                            break;
                        }
                        if (ToUserList.ToList().Exists(c => !c.Entry && c.UserId == ToUserList[index].UserId))
                        {
                            break;
                        }
                        if (_contacts.Any(c => c.UserId == ToUserList[index].UserId))
                        {
                            var contact = _contacts.First(c => c.UserId == ToUserList[index].UserId);
                            user = new SelectUserViewModel(contact)
                            {
                                BranchId = App.Branch.BranchId,
                                BranchName = App.Branch.BranchName,
                                UserTypeIcon = "\uF007"
                            };
                        }
                        else
                        {
                            var usr = await StorageClient.GetAsync<UserProfile>(ToUserList[index].UserId, ToUserList[index].UserId, App.BusinessEntityConfiguration!.BusinessId);
                            if (usr is not null)
                            {
                                if (usr.Id == LocalSettings.User.Id)
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await UserDialogs.Instance.AlertAsync(AppMessages.MessageToSelf, AppResources.StringInvalid, AppResources.StringOK);
                                }
                                else
                                {
                                    user = new SelectUserViewModel
                                    {
                                        BranchId = App.Branch.BranchId,
                                        BranchName = App.Branch.BranchName,
                                        CountryCode = ToUserList[index].CountryCode,
                                        Entry = false,
                                        FirstName = usr.FirstName,
                                        ImageUrl = usr.PictureURL,
                                        JobTitle = usr.JobTitle,
                                        Locality = App.Branch.City,
                                        Mobile = string.Empty,
                                        MobileNumber = ToUserList[index].Mobile,
                                        Name = usr.UserName,
                                        UserId = usr.Id
                                    };
                                }
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await UserDialogs.Instance.AlertAsync(AppMessages.UserNotFound, AppResources.StringInvalid, AppResources.StringOK);
                            }
                        }
                        // The Entry row is replaced only when a user was resolved, and the new
                        // recipient goes to the end of the list.
                        if (user is not null)
                        {
                            ToUserList.RemoveAt(index);
                        }
                        break;
                    }
                }
                if (user is not null)
                {
                    ToUserList.Add(user);
                }
                SetMessage();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        // Audio recorder service audio input received.
        private void AudioRecorderService_AudioInputReceived(object sender, string audioFile)
        {
            // An empty file path resets the recording UI and drops every attachment. Otherwise the
            // clip is added with media id 1, and its duration text comes from the recording timer;
            // for example, 75 ticks give 00:01:15.
            if (string.IsNullOrWhiteSpace(audioFile))
            {
                IsAudioMessage = false;
                SelectedMediaList.Clear();
                _selectedMedia.Clear();
                HideButtons = false;
                AudioMessageTimer = string.Empty;
            }
            else
            {
                _selectedMedia.Add(new MessageMedia
                {
                    MediaId = 1,
                    MediaInfo = _audioMessageTimeSpan.ToString(@"hh\:mm\:ss"),
                    MediaType = MediaTypes.Audio,
                    MediaUrl = Utils.ConvertToBase64(_audioRecorderService.GetAudioFileStream())
                });
                SelectedMediaList.Add(new MessageMediaViewModel
                {
                    IsAudio = true,
                    MediaBytes = Utils.ToByteArray(_audioRecorderService.GetAudioFileStream()),
                    MediaId = 1,
                    MediaInfo = _audioMessageTimeSpan.ToString(@"hh\:mm\:ss")
                });
            }
            // Either way the send button returns to its idle colour and CanSend is recomputed.
            SendButtonBGColor = "SeaGreen";
            SetMessage();
        }

        // Inits the audio message.
        private async Task InitAudioMessage()
        {
            // Starts recording, hides the attachment buttons and turns the send button red. The
            // one-second timer advances the shared elapsed time on the main thread and stops once
            // IsRecording turns false.
            await _audioRecorderService.StartRecording();
            HideButtons = true;
            IsAudioMessage = true;
            SendButtonBGColor = "IndianRed";
            AudioMessageTimer = string.Empty;
            _audioMessageTimeSpan = new TimeSpan();
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    _audioMessageTimeSpan = _audioMessageTimeSpan.Add(TimeSpan.FromSeconds(1));
                    AudioMessageTimer = _audioMessageTimeSpan.ToString(@"hh\:mm\:ss");
                });
                return _audioRecorderService.IsRecording;

            });
        }

        // Sends the message.
        public async void SendMessage()
        {
            try
            {
                // The send button doubles as a record control. During a recording it stops and
                // keeps the clip, which then arrives through AudioInputReceived. When there is
                // nothing to send, it starts a recording instead.
                if (_audioRecorderService.IsRecording)
                {
                    await _audioRecorderService.StopRecording(true);
                    return;
                }
                // ShowSend false disables CommandSend until finally sets it back. The 10 ms delay
                // yields before SetMessage and the send work run.
                ShowSend = false;
                await Task.Delay(10);
                ShowActionSheet = false;
                SetMessage();
                if (CanSend)
                {
                    // Nothing is sent without a hub connection. The alert tells an unreachable
                    // server apart from a lost internet connection.
                    if (!LocalSettings.IsMessagingConnected)
                    {
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorServerUnavailable, AppResources.StringOffline, AppResources.StringOK);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                        }
                        return;
                    }
                    EnableAdd = false;
                    // The first send of a new conversation copies the chosen recipients into
                    // ToUserListFinal, and later sends use that list.
                    if (!ToUserListFinal.Any())
                    {
                        foreach (var usr in ToUserList.Where(c => !c.Entry))
                        {
                            ToUserListFinal.Add(usr);
                        }
                    }
                    // Recipients go out as non-sender customers with no seen time. The current
                    // user is appended as the sender, with branch details.
                    var users = ToUserListFinal.Where(c => !c.Entry).Select(c => c.GetUser()).ToList();
                    foreach (var user in users)
                    {
                        user.SeenAt = default;
                        user.Sender = false;
                        user.Customer = true;
                    }
                    users.Add(new MessageUser
                    {
                        BranchId = App.Branch.BranchId,
                        BranchName = App.Branch.BranchName,
                        CountryCode = LocalSettings.User.CountryCode,
                        FirstName = LocalSettings.User.FirstName,
                        ImageUrl = LocalSettings.User.PictureURL,
                        JobTitle = LocalSettings.User.JobTitle,
                        Locality = App.Branch.City,
                        MessagingId = App.Branch.MessagingId,
                        MobileNumber = LocalSettings.User.MobileNumber,
                        Name = LocalSettings.User.UserName,
                        Sender = true,
                        UserId = LocalSettings.User.Id
                    });
                    var replyMedia = _replyMessage?.MediaList?.FirstOrDefault();
                    // The group id does not depend on selection order. Recipients u3 and u1 with
                    // sender u2 give u1,u2,u3 because the ids are sorted before joining.
                    _group = string.Join(",", users.Select(d => d.UserId).OrderBy(d => d));
                    var message = new MessageData
                    {
                        CompanyName = App.BusinessEntityConfiguration.CompanyName,
                        GroupId = _group,
                        Id = PlatformHelper.GetId<MessageData>(LocalSettings.User.Id),
                        MediaList = _selectedMedia.ToList(),
                        Message = Message,
                        MessageUsers = users,
                        ReplyMedia = (replyMedia?.MediaType == MediaTypes.Video ? _replyThumbnail : replyMedia?.MediaUrl) ?? string.Empty,
                        ReplyMessageDT = _replyMessage?.MessageDT ?? default,
                        ReplyMessageId = _replyMessage?.Id ?? string.Empty,
                        ReplyMessageText = _replyMessage?.Message ?? string.Empty,
                        ReplyName = ReplyName ?? string.Empty,
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        UserId = LocalSettings.User.Id
                    };
                    // Select is lazy, so both delegates start when ToArray runs inside WhenAll and
                    // then run together. If saving media or the hub call throws, WhenAll rethrows.
                    // The message then stays out of the store and the composer keeps its content.
                    var tasks = new Func<Task>[]
                    {
                        async () => await Utils.SaveMessagingMedia(message.Id, _selectedMedia).ConfigureAwait(false),
                        async () => await LocalSettings.HubMessaging.InvokeAsync("SendMessage", message).ConfigureAwait(false)
                    }.Select(task => task());
                    await Task.WhenAll(tasks.ToArray());
                    LocalSettings.Messages.TryAdd(message.Id, message);
                    // If the newest shown message is the current user's and falls in the same
                    // minute, its time label is cleared and the new message carries it.
                    if (Messages.Any())
                    {
                        var fMsg = Messages.OrderByDescending(c => c.MessageDT).First();
                        if (fMsg.MessageTime == message.MessageDT.GetLocalDateString("MMM dd, HH:mm") && fMsg?.UserId == LocalSettings.User.Id)
                        {
                            fMsg.MessageTime = string.Empty;
                        }
                    }
                    // When the list is empty but the store already has messages for this group,
                    // the whole group is loaded instead of one message being appended.
                    if (!Messages.Any() && LocalSettings.Messages?.Values.Any(c => c.GroupId == _group) == true)
                    {
                        LoadMessagesForGroup(_group);
                    }
                    else
                    {
                        var vm = new MessagingViewModel(_mediaService, message, true);
                        Messages.Add(vm);
                        RefreshScrollDown?.Invoke(string.Empty);
                    }
                    // The composer is reset to empty text with no attachment, quote or recording,
                    // which leaves CanSend false.
                    Message = string.Empty;
                    IsMedia = false;
                    IsNewsArticle = false;
                    ShowReply = false;
                    HideButtons = false;
                    IsAudioMessage = false;
                    _replyMessage = null;
                    SelectedMediaList.Clear();
                    _selectedMedia.Clear();
                    SendButtonBGColor = "SeaGreen";
                    AudioMessageTimer = string.Empty;
                    SetMessage();
                }
                else
                {
                    await InitAudioMessage();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                ShowSend = true;
            }
        }

        // Receives the message.
        private void ReceiveMessage(MessageData messagingData)
        {
            // Ignored until the conversation has recipients. Users of the incoming message without
            // a seen time get the current UTC time, and the current user's own unseen messages in
            // the group are marked seen.
            if (!ToUserListFinal.Any())
            {
                return;
            }
            _received = true;
            EnableAdd = false;
            if (messagingData is not null)
            {
                if (messagingData.MessageUsers.Any(c => c.SeenAt == default))
                {
                    foreach (var messageUser in messagingData.MessageUsers.Where(c => c.SeenAt == default).OrderBy(d => d.Name))
                    {
                        messageUser.SeenAt = DateTime.UtcNow;
                    }
                }
            }
            foreach (var message in Messages.Where(c => c.GroupId == _group && c.UserId == LocalSettings.User.Id && !c.Seen))
            {
                message.Seen = true;
            }
            // Only messages already stored in LocalSettings.Messages for this group and not yet
            // shown are appended, oldest first. The messagingData object is not added itself.
            var messages = LocalSettings.Messages.Values.Where(c => c.GroupId == _group && !Messages.Any(d => d.MessageId == c.Id));
            if (messages is not null && messages.Any())
            {
                var fMsg = Messages.OrderByDescending(c => c.MessageDT).FirstOrDefault();
                foreach (var message in messages.OrderBy(c => c.MessageDT))
                {
                    // When a new message falls in the same minute as the previous one and that
                    // previous one is from another user, the previous label is cleared. Each
                    // appended message then becomes the previous one for the next.
                    if (fMsg?.MessageTime == message.MessageDT.GetLocalDateString("MMM dd, HH:mm") && fMsg.UserId != LocalSettings.User.Id)
                    {
                        fMsg.MessageTime = string.Empty;
                    }
                    fMsg = new MessagingViewModel(_mediaService, message, true);
                    Messages.Add(fMsg);
                }
            }
            RefreshScrollDown?.Invoke(string.Empty);
            // The seen-time update is started without awaiting.
            UpdateSeenAt();
        }

        // Receives the seen at.
        private void ReceiveSeenAt(string group)
        {
            // A seen notice for the open group marks every shown message as seen. Notices for
            // other groups are ignored.
            if (_group == group)
            {
                foreach (var message in Messages.Where(c => !c.Seen))
                {
                    message.Seen = true;
                }
            }
        }

        // Receives the sent.
        private void ReceiveSent(string messageId)
        {
            // Ids that are not in the local store are ignored. Only the current user's unsent
            // message with this id in the open group is marked sent.
            if (LocalSettings.Messages.TryGetValue(messageId, out var sentMessage) && _group == sentMessage.GroupId)
            {
                foreach (var message in Messages.Where(c => c.MessageId == messageId && c.Sender && !c.MessageSent))
                {
                    message.MessageSent = true;
                }
            }
        }

        // Loads the messages for group.
        private void LoadMessagesForGroup(string group)
        {
            // Rebuilds the list from the store. View models are built in parallel into a
            // ConcurrentBag, which has no order, so they are sorted by time afterwards.
            EnableAdd = false;
            Messages.Clear();
            ToUserList.Clear();
            var lstTasks = new List<Task>();
            var messages = new ConcurrentBag<MessagingViewModel>();
            if (LocalSettings.Messages.Values.Any(c => c.GroupId == group))
            {
                var msgs = LocalSettings.Messages.Values.Where(c => c.GroupId == group);
                foreach (var msg in msgs)
                {
                    lstTasks.Add(Task.Factory.StartNew(() => messages.Add(new MessagingViewModel(_mediaService, msg, false))));
                }
                Task.WaitAll(lstTasks.ToArray());
                // Messages are grouped by local minute. Within a group, a message shows its time
                // when it is the last one or when its sender differs from the previous sender. For
                // senders A, B, A in one minute, the first A is blank, B shows the time, and the
                // last A shows it too.
                foreach (var gm in messages.OrderBy(e => e.MessageDT).GroupBy(f => f.MessageDT.GetLocalDateString("MMM dd, HH:mm")))
                {
                    var lastUser = gm.First().UserId;
                    var count = gm.Count();
                    foreach (var msg in gm.OrderBy(e => e.MessageDT))
                    {
                        count--;
                        if (count == 0 || lastUser != msg.UserId)
                        {
                            msg.MessageTime = msg.MessageDT.GetLocalDateString("MMM dd, HH:mm");
                        }
                        else
                        {
                            msg.MessageTime = string.Empty;
                        }
                        Messages.Add(msg);
                        if (lastUser != msg.UserId)
                        {
                            lastUser = msg.UserId;
                        }
                    }
                }
                // Recipients come from the first stored message's user list, sorted by name,
                // leaving out the current user and anyone already in ToUserListFinal.
                foreach (var user in msgs.First().MessageUsers.OrderBy(d => d.Name))
                {
                    if (user.UserId != LocalSettings.User.Id && !ToUserListFinal.ToList().Exists(c => c.UserId == user.UserId))
                    {
                        ToUserList.Add(new SelectUserViewModel(user));
                        ToUserListFinal.Add(new SelectUserViewModel(user));
                    }
                }
                RefreshScrollDown?.Invoke(string.Empty);
            }
        }

        // Sets the message.
        private void SetMessage()
        {
            ShowActionSheet = false;
            // Sending needs content (text, an attachment, a news article or a quote) and at least
            // one recipient that is not an Entry row, in either list. Typed text with only an
            // Entry row gives false. The action sheet and any open message menu are closed as
            // well.
            CanSend = (Message.Length > 0 || SelectedMediaList.Any() || IsNewsArticle || _replyMessage is not null) && (ToUserList.Any(c => !c.Entry) || ToUserListFinal.Any(c => !c.Entry));
            foreach (var msg in Messages.Where(c => c.ShowMenu))
            {
                msg.ShowMenu = false;
            }
        }

        #endregion
    }
}
