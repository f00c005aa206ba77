/*
 * Builds the checkout page and a list row template in which each customer is shown in a rounded
 * frame, and tapping the frame runs the page view model's selection command with that customer.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Navigation;
using Prism.Events;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        public AMCPlanCheckoutPage()
        {
            InitializeComponent();
        }

        private static DataTemplate CreateCustomerItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The row's own BindingContext is the customer item, so the command is looked up
                // on the nearest ancestor whose BindingContext is an AMCPlanCheckoutPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "CommandOnSelectCustomer",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AMCPlanCheckoutPageViewModel))));
                // "." passes the whole bound item, not one of its properties, as the command
                // parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var frame = new Frame
                {
                    Margin = new Thickness(10, 5, 10, 0),
                    Padding = new Thickness(0),
                    CornerRadius = 20,
                    Content = new CustomerTabletTemplate()
                };
                // The first colour applies in the light theme and the second in the dark theme.
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
                frame.GestureRecognizers.Add(tapGesture);

                // The frame is wrapped in a ViewCell because list templates of this kind return
                // cells, not bare views.
                return new ViewCell { View = frame };
            });
        }
    }
}
