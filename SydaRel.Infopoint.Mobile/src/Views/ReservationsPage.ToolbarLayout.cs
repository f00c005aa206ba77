/*
 * Builds the reservations page in code: three toolbar commands, a scheduler day view fed with the
 * view model's reservations, and a time-block panel over a dimming overlay, all stacked in one
 * grid. Each control gets its data through bindings to property names of
 * ReservationsPageViewModel, so those bindings only resolve when the page's BindingContext is that
 * view model. The overlay and the panel share the ShowTimeBlock flag, so they show and hide
 * together.
 */
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlFilePath("Views\\Reservations\\ReservationsPage.xaml")]
	public partial class ReservationsPage : ContentPage
	{
		private void BuildLayout()
		{
			var refreshItem = new ToolbarItem();
			// Toolbar items take the page's BindingContext, which is what lets these path-only
			// command bindings resolve.
			refreshItem.SetBinding(MenuItem.CommandProperty, nameof(ReservationsPageViewModel.CommandRefresh));
			ToolbarItems.Add(refreshItem);

			var timeBlockItem = new ToolbarItem();
			timeBlockItem.SetBinding(MenuItem.CommandProperty, nameof(ReservationsPageViewModel.CommandDisplayTimeBlock));
			ToolbarItems.Add(timeBlockItem);

			var newReservationItem = new ToolbarItem();
			newReservationItem.SetBinding(MenuItem.CommandProperty, nameof(ReservationsPageViewModel.CommandNewReservation));
			ToolbarItems.Add(newReservationItem);

			var dataSource = new DataSource();
			var dayView = new DayView
			{
				DataStorage = new SchedulerDataStorage { DataSource = dataSource }
			};
			// TwoWay, so scrolling the day view writes the new start back to SelectedDate, and
			// changing SelectedDate moves the view.
			dayView.SetBinding(DayView.StartProperty, nameof(ReservationsPageViewModel.SelectedDate), BindingMode.TwoWay);
			dayView.SetBinding(DayView.WorkTimeProperty, nameof(ReservationsPageViewModel.BranchWorkTime));
			// The data source is not a visual child, so it has no BindingContext of its own.
			// Copying the day view's context lets the Reservations path on the next line resolve.
			dataSource.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: dayView));
			dataSource.SetBinding(DataSource.AppointmentsSourceProperty, nameof(ReservationsPageViewModel.Reservations));

			// Grid children with no row or column set share one cell, so this box covers the day
			// view at half opacity.
			var overlay = new BoxView { Opacity = 0.5, BackgroundColor = Color.Black };
			overlay.SetBinding(VisualElement.IsVisibleProperty, nameof(ReservationsPageViewModel.ShowTimeBlock));

			// The two levels a time is blocked for, the values SelectedTimeBlockType takes.
			var typePicker = new Picker { ItemsSource = new[] { "User", "Branch" } };
			typePicker.SetBinding(VisualElement.IsVisibleProperty, nameof(ReservationsPageViewModel.ShowTimeBlockLevels));
			typePicker.SetBinding(Picker.SelectedItemProperty, nameof(ReservationsPageViewModel.SelectedTimeBlockType), BindingMode.TwoWay);

			var descriptionEntry = new Entry();
			descriptionEntry.SetBinding(Entry.TextProperty, nameof(ReservationsPageViewModel.Description), BindingMode.TwoWay);

			var startPicker = new DatePicker();
			startPicker.SetBinding(DatePicker.DateProperty, nameof(ReservationsPageViewModel.StartDT), BindingMode.TwoWay);

			var endPicker = new DatePicker();
			endPicker.SetBinding(DatePicker.DateProperty, nameof(ReservationsPageViewModel.EndDT), BindingMode.TwoWay);

			var addButton = new Button();
			addButton.SetBinding(Button.CommandProperty, nameof(ReservationsPageViewModel.CommandAddTimeBlock));
			addButton.SetBinding(Button.TextProperty, nameof(ReservationsPageViewModel.StringAdd));

			var blockedTimesList = new ListView
			{
				ItemTemplate = new DataTemplate(() =>
				{
					var cell = new TextCell();
					// A row's own BindingContext is its list item, so the command is reached
					// through the page's BindingContext. The toolbar item above uses the same
					// command with no parameter, while a row passes the tapped item through ".".
					cell.SetBinding(TextCell.CommandProperty, new Binding("BindingContext." + nameof(ReservationsPageViewModel.CommandDisplayTimeBlock), source: this));
					cell.SetBinding(TextCell.CommandParameterProperty, ".");
					return cell;
				})
			};
			blockedTimesList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ReservationsPageViewModel.BlockedTimes));

			var saveButton = new Button();
			saveButton.SetBinding(Button.CommandProperty, nameof(ReservationsPageViewModel.CommandSaveTimeBlock));

			var timeBlockPanel = new StackLayout
			{
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				Children =
				{
					typePicker,
					descriptionEntry,
					startPicker,
					endPicker,
					addButton,
					blockedTimesList,
					saveButton
				}
			};
			timeBlockPanel.SetBinding(VisualElement.IsVisibleProperty, nameof(ReservationsPageViewModel.ShowTimeBlock));

			// Child order sets drawing order: the day view is at the bottom, the overlay above it
			// and the panel on top.
			Content = new Grid
			{
				Children =
				{
					dayView,
					overlay,
					timeBlockPanel
				}
			};
		}
	}
}
