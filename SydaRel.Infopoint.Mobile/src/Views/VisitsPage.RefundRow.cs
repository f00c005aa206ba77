/*
 * Builds in code a list cell for one refundable item, laid out across a four-column grid: a
 * checkbox, a quantity, a wrapping description with a product code below it, and a currency total.
 * Every shown value is bound by property name to the cell's binding context, so the cell keeps no
 * item data of its own. Font sizes come from dynamic resources, and the description and total
 * colours follow the light or dark app theme.
 */
using SydaRel.Infopoint.Mobile.Views.Base;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage : ContentPage
    {
        private static ViewCell LoadRefundItemCell()
        {
            // Columns 0, 1 and 3 size to their content, while column 2 is star-sized and takes the
            // remaining width, so a long description wraps instead of pushing the total off
            // screen.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The checkbox stays in column 0 by default, and IsChecked binds two-way by default,
            // so ticking it writes back to Selected.
            var selectedCheckBox = new CheckBox();
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, "Selected");
            selectedCheckBox.SetBinding(VisualElement.IsEnabledProperty, "CanSelect");
            grid.Children.Add(selectedCheckBox);

            var quantityLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                TextColor = Color.RoyalBlue,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(quantityLabel, 1);
            // A dynamic resource is looked up by key at runtime, so the size changes if that
            // resource entry is replaced.
            quantityLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize12");
            quantityLabel.SetBinding(Label.TextProperty, "RefundableQuantity");
            grid.Children.Add(quantityLabel);

            // CenterAndExpand keeps the two stacked labels vertically centred when the row is
            // taller than they are.
            var descriptionStack = new StackLayout
            {
                Padding = new Thickness(10, 0, 0, 0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetColumn(descriptionStack, 2);

            var descriptionLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center
            };
            descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            // The first colour applies in the light theme and the second in the dark theme.
            descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            descriptionStack.Children.Add(descriptionLabel);

            var productCodeLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            productCodeLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize11");
            productCodeLabel.SetBinding(Label.TextProperty, "ProductCode");
            productCodeLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.DimGray);
            descriptionStack.Children.Add(productCodeLabel);

            grid.Children.Add(descriptionStack);

            var totalLabel = new Label
            {
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(totalLabel, 3);
            totalLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize12");
            // C2 formats with the current culture's currency and two decimals, so 12.5 shows as
            // $12.50 under en-US.
            totalLabel.SetBinding(Label.TextProperty, new Binding("RefundTotal", stringFormat: "{0:C2}"));
            totalLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            grid.Children.Add(totalLabel);

            return new ViewCell { View = grid };
        }
    }
}
