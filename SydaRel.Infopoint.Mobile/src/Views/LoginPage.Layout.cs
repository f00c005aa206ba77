using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class LoginPage : ContentPage
    {
        #region Named Views
        private StackLayout OTPBlock;
        private Entry OTP1;
        private Entry OTP2;
        private Entry OTP3;
        private Entry OTP4;
        private Entry OTP5;
        private Entry OTP6;
        private Button OTPOk;
        private Entry Pin1;
        private Entry Pin2;
        private Entry Pin3;
        private Entry Pin4;
        private Button PinOk;
        #endregion

        /// <summary>
        /// Builds the page around the code-built sign-in view: the choice between e-mail and
        /// mobile number above it, the login and Apple sign-in buttons and the terms below it, and
        /// what that view leaves out: captions for its boxes, the last two PIN boxes and the PIN
        /// confirm button.
        /// </summary>
        private void InitializeComponent()
        {
            var loginLayout = CreateLoginLayout();

            var chooseMethod = new Label { Text = AppResources.StringChooseSignInMethod, HorizontalTextAlignment = TextAlignment.Center };

            var useEmailId = new Button { Text = AppResources.StringEmail };
            useEmailId.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandUseEmailId));

            var useMobileNumber = new Button { Text = AppResources.StringMobileNumber };
            useMobileNumber.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandUseMobileNumber));

            var methodBlock = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { useEmailId, useMobileNumber }
            };

            // Login asks the server for a code (or, in POS mode, for the PIN check) for what the
            // user typed above.
            var login = new Button { Text = AppResources.StringContinue };
            login.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandLogin));

            var signInWithApple = new Button { Text = AppResources.StringSignInWithApple };
            signInWithApple.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandApple));

            var termsAndConditions = new Label { HorizontalTextAlignment = TextAlignment.Center };
            termsAndConditions.SetBinding(Label.TextProperty, nameof(LoginPageViewModel.TandCs));

            CompleteLoginLayout();

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(20),
                    Children = { chooseMethod, methodBlock, loginLayout, login, signInWithApple, termsAndConditions }
                }
            };
        }

        /// <summary>
        /// Adds to the code-built view what the handlers of this page and the view model expect:
        /// Pin3, Pin4 and PinOk beside the first two PIN boxes, a caption over the code and PIN
        /// boxes, and placeholders that say what each entry takes.
        /// </summary>
        private void CompleteLoginLayout()
        {
            OTPOk.Text = AppResources.StringOK;

            var pinBlock = (StackLayout)Pin1.Parent;
            Pin3 = CreateDigitEntry(nameof(LoginPageViewModel.Pin3));
            Pin4 = CreateDigitEntry(nameof(LoginPageViewModel.Pin4));
            pinBlock.Children.Add(Pin3);
            pinBlock.Children.Add(Pin4);

            // Like OTPOk, the PIN confirm button sits outside its boxes and shows with them.
            PinOk = new Button { Text = AppResources.StringOK };
            PinOk.SetBinding(Button.CommandProperty, nameof(LoginPageViewModel.CommandProcessPin));
            PinOk.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowPin));
            var posLoginBlock = (StackLayout)pinBlock.Parent;
            posLoginBlock.Children.Add(PinOk);

            var enterPin = new Label { Text = AppResources.StringPOSPin };
            enterPin.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowPin));
            posLoginBlock.Children.Insert(posLoginBlock.Children.IndexOf(pinBlock), enterPin);

            var enterOtp = new Label { Text = AppResources.StringEnterOTP };
            enterOtp.SetBinding(VisualElement.IsVisibleProperty, nameof(LoginPageViewModel.ShowOTP));
            var userLoginBlock = (StackLayout)OTPBlock.Parent;
            userLoginBlock.Children.Insert(userLoginBlock.Children.IndexOf(OTPBlock), enterOtp);

            // The one-digit boxes stay bare; the e-mail, mobile number and POS id entries are told
            // apart by their keyboards.
            foreach (var entry in Descendants(userLoginBlock.Parent).OfType<Entry>().Where(each => each.MaxLength != 1))
            {
                if (entry.Keyboard == Keyboard.Email)
                {
                    entry.Placeholder = AppResources.StringEnterEmailId;
                }
                else if (entry.Keyboard == Keyboard.Telephone)
                {
                    entry.Placeholder = AppResources.StringMobileNumber;
                }
                else
                {
                    entry.Placeholder = AppResources.Stringenterposid;
                }
            }
        }

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var descendant in Descendants(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
