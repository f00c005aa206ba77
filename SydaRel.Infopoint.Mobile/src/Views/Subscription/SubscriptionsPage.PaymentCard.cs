/*
 * Builds the cell that shows one customer subscription: the plan name and description across the
 * full width, then a bottom row with the payment date on the left and the amount on the right.
 * These sit in a grid inside a rounded frame. Every binding is a path relative to the cell's
 * binding context, which is expected to be a CustomerSubscriptionViewModel. Each call creates new
 * controls, so no view is shared between cells.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Subscription;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    public partial class SubscriptionsPage : ContentPage
    {
        /// <summary>
        /// Returns a newly built ViewCell on every call.
        /// </summary>
        private object LoadDataTemplate()
        {
            var planNameLabel = new Label();
            // Spanning both columns lets the plan name use the full width instead of only the left
            // half; the row defaults to 0.
            Grid.SetColumnSpan(planNameLabel, 2);
            // Nested path that resolves Plan first, then its Name.
            planNameLabel.SetBinding(Label.TextProperty, $"{nameof(CustomerSubscriptionViewModel.Plan)}.Name");
            // Black text in the light theme, white in the dark theme.
            planNameLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

            var planDescriptionLabel = new Label();
            Grid.SetRow(planDescriptionLabel, 1);
            Grid.SetColumnSpan(planDescriptionLabel, 2);
            planDescriptionLabel.SetBinding(Label.TextProperty, $"{nameof(CustomerSubscriptionViewModel.Plan)}.Description");
            planDescriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

            var paymentDateLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
            };
            // The column defaults to 0, which puts the date in the left cell of the bottom row.
            Grid.SetRow(paymentDateLabel, 2);
            paymentDateLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.PaymentDate));
            paymentDateLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

            var amountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
            };
            Grid.SetRow(amountLabel, 2);
            Grid.SetColumn(amountLabel, 1);
            amountLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.Amount));
            // The text color is bound to Status with no converter, so the color depends on the
            // value Status itself supplies.
            amountLabel.SetBinding(Label.TextColorProperty, nameof(CustomerSubscriptionViewModel.Status));

            // The two default columns share the width equally, so the date and the amount each get
            // half of the bottom row.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                Margin = 10,
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        // Auto rows grow to fit their label text.
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                },
                Children =
                {
                    planNameLabel,
                    planDescriptionLabel,
                    paymentDateLabel,
                    amountLabel,
                }
            };

            Frame view = new Frame
            {
                Margin = 10,
                HasShadow = false,
                CornerRadius = 10,
                Content = grid,
            };
            // Light gray border in the light theme, a fixed dark hex color in the dark theme.
            view.SetAppThemeColor(Frame.BorderColorProperty, Color.LightGray, Color.FromHex("#161b28"));
            view.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));

            var viewCell = new ViewCell
            {
                View = view
            };

            return viewCell;
        }
    }
}
