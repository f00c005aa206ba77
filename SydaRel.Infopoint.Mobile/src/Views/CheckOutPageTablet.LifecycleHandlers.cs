/*
 * Connects the tablet checkout page to its CheckOutPageViewModel. When the binding context
 * changes, the page stores the view model, subscribes to its property changes and logs page-view
 * events. If no terminal locations are loaded and the terminal is enabled, it also requests
 * location permission on Android, creates a terminal and loads the locations. OnAppearing
 * re-subscribes and attaches a one-shot Activated handler, and OnDisappearing unsubscribes and
 * disposes the payment view model. Property changes refresh command states, open the auth web
 * view, tag the web content for tablets and scroll to the selected location.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Devices;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Widgets;
using Rg.Plugins.Popup.Services;
using Stripe.Terminal;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SydaRel.Infopoint.Mobile.Content.Constants.ProductConstants;
using static SydaRel.Infopoint.Mobile.Devices.PrintingProvider;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckOutPageTablet : ContentPage
	{
		/// <summary>
		/// Tracks whether CheckOutPage_Activated is attached, so OnAppearing attaches it at most
		/// once until it fires.
		/// </summary>
		private bool isActivated = false;
		private Account _defaultAccount;
		private CheckOutPageViewModel checkOutViewModel = null;
		public CheckOutPageTablet()
		{
			InitializeComponent();

			BindingContextChanged += CheckOutPage_BindingContextChanged;
		}
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			SearchResults.IsVisible = false;

			if (!isActivated)
			{
				Activated += CheckOutPage_Activated;
				isActivated = true;
			}

			if (checkOutViewModel != null)
			{
				// Removing before adding keeps a single subscription, even when
				// BindingContextChanged has already subscribed or the page appears again; removing
				// a handler that is not attached does nothing.
				checkOutViewModel.PropertyChanged -= ViewModel_PropertyChanged;
				checkOutViewModel.PropertyChanged += ViewModel_PropertyChanged;

				AppCenterLogService.TrackEvent($"Infopoint - PC - {nameof(CheckOutPageTablet)}");
				AppCenterLogService.TrackEvent($"Infopoint - PC - {nameof(CheckOutPageTablet)} - {checkOutViewModel.TransactionType}");
			}
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			if (checkOutViewModel != null)
			{
				checkOutViewModel.PropertyChanged -= ViewModel_PropertyChanged;
				// The payment view model is disposed on every disappearance, not only when the
				// page is discarded.
				checkOutViewModel.PaymentViewModel.OnDispose();
			}
		}

		private void CheckOutPage_Activated(object sender, EventArgs e)
		{
			// The handler detaches itself and resets the flag, so it runs once per appearance.
			Activated -= CheckOutPage_Activated;
			isActivated = false;

			if (Device.RuntimePlatform == Device.Android)
			{
				var viewModel = BindingContext as CheckOutPageViewModel;
				// Clearing the list and then reassigning it changes the property twice, so bound
				// views refresh even when the final list is the same reference.
				viewModel.Products.Products = null;
				viewModel.Products.Products = viewModel.ProductListWithCart;
			}
		}

		private async void StackLayout_PanUpdated(object sender, PanUpdatedEventArgs e)
		{
			if (e.StatusType == GestureStatus.Running)
			{
				var layout = (StackLayout)sender; ;
				// Adds the pan total to the current offset and clamps the result to the range -200
				// to 0. With an offset of -50, a TotalY of -180 gives -230, clamped to -200; a
				// TotalY of +80 gives 30, clamped to 0.
				layout.TranslationY = Math.Max(Math.Min(0, e.TotalY + layout.TranslationY), -200);
			}
			else if (e.StatusType == GestureStatus.Canceled || e.StatusType == GestureStatus.Completed)
			{
				var layout = (StackLayout)sender;
				// When the gesture ends or is cancelled, the layout slides back to its resting
				// position.
				await layout.TranslateTo(layout.TranslationX, 0);
			}
		}

		private void CheckOutPage_BindingContextChanged(object sender, EventArgs e)
		{
			checkOutViewModel = BindingContext as CheckOutPageViewModel;

			if (checkOutViewModel != null)
			{
				checkOutViewModel.PropertyChanged += ViewModel_PropertyChanged;

				AppCenterLogService.TrackEvent($"Infopoint - PC - {nameof(CheckOutPageTablet)}");
				AppCenterLogService.TrackEvent($"Infopoint - PC - {nameof(CheckOutPageTablet)} - {checkOutViewModel.TransactionType}");
			}

			// If any link in the null-conditional chain is null, the lifted comparison is false
			// and the lookup is skipped.
			if (checkOutViewModel?.PaymentViewModel?.AvailableLocations?.Count < 1
				&& HardwareDevices.Instance.IsTerminalEnabled)
			{
				checkOutViewModel?.PaymentViewModel?.SetAvailableLocationsCommand.Execute();
				Device.InvokeOnMainThreadAsync(async () =>
				{
					var permission = true;
					if (Device.RuntimePlatform == Device.Android)
					{
						var permissionResult = await HardwareDevices.Instance.GetPermissionWithRationaleAsync(new Plugin.Permissions.Abstractions.Permission[] { Plugin.Permissions.Abstractions.Permission.Location });
						// Permission counts as granted only when the result exists and maps
						// Location to Granted.
						permission = permissionResult != null && permissionResult.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location) && permissionResult[Plugin.Permissions.Abstractions.Permission.Location] == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
					}
					if (permission)
					{
						// Each of the three callbacks clears LocationList, and locations are
						// fetched only when the awaited result is true.
						var award = await HardwareDevices.Instance.CreateTerminal().CreateAwaiter<Unit>(m => checkOutViewModel?.PaymentViewModel?.LocationList?.Clear(), m => checkOutViewModel?.PaymentViewModel?.LocationList?.Clear(), m => checkOutViewModel?.PaymentViewModel?.LocationList?.Clear());
						if (award)
						{
							checkOutViewModel?.PaymentViewModel?.TerminalGetAvailableLocationsCommand.Execute();
						}
					}
				});

			}
		}

		private async void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// nameof yields only the member name, such as "Name", so a same-named property on the
			// view model also matches here.
			if (e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsProduct)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsService)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsLabour)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.Name)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.Quantity)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.Price)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsCostMandatory)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.Cost)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.TaxPercent)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.MeasuringUnitList)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.MeasuringUnit)
				|| e.PropertyName == nameof(checkOutViewModel.CommandSaveCustomProduct)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsDetailsFilled)
				|| e.PropertyName == nameof(checkOutViewModel.AnonymousProduct.IsMaterial))
			{
				checkOutViewModel.CommandSaveCustomProduct.RaiseCanExecuteChanged();
				checkOutViewModel.CommandToggleCustomProductEntry.RaiseCanExecuteChanged();
			}
			else if (e.PropertyName == nameof(checkOutViewModel.IsWebviewVisible))
			{
				if (checkOutViewModel.IsWebviewVisible)
				{
					PseudoModal.IsVisible = true;
					// The overlay is made visible before the auth UI opens.
					await webviewChrome.PresentAuthUIAsync(new Uri(checkOutViewModel.WebContent), new Uri("http://localhost/oauthredirect"));
				}
			}
			else if (e.PropertyName == nameof(checkOutViewModel.WebContent))
			{
				// The suffix check stops recursion, because the assignment below raises this same
				// event again. For example, "a?b=1" becomes "a?b=1&isTablet=true", and the next
				// event sees the suffix and returns. A null value becomes "&isTablet=true".
				if (!(checkOutViewModel.WebContent ?? string.Empty).EndsWith("&isTablet=true"))
				{
					checkOutViewModel.WebContent = $"{checkOutViewModel.WebContent}&isTablet=true";
				}
			}
			else if (e.PropertyName == nameof(checkOutViewModel.PaymentViewModel.SelectedLocation))
			{
				var item = checkOutViewModel.PaymentViewModel.SelectedLocation;
				if (item != null)
				{
					// Waits 200 ms, then scrolls the results list so the selected location is
					// centred, with animation.
					await Task.Delay(200);
					SearchResults.ScrollTo(item, ScrollToPosition.Center, true);
				}
			}
		}
	}

}
