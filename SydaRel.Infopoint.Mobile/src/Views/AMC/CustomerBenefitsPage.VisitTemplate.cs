/*
 * Builds the item template for customer visits: each item is a rounded frame around a
 * CustomerVisitTemplate, and tapping it sends that item to the page view model's visit-details
 * command.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerBenefitsPage : ContentPage
    {
        private DataTemplate CreateCustomerVisitTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command is looked up on the nearest ancestor whose binding context is a
                // CustomerBenefitsPageViewModel, because the cell's own binding context is the
                // visit item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandViewVisitDetails",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerBenefitsPageViewModel))));
                // Binding to "." passes the whole tapped item as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var frame = new Frame
                {
                    Margin = new Thickness(0, 5),
                    Padding = new Thickness(10),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 10,
                    HasShadow = false,
                    Content = new CustomerVisitTemplate()
                };
                // White in the light theme, black in the dark theme.
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);
                frame.GestureRecognizers.Add(tapGesture);

                return new ViewCell { View = frame };
            });
        }
    }
}
