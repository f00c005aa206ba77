/*
 * Builds the current user's conversation list from locally stored messages and keeps it up to
 * date. A conversation is keyed by the sorted, comma-joined user ids of its participants. Refresh
 * rebuilds Messages with one MessageViewModel per conversation, while MessageData notifications
 * from MessagingCenter replace only the affected entry through UpdateMessages. The navigation,
 * delete and mute commands observe CanNavigate, which each handler clears while working. Delete
 * and mute call the service first and change local state only when it returns true.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels;

/// <summary>
/// Lists the message conversations of the current user.
/// </summary>
public class MessagesPageViewModel : ViewModelBase
{
	#region Variables

	private ObservableCollection<MessageViewModel> _messages = new();

	#endregion Variables

	#region Properties

	/// <summary>
	/// Stores the latest message of each conversation.
	/// </summary>
	public ObservableCollection<MessageViewModel> Messages 
	{ 
		get=> _messages; 
		set => SetProperty(ref _messages, value); 
	}

	#endregion Properties

	#region Commands

	public DelegateCommand CommandBack { get; set; }

	/// <summary>
	/// Command to reload the conversations.
	/// </summary>
	public DelegateCommand CommandRefresh { get; set; }

	/// <summary>
	/// Command to go to the Messaging Page for a new message.
	/// </summary>
	public DelegateCommand CommandNewMessage { get; set; }

	/// <summary>
	/// Command to mute or unmute the selected conversation.
	/// </summary>
	public DelegateCommand<MessageViewModel> CommandMute { get; set; }
	/// <summary>
	/// Command to delete the selected conversation.
	/// </summary>
	public DelegateCommand<MessageViewModel> CommandDelete { get; set; }
	/// <summary>
	/// Command to open the selected conversation in the Messaging Page.
	/// </summary>
	public DelegateCommand<MessageViewModel> CommandEditMessage { get; set; }	

	#endregion Commands

	#region Constructor

	public MessagesPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
	{
		CommandRefresh = new DelegateCommand(Refresh);
		CommandNewMessage = new DelegateCommand(NewMessage).ObservesCanExecute(() => CanNavigate);
		CommandEditMessage = new DelegateCommand<MessageViewModel>(EditMessage).ObservesCanExecute(() => CanNavigate);
		CommandDelete = new DelegateCommand<MessageViewModel>(DeleteMessages).ObservesCanExecute(() => CanNavigate);
		CommandMute = new DelegateCommand<MessageViewModel>(Mute).ObservesCanExecute(() => CanNavigate);

		// The handler dispatches to the main thread so the bound collection is only changed there.
		MessagingCenter.Subscribe<object, MessageData>(this, "MessageData", (vm, messagingData)
			=> Device.BeginInvokeOnMainThread(() => UpdateMessages(messagingData)));
	}

	#endregion Constructor

	#region Public Method

	/// <summary>
	/// Fills the list from local storage only; nothing is fetched from the service here.
	/// </summary>
	public void Initialize()
	{
		Refresh();
	}

	#endregion Public Method

	#region Private Method

	/// <summary>
	/// Go to the Messaging Page for a new message.
	/// </summary>
	private async void NewMessage()
	{
		CanNavigate = false;
		UserDialogs.Instance.ShowLoading();
		// Phones navigate to the messaging page directly, other idioms through MainNavPage.
		if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone)
		{
			await NavigationService.NavigateAsync("MessagingPage");
		}
		else
		{
			await NavigationService.NavigateAsync("MainNavPage/MessagingPage");
		}
		CanNavigate = true;
	}

	private async void EditMessage(MessageViewModel messageViewModel)
	{
		CanNavigate = false;
		UserDialogs.Instance.ShowLoading();
		if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone)
		{
			// The selected conversation's group key is passed under MessageGroup.
			await NavigationService.NavigateAsync("MessagingPage",
				new NavigationParameters
				{
					{ "MessageGroup", messageViewModel.Group }
				});
		}
		else
		{
			await NavigationService.NavigateAsync("MainNavPage/MessagingPage",
				new NavigationParameters
				{
					{ "MessageGroup", messageViewModel.Group }
				});
		}
		CanNavigate = true;
	}

	private async void DeleteMessages(MessageViewModel messageViewModel)
	{
		try
		{
			// Disable Navigation
			CanNavigate = false;
			// Ask for confirmation
			if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteMessages, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
			{
				UserDialogs.Instance.ShowLoading();
				if (await ServiceClient.PostAsync<MessagingRequest, bool>(MethodOperations.Delete, string.Empty, "{0}/Messaging/MessagingData",
					new MessagingRequest
					{
						GroupId = messageViewModel.Group,
						UserId = LocalSettings.User.Id
					},
					LocalSettings.DeviceInfo.Token))
				{
					// After the service confirms, every stored message whose GroupId equals the
					// conversation key is removed, and Refresh rebuilds the list from what
					// remains.
					var data = LocalSettings.Messages.Values.Where(c => c.GroupId == messageViewModel.Group);
					foreach (var message in data)
					{
						LocalSettings.Messages.TryRemove(message.Id, out var _);
					}

					// Refresh view
					Refresh();
				}
			}
		}
		catch (Exception ex)
		{
			UserDialogs.Instance.HideLoading();
			// The exception is tracked and its text shown only when internet access is available;
			// otherwise a generic offline alert is shown instead.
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
			// Enable Navigation
			CanNavigate = true;
		}
	}

	private async void Mute(MessageViewModel messageViewModel)
	{
		try
		{
			// Disable Navigation
			CanNavigate = false;
			UserDialogs.Instance.ShowLoading();
			// The request carries the inverted mute flag; the local flag flips only when the
			// service returns true, so a false reply or an exception leaves it unchanged.
			if (await ServiceClient.PostAsync<MessagingRequest, bool>(MethodOperations.PATCH, "Mute", "{0}/Messaging/MessagingData",
				new MessagingRequest
				{
					GroupId = messageViewModel.Group,
					Muted = !messageViewModel.Muted,
					UserId = LocalSettings.User.Id
				},
				LocalSettings.DeviceInfo.Token))
			{
				messageViewModel.Muted = !messageViewModel.Muted;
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
			UserDialogs.Instance.HideLoading();
			// Enable Navigation
			CanNavigate = true;
		}
	}

	/// <summary>
	/// Refresh view
	/// </summary>
	private void Refresh()
	{
		Messages.Clear();
		// Sorting newest first before grouping makes GroupBy emit conversations in order of their
		// latest message, since groups appear in the order their first element is met. The key
		// sorts participant ids before joining, so ids b and a give key a,b whatever their stored
		// order.
		var grouped = LocalSettings.Messages.Values
							.OrderByDescending(b => b.MessageDT)
							.GroupBy(c => string.Join(",", c.MessageUsers.Select(d => d.UserId).OrderBy(d => d)));
		if (grouped != null && grouped.Any())
		{
			foreach (var chats in grouped)
			{
				// Takes the newest message in the group that lists the current user as a
				// participant; groups with no such message are skipped.
				var messages = chats
					.Where(x => x.MessageUsers.Any(a => LocalSettings.User?.Id == a.UserId)) // only messages for current user
					.OrderByDescending(c => c.MessageDT)
					.FirstOrDefault();
				if (messages != null)
				{
					// Unread count covers messages sent by someone else whose entry for the
					// current user still has a default SeenAt. Example: three messages from
					// another user with one already seen gives 2.
					var newCount = chats.Count(c => c.UserId != LocalSettings.User?.Id && c.MessageUsers
					.Any(d => d.UserId == LocalSettings.User.Id && d.SeenAt == default));
					Messages.Add(new MessageViewModel(newCount, messages));
				}
			}
		}
	}

	/// <summary>
	/// Update a selected message for new data from service or new message.
	/// </summary>
	/// <param name="messageData"></param>
	private void UpdateMessages(MessageData messageData)
	{
		// Update user messages
		var groupString = string.Join(",", messageData.MessageUsers.Select(d => d.UserId).OrderBy(e => e));

		// Remove and add message to reorder the last of the message
		if (Messages.ToList().Exists(c => c.Group == groupString))
		{
			// The key is built as in Refresh, so an existing entry for the same participants is
			// found and removed before the new one is added.
			var existingMessages = Messages.First(c => c.Group == groupString);
			// Remove old one
			Messages.Remove(existingMessages);
		}

		// The unread count uses the same rule as Refresh but matches stored messages on GroupId,
		// and the new entry is appended at the end of Messages.
		int newMessage = LocalSettings.Messages.Count(c => c.Value.GroupId == groupString
					&& c.Value.UserId != LocalSettings.User.Id
					&& c.Value.MessageUsers.Any(d => d.UserId == LocalSettings.User.Id && d.SeenAt == default));

		// Add new historic
		Messages.Add(new MessageViewModel(newMessage, messageData));
	}

	#endregion Private Method
}
