/*
 * Builds the data template for one payout amount row: a grid with a gray type label in a fixed
 * 60-unit first column and a bold blue amount in the remaining column. Font sizes are looked up by
 * resource key, first up this view's parent chain and then in the application resources.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class PayoutTemplate : ContentView
    {
        private DataTemplate CreatePayoutAmountTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var typeLabel = new Label
                {
                    FontSize = (double)FindResource("FontSize10"),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.Gray,
                    VerticalTextAlignment = TextAlignment.Center
                };
                typeLabel.SetBinding(Label.TextProperty, new Binding(nameof(PayoutAmountViewModel.Type)));
                grid.Children.Add(typeLabel);

                var amountLabel = new Label
                {
                    Margin = new Thickness(0, 5, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.RoyalBlue,
                    VerticalOptions = LayoutOptions.End,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetColumn(amountLabel, 1);
                // For a numeric Amount, C2 gives the current culture's currency with two decimals,
                // so 12.5 becomes "$12.50" under en-US.
                amountLabel.SetBinding(Label.TextProperty, new Binding(nameof(PayoutAmountViewModel.Amount), BindingMode.OneWay, stringFormat: "{0:C2}"));
                grid.Children.Add(amountLabel);

                return grid;
            });
        }

        private object FindResource(string key)
        {
            // The first element holding the key wins, so nearer dictionaries override outer ones.
            for (Element element = this; element != null; element = element.Parent)
            {
                if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
            }

            // Application resources are checked only after the whole parent chain; if neither has
            // the key, null is returned.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
            {
                return applicationValue;
            }

            return null;
        }
    }
}
