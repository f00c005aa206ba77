/*
 * Builds the row template for a list of shift time slots, with two time pickers bound to each
 * slot's Start and End and a remove button that calls a command on the page's view model, passing
 * that slot.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class UserSetupPage : ContentPage
	{
		internal static DataTemplate CreateShiftSlotTemplate()
		{
			// The factory runs once per cell, so each row gets its own controls.
			return new DataTemplate(() =>
			{
				var grid = new Grid { Margin = new Thickness(4d) };
				// Star widths split the row 45:45:10; on 300 units that gives 135, 135 and 30.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

				var startPicker = new TimePicker();
				startPicker.SetBinding(TimePicker.TimeProperty, "Start");
				// The text is black under the light theme and white under the dark theme.
				startPicker.SetAppThemeColor(TimePicker.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
				grid.Children.Add(startPicker);

				var endPicker = new TimePicker();
				Grid.SetColumn(endPicker, 1);
				endPicker.SetBinding(TimePicker.TimeProperty, "End");
				endPicker.SetAppThemeColor(TimePicker.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
				grid.Children.Add(endPicker);

				var removeButton = new Button { Text = "\uF37F" };
				removeButton.SetDynamicResource(Button.FontFamilyProperty, "IconizeShapesFontFamily");
				removeButton.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
				removeButton.TextColor = Color.Red;
				Grid.SetColumn(removeButton, 2);
				// The row's context is the slot, so the command is found on the nearest ancestor
				// whose context is UserSetupPageViewModel.
				removeButton.SetBinding(Button.CommandProperty, new Binding("CommandRemoveSlot",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(UserSetupPageViewModel))));
				// "." passes the slot itself, telling the command which slot to remove.
				removeButton.SetBinding(Button.CommandParameterProperty, ".");
				grid.Children.Add(removeButton);

				return new ViewCell { View = grid };
			});
		}
	}
}
