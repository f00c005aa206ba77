/*
 * Builds the list-cell template for the customer benefits page. Each item appears as a rounded
 * frame holding a grid: the benefit description on the left, then three caption-and-value pairs
 * for redemptions done, redemptions remaining and total amount saved. The captions come from
 * translation keys and the values are bound to properties of the item. Tapping a cell runs the
 * page view model's visits command with that item as its parameter.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerBenefitsPage : ContentPage
    {
        /// <summary>
        /// Returns a template whose factory runs once for each cell the list creates, so every cell
        /// gets its own frame, grid, labels and tap recognizer.
        /// </summary>
        private DataTemplate CreateCustomerBenefitTemplate()
        {
            var dataTemplate = new DataTemplate(() =>
            {
                // Zero padding lets the grid's own margin of 5 set the inner spacing. Shadow is
                // off, so the frame is set apart only by its rounded corners and its theme
                // background.
                var customerBenefitCell = new Frame { Margin = 5, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 0, 0, 0), CornerRadius = 10, HasShadow = false };

                customerBenefitCell.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
                var tapGestureRecognizer = new TapGestureRecognizer();
                // The item is the cell's binding context, so the command is looked up by walking
                // up the visual tree to the nearest ancestor whose binding context is a
                // CustomerBenefitsPageViewModel.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandViewVisits", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerBenefitsPageViewModel))));
                // The "." binding passes the whole item, not one of its properties, so the command
                // knows which benefit was tapped.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                customerBenefitCell.GestureRecognizers.Add(tapGestureRecognizer);
                var grid = new Grid { Margin = 5 };
                // Two auto rows hold captions in the first row and bound values in the second.
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                // Star widths divide the space left over in the ratio 35:20:20:25. For example,
                // 400 units of free width would give 140, 80, 80 and 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("25*") });

                var labelDescription = new Label { VerticalOptions = LayoutOptions.CenterAndExpand, FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"), FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("18") };
                // Spanning both rows keeps the description next to both the captions and the
                // values in column 0.
                Grid.SetRowSpan(labelDescription, 2);

                labelDescription.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // A long description is cut with an ellipsis, so it stays inside its 35-share
                // column.
                labelDescription.LineBreakMode = LineBreakMode.TailTruncation;
                labelDescription.SetBinding(Label.TextProperty, new Binding("CustomerBenefit.Description"));
                grid.Children.Add(labelDescription);
                var labelRedemptions = new Label
                {
                    Text = (string)new TranslateExtension
                    {
                        // ProvideValue runs once when the cell is built, and the result is set as
                        // plain text. The caption is not bound, so it does not change if the
                        // language changes later.
                        Text = "StringRedemptionsDone"
                    }.ProvideValue(null),
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                labelRedemptions.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                Grid.SetColumn(labelRedemptions, 1);
                grid.Children.Add(labelRedemptions);
                var labelRedemptionsCount = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
                Grid.SetRow(labelRedemptionsCount, 1);
                Grid.SetColumn(labelRedemptionsCount, 1);

                // RedemptionsCount and the other value paths resolve against the item itself.
                // Description, however, goes through its nested CustomerBenefit object.
                labelRedemptionsCount.SetBinding(Label.TextProperty, new Binding("RedemptionsCount"));
                grid.Children.Add(labelRedemptionsCount);
                var labelRemainingRedemptions = new Label
                {
                    Text = (string)new TranslateExtension
                    {
                        Text = "StringRemainingRedemptions"
                    }.ProvideValue(null),
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };

                labelRemainingRedemptions.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                Grid.SetColumn(labelRemainingRedemptions, 2);
                grid.Children.Add(labelRemainingRedemptions);
                var labelRemainingCount = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
                Grid.SetRow(labelRemainingCount, 1);
                Grid.SetColumn(labelRemainingCount, 2);

                labelRemainingCount.SetBinding(Label.TextProperty, new Binding("RemainingRedemptions"));
                grid.Children.Add(labelRemainingCount);
                var labelAmountSaved = new Label
                {
                    Text = (string)new TranslateExtension
                    {
                        Text = "StringTotalAmountSaved"
                    }.ProvideValue(null)
                };
                Grid.SetColumn(labelAmountSaved, 3);

                labelAmountSaved.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);
                // The amount caption and its value are aligned to the end, so the right-most
                // column lines up against the frame's edge.
                labelAmountSaved.HorizontalOptions = LayoutOptions.EndAndExpand;
                grid.Children.Add(labelAmountSaved);
                var labelAmountSavedCount = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
                Grid.SetColumn(labelAmountSavedCount, 3);
                Grid.SetRow(labelAmountSavedCount, 1);

                labelAmountSavedCount.SetBinding(Label.TextProperty, new Binding("TotalAmountSaved"));
                // This green is fixed rather than paired per theme, so the saved amount keeps the
                // same colour in light and dark mode.
                labelAmountSavedCount.TextColor = Color.Green;
                grid.Children.Add(labelAmountSavedCount);
                customerBenefitCell.Content = grid;

                // Wrapping the frame in a ViewCell lets the template serve a ListView-style list.
                return new ViewCell { View = customerBenefitCell };
            });

            return dataTemplate;
        }
    }
}
