/*
 * Builds the row template for check-select items: a transparent frame holding a checkbox bound to
 * IsChecked and a label bound to Description, side by side in a grid. Tapping the frame runs
 * CommandToggleCheckbox on the nearest ancestor AutomobileCheckInPageViewModel, passing that row's
 * checkbox.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class AutomobileCheckInPageTab : ContentPage
	{
		private DataTemplate CreateCheckSelectItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var checkbox = new CheckBox
				{
					Margin = new Thickness(0),
					VerticalOptions = LayoutOptions.Center
				};
				// nameof keeps this path matched to the CheckSelectItemViewModel property name.
				checkbox.SetBinding(CheckBox.IsCheckedProperty, nameof(CheckSelectItemViewModel.IsChecked));

				var label = new Label
				{
					Margin = new Thickness(0),
					VerticalTextAlignment = TextAlignment.Center,
					VerticalOptions = LayoutOptions.Center
				};
				label.SetBinding(Label.TextProperty, nameof(CheckSelectItemViewModel.Description));
				// The label sits in column 1; the checkbox stays in the default column 0.
				Grid.SetColumn(label, 1);

				var grid = new Grid
				{
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};
				grid.Children.Add(checkbox);
				grid.Children.Add(label);

				var tapGesture = new TapGestureRecognizer
				{
					CommandParameter = checkbox
				};
				// The row's binding context is the item, so the command is looked up on the page
				// view model by an ancestor search.
				tapGesture.SetBinding(
					TapGestureRecognizer.CommandProperty,
					new Binding(
						"CommandToggleCheckbox",
						source: new RelativeBindingSource(
							RelativeBindingSourceMode.FindAncestorBindingContext,
							typeof(AutomobileCheckInPageViewModel))));

				var frame = new Frame
				{
					Padding = new Thickness(0),
					BackgroundColor = Color.Transparent,
					HasShadow = false,
					Margin = new Thickness(2),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Start,
					Content = grid
				};
				// The gesture is on the frame, so a tap on the label also reaches the command.
				frame.GestureRecognizers.Add(tapGesture);

				return frame;
			});
		}
	}
}
