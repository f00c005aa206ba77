/*
 * Builds the row template for a customer group list: each row is a frame whose background, name,
 * mobile number and hidden check box bind to a CustomerGroupItemViewModel, and tapping the frame
 * sends that row to the page view model's select command.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomerGroupSetupPage : ContentPage
{
    private static DataTemplate CreateCustomerGroupItemTemplate()
    {
        // The factory runs once per displayed row, so every row gets its own controls and tap
        // recognizer.
        return new DataTemplate(() =>
        {
            var itemFrame = new Frame();
            itemFrame.SetBinding(VisualElement.BackgroundColorProperty, nameof(CustomerGroupItemViewModel.BGColor));

            var hiddenCheckBox = new CheckBox();
            // IsChecked binds two-way by default, so ticking the box writes back to Hidden.
            hiddenCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(CustomerGroupItemViewModel.Hidden));

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, nameof(CustomerGroupItemViewModel.Name));

            var mobileNumberLabel = new Label();
            mobileNumberLabel.SetBinding(Label.TextProperty, nameof(CustomerGroupItemViewModel.MobileNumber));

            var tapGesture = new TapGestureRecognizer();
            // The command is the page view model's, found on the nearest ancestor whose binding
            // context is a CustomerGroupSetupPageViewModel.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(CustomerGroupSetupPageViewModel.CommandSelectItem), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CustomerGroupSetupPageViewModel))));
            // "." binds the parameter to the row's whole binding context, so the command receives
            // the item view model itself.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            itemFrame.GestureRecognizers.Add(tapGesture);

            itemFrame.Content = new StackLayout
            {
                Children =
                {
                    nameLabel,
                    mobileNumberLabel,
                    hiddenCheckBox,
                },
            };

            return itemFrame;
        });
    }
}
