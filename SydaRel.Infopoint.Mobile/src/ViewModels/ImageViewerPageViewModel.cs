/*
 * Shows the images of one message and saves them to the device gallery. Initialize reads the
 * title, subtitle, message id and a media list from the navigation parameters. It resolves the
 * media through Utils.GetMessagingMedia and appends one ImageTemplateViewModel per result to
 * Images. SaveImage, run by CommandSaveImage, checks storage permission and then passes each
 * image's bytes to IMediaService, reporting every image's outcome separately.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels;

/// <summary>
/// Displays the images of a message and saves them to the gallery.
/// </summary>
public class ImageViewerPageViewModel : ViewModelBase
{
	#region Properties

	/// <summary>
	/// Can-execute follows CanNavigate, which SaveImage clears while it runs, so the command stays
	/// disabled until saving ends.
	/// </summary>
	public DelegateCommand CommandSaveImage { get; set; }

	private string _subtitle;
	/// <summary>
	/// Service used to save images to the gallery.
	/// </summary>
	private readonly IMediaService _mediaService;
	/// <summary>
	/// Stores the Subtitle to display below the title.
	/// </summary>
	public string Subtitle
	{
		get => _subtitle;
		set => SetProperty(ref _subtitle, value);
	}

	/// <summary>
	/// Backing store for Images; it starts empty and Initialize only appends to it.
	/// </summary>
	public ObservableCollection<ImageTemplateViewModel> _images = new();
	public ObservableCollection<ImageTemplateViewModel> Images
	{
		get => _images;
		set => SetProperty(ref _images, value);
	}

	#endregion Properties

	#region Constructor

	public ImageViewerPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IMediaService mediaService) : base(navigationService, serviceClient, storageClient)
	{
		CommandSaveImage = new DelegateCommand(SaveImage).ObservesCanExecute(() => CanNavigate);

		_mediaService = mediaService;
	}

	#endregion Constructor

	#region Public Method

	/// <summary>
	/// Load the images of the message.
	/// </summary>
	public async override void Initialize(INavigationParameters parameters)
	{
		// Missing values become empty strings, which also feed the filenames built in SaveImage.
		Title = parameters.GetValue<string>("Title") ?? string.Empty;
		Subtitle = parameters.GetValue<string>("Subtitle") ?? string.Empty;
		string messageId = parameters.GetValue<string>("MessageId");

		List<MessageMedia> medias = parameters.GetValue<List<MessageMedia>>("Images");
		// A null or empty media list skips the lookup and leaves Images empty.
		if (medias != null && medias.Any())
		{
			foreach (MessageMediaViewModel localMedia in await Utils.GetMessagingMedia(messageId, medias, true))
			{
				Images.Add(new ImageTemplateViewModel(localMedia.Image, localMedia.MediaBytes));
			}
		}

		base.Initialize(parameters);
	}

	#endregion Public Method

	#region Private Method

	/// <summary>
	/// Save the image to the gallery/photo album.
	/// </summary>
	private async void SaveImage()
	{
		// Disable navigation
		CanNavigate = false;

		// Ask permission
		var status = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
		// The prompt appears only if storage permission is not already granted; a refusal alerts
		// the user, opens app settings and saves nothing.
		if (status != PermissionStatus.Granted && await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>() != PermissionStatus.Granted)
		{
			await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMediaLibraryUnavailable, AppResources.StringPermissionDenied, AppResources.StringOK);
			CrossPermissions.Current.OpenAppSettings();
		}
		else
		{
			var index = 1;
			foreach (ImageTemplateViewModel imageViewModel in Images)
			{
				// Everything except ASCII letters, digits, hyphens and dots is stripped, so spaces
				// and date-time separators vanish, and a title of Site A yields a name starting
				// SiteA-; index keeps names within one batch distinct.
				string filename = Regex.Replace($"{Title}-{Subtitle}-{DateTime.Now}-{index++}.jpg", "[^A-Za-z0-9-.]", "");
				// Save to user gallery
				string error = _mediaService.SaveMedia(imageViewModel.ImageBytes, filename);

				// Display error if something went wrong
				if (!string.IsNullOrWhiteSpace(error))
				{
					// A non-blank return from SaveMedia is the error text; a failed image gets its
					// own alert and the loop moves on to the next one.
					await UserDialogs.Instance.AlertAsync(error, AppResources.StringInfo, AppResources.StringOK);
				}
				else
				{
					UserDialogs.Instance.Toast(new ToastConfig(AppMessages.ImageSavedToLibrary)
					{ 
						Position = ToastPosition.Bottom,
						Duration = TimeSpan.FromSeconds(3)
					});
				}
			}
		}
		// Enable navigation
		CanNavigate = true;
	}

	#endregion Private Method
}
