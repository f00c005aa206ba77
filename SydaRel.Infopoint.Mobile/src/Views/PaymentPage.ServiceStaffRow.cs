/*
 * Builds the row template for a service staff list: each row shows a bold, wrapping name with a
 * radio button on its right, and tapping anywhere on the row calls the page view model's toggle
 * command.
 */
#pragma warning disable CA1416

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class PaymentPage : PopupPage
	{
		private DataTemplate CreateServiceStaffTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid { Padding = new Thickness(10, 5) };
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var radiobutton = new RadioButton
				{
					Margin = new Thickness(0),
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.End
				};

				// The command receives the radio button itself, not the row's staff item.
				var tapGesture = new TapGestureRecognizer { CommandParameter = radiobutton };
				// Each row's binding context is a staff item, so the command is looked up on the
				// nearest ancestor whose context is a PaymentPageViewModel.
				tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("CommandToggleRadiobutton",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentPageViewModel))));
				grid.GestureRecognizers.Add(tapGesture);

				var label = new Label
				{
					FontAttributes = FontAttributes.Bold,
					LineBreakMode = LineBreakMode.WordWrap
				};
				// Page resources are checked before application resources; if neither has the key,
				// the default size stays.
				if (Resources.TryGetValue("FontSize14", out var fontSize)
					|| (Application.Current != null && Application.Current.Resources.TryGetValue("FontSize14", out fontSize)))
				{
					label.FontSize = (double)fontSize;
				}
				label.SetBinding(Label.TextProperty, "Name");
				label.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
				grid.Children.Add(label);

				// The label stays in the star-width column 0 so long names wrap beside the
				// auto-width button column.
				Grid.SetColumn(radiobutton, 1);
				radiobutton.SetBinding(RadioButton.IsCheckedProperty, "Selected");
				grid.Children.Add(radiobutton);

				return grid;
			});
		}
	}
}
