/*
 * Builds the view for one offer row of the payment popup in code. The row is a rounded frame whose
 * background comes from the row's BGColor, holding a three-column grid that shows the name, the
 * type, and either the value or a dash. Tapping the frame sends the row's data item to
 * CommandSelectOffer on the nearest ancestor PaymentPageViewModel. The other bindings resolve
 * against the row item, which must expose BGColor, Name, Type, Value and Selected.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class PaymentPage : PopupPage
	{
		private sealed partial class OfferRowTemplate
		{
			/// <summary>
			/// Each call creates a new element tree, so no frame or label is shared between rows.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var frame = new Frame
				{
					Margin = new Thickness(10d, 0d, 10d, 5d),
					Padding = new Thickness(5d, 0d),
					CornerRadius = 5f,
					HasShadow = false,
					HeightRequest = 30d
				};
				frame.SetBinding(VisualElement.BackgroundColorProperty, "BGColor");
				frame.SetAppThemeColor(Frame.BorderColorProperty, Color.Gainsboro, Color.FromHex("#1B1F2A"));

				var tap = new TapGestureRecognizer();
				// The command lives on the page view model rather than on the row item, so it is
				// found through the ancestor binding context. The "." parameter path passes the
				// row item itself.
				tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelectOffer",
					source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentPageViewModel))));
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				frame.GestureRecognizers.Add(tap);

				var grid = new Grid();
				// The first column takes the leftover width after the auto type column and the
				// fixed 75-unit column, which is why the name truncates at its tail.
				grid.ColumnDefinitions.Add(new ColumnDefinition());
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75d) });

				var nameLabel = new Label
				{
					LineBreakMode = LineBreakMode.TailTruncation,
					VerticalTextAlignment = TextAlignment.Center
				};
				nameLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
				nameLabel.SetBinding(Label.TextProperty, "Name");
				nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
				grid.Children.Add(nameLabel);

				var typeLabel = new Label
				{
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(typeLabel, 1);
				typeLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
				typeLabel.SetBinding(Label.TextProperty, "Type");
				typeLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.White);
				grid.Children.Add(typeLabel);

				var valueLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(valueLabel, 2);
				valueLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
				valueLabel.SetBinding(Label.TextProperty, "Value");
				// The value and the dash share column 2. Selected shows the value, and its
				// negation shows the dash, so only one appears.
				valueLabel.SetBinding(VisualElement.IsVisibleProperty, "Selected");
				valueLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
				grid.Children.Add(valueLabel);

				var dashLabel = new Label
				{
					FontAttributes = FontAttributes.Bold,
					HorizontalTextAlignment = TextAlignment.End,
					Text = "-",
					VerticalTextAlignment = TextAlignment.Center
				};
				Grid.SetColumn(dashLabel, 2);
				dashLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
				// NegateBoolConverter must already be in the application resources when the
				// template is built.
				dashLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected",
					converter: (IValueConverter)Application.Current.Resources["NegateBoolConverter"]));
				dashLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
				grid.Children.Add(dashLabel);

				frame.Content = grid;
				return frame;
			}
		}
	}
}
