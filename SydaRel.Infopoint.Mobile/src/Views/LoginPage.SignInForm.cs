/*
 * Builds the sign-in part of the login page in code: a business logo, a user block for an email or
 * mobile number with six one-digit code boxes, and a POS block with a POS id and PIN boxes. Every
 * control binds by property name to LoginPageViewModel with no explicit source, so values resolve
 * against the page's BindingContext. The view model then drives visibility, read-only state and
 * the switch between the two sign-in modes. CreateLoginLayout composes the tree, and
 * CreateDigitEntry makes each single-digit box.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class LoginPage : ContentPage
    {
        private View CreateLoginLayout()
        {
            // Tapping the logo runs CommandSetPOSLogin. The logo shares ShowBusinessLogo
            // visibility, so the tap is reachable only while the logo is shown.
            var setPosLogin = new TapGestureRecognizer();
            setPosLogin.SetBinding(TapGestureRecognizer.CommandProperty, nameof(LoginPageViewModel.CommandSetPOSLogin));

            var businessLogo = new Image { Aspect = Aspect.AspectFit };
            businessLogo.GestureRecognizers.Add(setPosLogin);
            businessLogo.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowBusinessLogo));
            businessLogo.SetBinding(Image.SourceProperty, nameof(LoginPageViewModel.BusinessImageUrl));

            var logoBlock = new StackLayout { Children = { businessLogo } };
            // The wrapper hides along with the image, so an empty stack takes no space when
            // ShowBusinessLogo is false.
            logoBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowBusinessLogo));

            var userLoginBlock = new StackLayout();
            // While POSLoginEnabled is true, this trigger disables the whole user block, and the
            // POS block below becomes visible through the same property. Only one sign-in path
            // accepts input at a time. When the value returns to false, the setter is undone and
            // the block is enabled again.
            userLoginBlock.Triggers.Add(new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(LoginPageViewModel.POSLoginEnabled)),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsEnabledProperty, Value = false } }
            });

            var emailBlock = new StackLayout();
            emailBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.UseEmailId));

            var emailEntry = new Entry { Keyboard = Keyboard.Email };
            // Once ShowOTP is true, the email is locked, so the address cannot change while the
            // code is being entered. The mobile entry below does the same.
            emailEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(LoginPageViewModel.ShowOTP));
            emailEntry.SetBinding(Entry.TextProperty, nameof(LoginPageViewModel.EmailId));
            emailBlock.Children.Add(emailEntry);

            var mobileBlock = new StackLayout();
            mobileBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.UseMobileNumber));

            var countryPicker = new Picker();
            countryPicker.SetBinding(Picker.ItemsSourceProperty, nameof(LoginPageViewModel.Countries));
            countryPicker.SetBinding(Picker.SelectedItemProperty, nameof(LoginPageViewModel.SelectedCountry));

            var mobileEntry = new Entry { Keyboard = Keyboard.Telephone };
            mobileEntry.SetBinding(Entry.TextProperty, nameof(LoginPageViewModel.MobileNumber));
            mobileEntry.SetBinding(Entry.IsReadOnlyProperty, nameof(LoginPageViewModel.ShowOTP));

            mobileBlock.Children.Add(countryPicker);
            mobileBlock.Children.Add(mobileEntry);

            var errorLabel = new Label { TextColor = Color.Red };
            errorLabel.SetBinding(Label.TextProperty, nameof(LoginPageViewModel.Error));
            // The error text appears only while ShowOTP is true, alongside the code boxes.
            errorLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowOTP));

            OTPBlock = new StackLayout { Orientation = StackOrientation.Horizontal };
            OTPBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowOTP));

            // The boxes are kept in page members rather than locals, so the rest of the page can
            // reach them after the layout is built. Each binds to its own view model property,
            // OTP1 to OTP6 in order.
            OTP1 = CreateDigitEntry(nameof(LoginPageViewModel.OTP1));
            OTP2 = CreateDigitEntry(nameof(LoginPageViewModel.OTP2));
            OTP3 = CreateDigitEntry(nameof(LoginPageViewModel.OTP3));
            OTP4 = CreateDigitEntry(nameof(LoginPageViewModel.OTP4));
            OTP5 = CreateDigitEntry(nameof(LoginPageViewModel.OTP5));
            OTP6 = CreateDigitEntry(nameof(LoginPageViewModel.OTP6));

            OTPOk = new Button();
            // The button shows and hides with the code row and runs CommandProcessOTP.
            OTPOk.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandProcessOTP));
            OTPOk.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowOTP));

            OTPBlock.Children.Add(OTP1);
            OTPBlock.Children.Add(OTP2);
            OTPBlock.Children.Add(OTP3);
            OTPBlock.Children.Add(OTP4);
            OTPBlock.Children.Add(OTP5);
            OTPBlock.Children.Add(OTP6);

            userLoginBlock.Children.Add(emailBlock);
            userLoginBlock.Children.Add(mobileBlock);
            userLoginBlock.Children.Add(errorLabel);
            userLoginBlock.Children.Add(OTPBlock);
            userLoginBlock.Children.Add(OTPOk);

            var posLoginBlock = new StackLayout();
            posLoginBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.POSLoginEnabled));

            var posIdEntry = new Entry();
            posIdEntry.SetBinding(Entry.TextProperty, nameof(LoginPageViewModel.POSId));

            var pinBlock = new StackLayout { Orientation = StackOrientation.Horizontal };
            pinBlock.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowPin));

            // The first two of the four one-digit PIN boxes; LoginPage.Layout.cs adds Pin3 and Pin4.
            Pin1 = CreateDigitEntry(nameof(LoginPageViewModel.Pin1));
            Pin2 = CreateDigitEntry(nameof(LoginPageViewModel.Pin2));

            pinBlock.Children.Add(Pin1);
            pinBlock.Children.Add(Pin2);

            posLoginBlock.Children.Add(posIdEntry);
            posLoginBlock.Children.Add(pinBlock);

            // The three blocks stack vertically in the order logo, user sign-in, POS sign-in.
            return new StackLayout
            {
                Children = { logoBlock, userLoginBlock, posLoginBlock }
            };
        }

        private static Entry CreateDigitEntry(string path)
        {
            // MaxLength 1 caps each box at one character, and the numeric keyboard sets the
            // on-screen layout. Entry.Text binds two-way by default, so each typed digit lands in
            // the named view model property.
            var entry = new Entry { Keyboard = Keyboard.Numeric, MaxLength = 1 };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }
    }
}
