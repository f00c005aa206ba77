/*
 * Builds, in code, the cell layout for one plan row on the checkout page and returns it as a
 * ViewCell. A three-row, two-column grid shows the plan's name, a "Benefits:" caption with its
 * count, and a price that spans the first two rows. Tapping the row runs the page view model's
 * select command with the row's own plan item as parameter. Font sizes depend on whether the
 * device is a phone, and a bottom separator appears only on desktop. Text and separator colours
 * follow the app's light or dark theme.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        private sealed class PlanCellTemplate
        {
            internal object LoadDataTemplate()
            {
                // Read once here and reused: phones get 16/14 for name/price, every other idiom
                // gets 24/20.
                bool isPhone = Device.Idiom == TargetIdiom.Phone;

                var grid = new Grid
                {
                    Padding = new Thickness(25, 5),
                    ColumnSpacing = 0
                };

                var tap = new TapGestureRecognizer();
                // The cell's BindingContext is the plan item, so the command is found by walking
                // up the visual tree to the nearest BindingContext of type
                // AMCPlanCheckoutPageViewModel.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandOnSelectPlan",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanCheckoutPageViewModel))));
                // Path "." passes the whole bound item, not one of its properties, to the command.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                // Rows hold the name, the benefits line and the separator; column 0 takes the
                // leftover width and column 1 sizes itself to the price.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var nameLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = isPhone ? 16 : 24
                };
                // With no row or column set, the name sits in row 0, column 0.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                // Black under the light theme, white under the dark theme.
                nameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                grid.Children.Add(nameLabel);

                var benefitsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Row 1, column 0, directly under the name.
                Grid.SetRow(benefitsLayout, 1);

                var benefitsCaption = new Label
                {
                    Text = "Benefits:",
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 12
                };
                benefitsCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                benefitsLayout.Children.Add(benefitsCaption);

                var benefitsCount = new Label
                {
                    Margin = new Thickness(2, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = 14
                };
                benefitsCount.SetBinding(Label.TextProperty, "BenefitsCount");
                benefitsCount.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                benefitsLayout.Children.Add(benefitsCount);

                grid.Children.Add(benefitsLayout);

                var priceLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = (Color)Application.Current.Resources["ThemeColor"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = isPhone ? 14 : 20
                };
                Grid.SetColumn(priceLabel, 1);
                // Spanning rows 0 and 1 centres the price beside both the name and the benefits
                // line, leaving the separator row free.
                Grid.SetRowSpan(priceLabel, 2);
                // C0 is currency with no decimals in the current culture, e.g. 1250.75 shows as
                // "$1,251" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C0}"));
                grid.Children.Add(priceLabel);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    IsVisible = Device.Idiom == TargetIdiom.Desktop,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand
                };
                // Spans both columns of the last row and is pushed to its bottom edge.
                Grid.SetColumnSpan(separator, 2);
                Grid.SetRow(separator, 2);
                separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.DarkGray, Color.LightGray);
                grid.Children.Add(separator);

                return new ViewCell { View = grid };
            }
        }
    }
}
