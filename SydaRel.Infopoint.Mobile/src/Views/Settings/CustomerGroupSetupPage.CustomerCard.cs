/*
 * Builds the card shown for each customer group item as a rounded frame, with the item's name
 * above its mobile number. Background colour and visibility are bound to the item. Tapping the
 * card passes the item to the page view model's select command. Font sizes and the converter are
 * looked up first in the parent elements' resources, then in the application's.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class CustomerGroupSetupPage : ContentPage
	{
		private sealed partial class CustomerCardTemplate
		{
			internal object LoadDataTemplate()
			{
				var frame = new Frame
				{
					Margin = new Thickness(5d),
					Padding = new Thickness(5d),
					CornerRadius = 5f,
					HasShadow = false
				};
				frame.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(CustomerGroupItemViewModel.BGColor), BindingMode.OneWay));
				frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.FromHex("#1B1F2A"));
				// The converter negates Hidden, so an item whose Hidden is true is not shown.
				frame.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(CustomerGroupItemViewModel.Hidden), BindingMode.OneWay, (IValueConverter)FindResource("NegateBoolConverter")));

				var tapGesture = new TapGestureRecognizer();
				// The card's binding context is the item, so the command is taken from the nearest
				// ancestor whose binding context is the page view model; the "." parameter binding
				// passes the item itself.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelectItem", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerGroupSetupPageViewModel))));
				tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
				frame.GestureRecognizers.Add(tapGesture);

				var grid = new Grid
				{
					RowSpacing = 0d
				};
				grid.RowDefinitions.Add(new RowDefinition());
				grid.RowDefinitions.Add(new RowDefinition());

				var nameLabel = new Label
				{
					FontSize = (double)FindResource("FontSize12")
				};
				// OneTime reads the name and number once when the card is bound; later changes on
				// the item are not shown.
				nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CustomerGroupItemViewModel.Name), BindingMode.OneTime));
				grid.Children.Add(nameLabel);

				var mobileNumberLabel = new Label
				{
					FontSize = (double)FindResource("FontSize10"),
					LineBreakMode = LineBreakMode.WordWrap,
					TextColor = Color.Gray
				};
				// The name label has no row set, so it stays in row 0 and the number sits below
				// it.
				Grid.SetRow(mobileNumberLabel, 1);
				mobileNumberLabel.SetBinding(Label.TextProperty, new Binding(nameof(CustomerGroupItemViewModel.MobileNumber), BindingMode.OneTime));
				grid.Children.Add(mobileNumberLabel);

				frame.Content = grid;
				return frame;
			}

			/// <summary>
			/// Returns the first match found while walking parentValues in order, and only falls
			/// back to the application resources when no parent element holds the key.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (var parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
							return value;
					}
				}
				return Application.Current.Resources[key];
			}
		}
	}
}
