/*
 * Lets the user pick recipients from a list passed in by navigation, and then either returns the
 * picked users to the caller or forwards a cached message to them. Initialize reads the navigation
 * parameters, builds a preview of the forwarded message and its media, and then fills the visible
 * list through Search, which runs again whenever SearchText changes. Select toggles users in and
 * out of SelectedUsers. ProcessSelected either sends a new message through the messaging hub and
 * caches the reply in LocalSettings.Messages, or closes the popups and hands back the selection.
 * CanNavigate and CanProcess gate the commands while an operation runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Microsoft.AspNetCore.SignalR.Client;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class SelectUserPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set from navigation; chooses between forwarding a message and simply returning the
        /// selection.
        /// </summary>
        private bool _messageForward;
        private bool _canProcess;
        private bool _hasImage;
        private bool _showMessage;
        private bool _showSeparator;
        private bool _isAudio;
        private bool _isNewsArticle;
        private string _searchText;
        private string _messageId;
        private string _message;
        private string _audioDuration;
        /// <summary>
        /// Full candidate list from the Users parameter; Users holds only the filtered, name-sorted
        /// view of it.
        /// </summary>
        private List<SelectUserViewModel> _userList;
        private readonly IMediaService _mediaService;
        private ObservableCollection<SelectUserViewModel> _users = new ObservableCollection<SelectUserViewModel>();
        private ObservableCollection<SelectUserViewModel> _selectedUsers = new ObservableCollection<SelectUserViewModel>();
        private ObservableCollection<MessageMediaViewModel> _selectedMedia = new ObservableCollection<MessageMediaViewModel>();

        public DelegateCommand CommandClosePopup { get; private set; }
        public DelegateCommand CommandProcessSelected { get; private set; }
        public DelegateCommand<SelectUserViewModel> CommandSelect { get; private set; }

        public SelectUserPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IMediaService mediaService) : base(navigationService, serviceClient, storageClient)
        {
            _mediaService = mediaService;
            // Close and select are disabled while CanNavigate is false, and processing while
            // CanProcess is false, so a tap cannot start a second run of the same action.
            CommandClosePopup = new DelegateCommand(ClosePopupAsync).ObservesCanExecute(() => CanNavigate);
            CommandSelect = new DelegateCommand<SelectUserViewModel>(Select).ObservesCanExecute(() => CanNavigate);
            CommandProcessSelected = new DelegateCommand(ProcessSelected).ObservesCanExecute(() => CanProcess);
        }

        /// <summary>
        /// Runs as async void, so the caller does not wait for the media preview to load; Search
        /// runs last, after the preview fields are set.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Enables the process command, which starts disabled because the backing flag defaults
            // to false.
            CanProcess = true;
            _userList = parameters.GetValue<List<SelectUserViewModel>>("Users");
            _messageId = parameters.GetValue<string>("MessageId");
            MessageForward = parameters.GetValue<bool>("MessageForward");

            if (!MessageForward)
            {
                Title = AppResources.StringSelect;
            }
            else
            {
                Title = AppResources.StringForwardMessage;

                // Without a cached entry for the id, no preview is shown, but the user list still
                // loads.
                if (LocalSettings.Messages.ContainsKey(_messageId))
                {
                    var messageData = LocalSettings.Messages[_messageId];

                    // A null MediaList counts as no media, because null == true is false.
                    HasMedia = messageData.MediaList?.Any() == true;

                    if (HasMedia)
                    {
                        var mediaToAddList = await Utils.GetMessagingMedia(_messageId, messageData.MediaList);

                        foreach (var mediaToAdd in mediaToAddList)
                        {
                            SelectedMedia.Add(mediaToAdd);

                            // Only videos get a thumbnail, generated here from the local file.
                            if (mediaToAdd.IsVideo)
                            {
                                var videoInfo = _mediaService.GetVideoInfo(mediaToAdd.MediaPathLocal);

                                if (videoInfo?.Thumbnail?.Length > 0)
                                {
                                    mediaToAdd.ThumbnailBytes = videoInfo.Thumbnail;
                                    // The factory builds a fresh stream over the same bytes each
                                    // time the image source is read, so the thumbnail can be
                                    // loaded more than once.
                                    mediaToAdd.Thumbnail = ImageSource.FromStream(() =>
                                    {
                                        var ms = new MemoryStream(videoInfo.Thumbnail);
                                        ms.Seek(0, SeekOrigin.Begin);
                                        return ms;
                                    });
                                }
                            }
                        }
                    }

                    // Only the first media item decides whether the preview is audio; its
                    // MediaInfo is shown as the duration, or empty if it is missing.
                    IsAudio = messageData.MediaList?.FirstOrDefault()?.MediaType == MediaTypes.Audio;

                    if (IsAudio)
                    {
                        AudioDuration = messageData.MediaList?.FirstOrDefault()?.MediaInfo ?? string.Empty;
                    }

                    ShowMessage = !string.IsNullOrWhiteSpace(messageData.Message);
                    Message = messageData.Message ?? string.Empty;
                    // The separator appears only when both media and text are present.
                    ShowSeparator = HasMedia && ShowMessage;
                }
            }

            Search();
        }

        private async void ClosePopupAsync()
        {
            // Disables close and select until the popup stack has been cleared.
            CanNavigate = false;

            // Sends the same SelectUserPage flag that both branches of ProcessSelected pass when
            // they close the popups.
            await NavigationService.ClearPopupStackAsync(new NavigationParameters { { "SelectUserPage", true } });

            CanNavigate = true;
        }

        /// <summary>
        /// Toggles one user. It either marks the user and appends it to SelectedUsers, or unmarks
        /// it and removes the first entry with the same UserId, so removal works even if the list
        /// holds a different instance for that user.
        /// </summary>
        private void Select(SelectUserViewModel selectUserViewModel)
        {
            CanNavigate = false;

            if (!selectUserViewModel.Selected)
            {
                selectUserViewModel.Selected = true;
                SelectedUsers.Add(selectUserViewModel);
            }
            else
            {
                selectUserViewModel.Selected = false;

                for (var index = 0; index < SelectedUsers.Count; index++)
                {
                    if (SelectedUsers[index].UserId == selectUserViewModel.UserId)
                    {
                        SelectedUsers.RemoveAt(index);
                        break;
                    }
                }
            }

            CanNavigate = true;
        }

        private async void ProcessSelected()
        {
            try
            {
                // Disabled before anything else so a second tap cannot send twice; the finally
                // block re-enables it on every exit, including the early return when nothing is
                // selected.
                CanProcess = false;

                if (!SelectedUsers.Any())
                {
                    return;
                }

                if (_messageForward)
                {
                    // Recipients are the selected users converted to message users, with the
                    // current user appended as the sender.
                    var messageUserList = SelectedUsers.Select(c => c.GetUser()).ToList();

                    messageUserList.Add(new MessageUser
                    {
                        BranchId = App.Branch.BranchId,
                        BranchName = App.Branch.BranchName,
                        CountryCode = LocalSettings.User.CountryCode,
                        FirstName = LocalSettings.User.FirstName,
                        JobTitle = LocalSettings.User.JobTitle,
                        Locality = App.Branch.City,
                        MobileNumber = LocalSettings.User.MobileNumber,
                        Name = LocalSettings.User.UserName,
                        Sender = true,
                        UserId = LocalSettings.User.Id
                    });

                    // GroupId joins all participant ids, sender included, in sorted order, so the
                    // same set of people gives the same id whatever order they were picked in; for
                    // picked ids b and a plus sender c it is a,b,c. Media and text come from the
                    // cached original, and the reply fields are cleared.
                    var messageData = new MessageData
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        CompanyName = App.BusinessEntityConfiguration.CompanyName,
                        GroupId = string.Join(",", messageUserList.Select(d => d.UserId).OrderBy(d => d)),
                        Id = PlatformHelper.GetId<MessageData>(LocalSettings.User.Id),
                        MediaList = LocalSettings.Messages[_messageId].MediaList,
                        Message = LocalSettings.Messages[_messageId].Message,
                        MessageUsers = messageUserList,
                        ReplyMedia = string.Empty,
                        ReplyMessageId = string.Empty,
                        ReplyMessageText = string.Empty,
                        ReplyName = string.Empty,
                        UserId = LocalSettings.User.Id
                    };

                    // The hub returns the stored message. Its Id becomes the cache key, and TryAdd
                    // leaves any existing entry under that key unchanged.
                    var returnMessageData = await LocalSettings.HubMessaging.InvokeAsync<MessageData>("SendMessage", messageData);

                    LocalSettings.Messages.TryAdd(returnMessageData.Id, returnMessageData);

                    await NavigationService.ClearPopupStackAsync(new NavigationParameters
                    {
                        {"MessageForward", _messageForward},
                        {"Message", returnMessageData},
                        {"SelectUserPage", true}
                    });
                }
                else
                {
                    // Hands back a copy of the selection as a list rather than the observable
                    // collection itself.
                    await NavigationService.ClearPopupStackAsync(new NavigationParameters
                    {
                        {"SelectUserPage", true},
                        {"SelectedUsers", SelectedUsers.ToList()}
                    });
                }
            }
            catch (Exception ex)
            {
                // With internet access the error is reported to App Center and its text is shown.
                // Without it, a generic offline alert is shown and nothing is reported.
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
                CanProcess = true;
            }
        }

        /// <summary>
        /// Rebuilds Users from _userList. A blank search text shows every user; otherwise only
        /// users whose UserId, MobileNumber or Name contains the text, ignoring case, are shown
        /// (for example ann matches Joanna). Both cases are ordered by Name.
        /// </summary>
        private void Search()
        {
            Users.Clear();

            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var selectUserViewModel in _userList.OrderBy(c => c.Name))
                {
                    Users.Add(selectUserViewModel);
                }
            }
            else
            {
                foreach (var selectUserViewModel in _userList.Where(b => b.UserId.ToUpper().Contains(SearchText?.ToUpper()) || b.MobileNumber.ToUpper().Contains(SearchText?.ToUpper()) || b.Name.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(c => c.Name))
                {
                    Users.Add(selectUserViewModel);
                }
            }
        }

        public bool MessageForward
        {
            get => _messageForward;
            set => SetProperty(ref _messageForward, value);
        }

        public bool CanProcess
        {
            get => _canProcess;
            set => SetProperty(ref _canProcess, value);
        }

        /// <summary>
        /// Uses the _hasImage field but is true when the forwarded message has any media items of
        /// any type.
        /// </summary>
        public bool HasMedia
        {
            get => _hasImage;
            set => SetProperty(ref _hasImage, value);
        }

        public bool ShowMessage
        {
            get => _showMessage;
            set => SetProperty(ref _showMessage, value);
        }

        public bool ShowSeparator
        {
            get => _showSeparator;
            set => SetProperty(ref _showSeparator, value);
        }

        public bool IsAudio
        {
            get => _isAudio;
            set => SetProperty(ref _isAudio, value);
        }

        public bool IsNewsArticle
        {
            get => _isNewsArticle;
            set => SetProperty(ref _isNewsArticle, value);
        }

        public string AudioDuration
        {
            get => _audioDuration;
            set => SetProperty(ref _audioDuration, value);
        }

        public string Message
        {
            get => _message;
            // Assigning a different message also rebuilds the user list through Search.
            set => SetProperty(ref _message, value, Search);
        }

        public string SearchText
        {
            get => _searchText;
            // Each change of the search text refilters the list immediately.
            set => SetProperty(ref _searchText, value, Search);
        }

        public ObservableCollection<SelectUserViewModel> Users
        {
            get => _users;
            set => SetProperty(ref _users, value);
        }

        public ObservableCollection<SelectUserViewModel> SelectedUsers
        {
            get => _selectedUsers;
            set => SetProperty(ref _selectedUsers, value);
        }

        public ObservableCollection<MessageMediaViewModel> SelectedMedia
        {
            get => _selectedMedia;
            set => SetProperty(ref _selectedMedia, value);
        }
    }
}
