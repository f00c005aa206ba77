/*
 * Builds the list template for customer rows: each row is a rounded, theme-coloured card showing a
 * CustomerTemplate, and tapping it runs the page view model's customer-selection command with that
 * row's item.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        DataTemplate CreateCustomerItemTemplate()
        {
            // The factory runs once per created cell, so every row gets its own frame and gesture
            // recognizer.
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The row's binding context is its customer item, so the command is looked up on
                // the nearest ancestor whose binding context is the page view model.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandOnSelectCustomer",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanCheckoutPageViewModel))));
                // "." passes the whole bound item as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var frame = new Frame
                {
                    Margin = new Thickness(5),
                    Padding = new Thickness(0),
                    CornerRadius = 5f,
                    Content = new CustomerTemplate()
                };
                // White background in light theme, dark background in dark theme.
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
                frame.GestureRecognizers.Add(tapGesture);

                return new ViewCell { View = frame };
            });
        }
    }
}
