/*
 * Plays a local video file passed in by navigation, shown with a title and subtitle, and saves it
 * to the device media library on request. Initialize picks the layout alignment from the video's
 * proportions and the platform, and builds the video source from the VideoUrl path. SaveVideo
 * obtains storage permission, reads the whole file into memory and hands the bytes to the media
 * service, then reports the outcome with an alert or a toast.
 */
using System.IO;
using System.Text.RegularExpressions;
using Octane.Xamarin.Forms.VideoPlayer;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class VideoViewerPageViewModel : ViewModelBase
    {
        private string _subtitle;
        private string _videoUrl;
        private readonly IMediaService _mediaService;
        private LayoutOptions _alignment;
        private VideoSource _video;

        public DelegateCommand CommandSaveVideo { get; set; }

        public VideoViewerPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IMediaService mediaService): base(navigationService, serviceClient, storageClient)
        {
            // Saving is disabled while CanNavigate is false, which SaveVideo sets for the duration
            // of a save.
            CommandSaveVideo = new DelegateCommand(SaveVideo).ObservesCanExecute(() => CanNavigate);
            _mediaService = mediaService;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            Title = parameters.GetValue<string>("Title") ?? string.Empty;
            Subtitle = parameters.GetValue<string>("Subtitle") ?? string.Empty;

            var videoWidth = parameters.GetValue<double>("VideoWidth");
            var videoHeight = parameters.GetValue<double>("VideoHeight");

            // Portrait video, or any video on iOS, fills the page; landscape video on other
            // platforms is centred. For example, 1080 wide by 1920 high fills, while 1920 by 1080
            // on Android is centred. Equal sizes count as landscape.
            if (videoHeight > videoWidth || DeviceInfo.Platform == DevicePlatform.iOS)
            {
                Alignment = LayoutOptions.FillAndExpand;
            }
            else
            {
                Alignment = LayoutOptions.Center;
            }

            _videoUrl = parameters.GetValue<string>("VideoUrl");

            if (!string.IsNullOrWhiteSpace(_videoUrl))
            {
                Video = VideoSource.FromFile(_videoUrl);
            }

            base.Initialize(parameters);
        }

        private async void SaveVideo()
        {
            CanNavigate = false;

            // Prompts the user only when storage permission is not already granted.
            var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            }

            if (permissionStatus == PermissionStatus.Granted)
            {
                // Joins title, subtitle and the current local time, then strips every character
                // except ASCII letters, digits, hyphens and dots, so the spaces, slashes and
                // colons of the time disappear; a title of My Clip becomes MyClip.
                var filename = Regex.Replace($"{Title}-{Subtitle}-{DateTime.Now}.mp4", "[^A-Za-z0-9-.]", "");

                try
                {
                    using (var filestream = File.Open(_videoUrl, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // A non-blank reply from the media service is shown as an alert; a blank
                        // reply means success and shows a three-second toast.
                        var responseMessage = _mediaService.SaveMedia(filestream.ToByteArray(), filename);

                        if (!string.IsNullOrWhiteSpace(responseMessage))
                        {
                            await UserDialogs.Instance.AlertAsync(responseMessage, AppResources.StringInfo, AppResources.StringOK);
                        }
                        else
                        {
                            UserDialogs.Instance.Toast(new ToastConfig(AppMessages.VideoSavedToLibrary)
                            {
                                Position = ToastPosition.Bottom,
                                Duration = TimeSpan.FromSeconds(3)
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // File and save errors are shown as an alert rather than rethrown.
                    await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringInfo, AppResources.StringOK);
                }
            }
            else
            {
                // After the alert, the app settings open so the user can grant the permission.
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMediaLibraryUnavailable, AppResources.StringPermissionDenied, AppResources.StringOK);
                CrossPermissions.Current.OpenAppSettings();
            }

            // This is reached only if no exception escapes the code above; otherwise the save
            // command stays disabled.
            CanNavigate = true;
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value);
        }

        public VideoSource Video
        {
            get => _video;
            set => SetProperty(ref _video, value);
        }

        public LayoutOptions Alignment
        {
            get => _alignment;
            set => SetProperty(ref _alignment, value);
        }
    }
}
