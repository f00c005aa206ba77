/*
 * Connects named controls from the compiled XAML to view-model properties by string path, so they
 * resolve against whatever BindingContext the page receives. The signup and birthday sections are
 * wired the same way: the offer-type radio group, each option's selection flag, the Y value entry,
 * a visibility flag and a product-selection button's command and text. The keypad entry, input
 * box, pay-code button and three shortcut labels are bound last.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerSetupPage : ContentPage
    {
        public CustomerSetupPage()
        {
            // Must run first, because the named control fields are only assigned here and calling
            // SetBinding on them earlier would throw.
            InitializeComponent();

            //###################################################### INPUT TYPE BUTTONS
            OptionList.SetBinding(RadioButtonGroup.SelectedValueProperty, "SelectedOfferTypeSignup");

            // Each option's IsSelected is bound to its own flag, in addition to the group's
            // SelectedValue binding above.
            OptionCash.SetBinding(SelectableView.IsSelectedProperty, "CashSelectedSignup");

            OptionDiscount.SetBinding(SelectableView.IsSelectedProperty, "DiscountSelectedSignup");

            OptionFree.SetBinding(SelectableView.IsSelectedProperty, "FreeSelectedSignup");

            OptionPoints.SetBinding(SelectableView.IsSelectedProperty, "PointsSelectedSignup");

            OptionMultiplier.SetBinding(SelectableView.IsSelectedProperty, "MultiplierSelectedSignup");

            //###################################################### YOUR KEYPAD TYPE  VALUE & FORMAT
            EntryYKeyPad.SetBinding(InputView.TextProperty, "YValueSignup");

            // Binding paths are plain strings, so a misspelled property name fails silently at
            // runtime rather than at compile time.
            LabelYValueSignup.SetBinding(View.IsVisibleProperty, "ShowProductYSignup");

            // EntryYPH acts as a button, with both its command and its caption taken from the view
            // model.
            EntryYPH.SetBinding(Button.CommandProperty, "CommandSelectProductsYSignup");
            EntryYPH.SetBinding(Button.TextProperty, "StringProductYSignup");


            //###################################################### YOUR CAKE TYPE  VALUE & FORMAT
            EntryYKeyPad1.SetBinding(InputView.TextProperty, "YValueBirthday");

            LabelYValueBirthday.SetBinding(View.IsVisibleProperty, "ShowProductYBirthday");

            EntryYPH1.SetBinding(Button.CommandProperty, "CommandSelectProductsYBirthday");
            EntryYPH1.SetBinding(Button.TextProperty, "StringProductYBirthday");



            //###################################################### BIRTHDAY INPUT TYPE BUTTONS
            OptionList1.SetBinding(RadioButtonGroup.SelectedValueProperty, "SelectedOfferTypeBirthday");

            OptionCash1.SetBinding(SelectableView.IsSelectedProperty, "CashSelectedBirthday");
            
            OptionDiscount1.SetBinding(SelectableView.IsSelectedProperty, "DiscountSelectedBirthday");

            OptionFree1.SetBinding(SelectableView.IsSelectedProperty, "FreeSelectedBirthday");
            
            OptionPoints1.SetBinding(SelectableView.IsSelectedProperty, "PointsSelectedBirthday");

            OptionMultiplier1.SetBinding(SelectableView.IsSelectedProperty, "MultiplierSelectedBirthday");


            EntryKeypad.SetBinding(SelectableView.IsSelectedProperty, "ShowKeypad");

            InputBox.SetBinding(Entry.TextProperty, "KeypadValue");

            PayCodeNavigation.SetBinding(LiquidButton.CommandProperty, "CommandKeypad");
            // The parameter is a fixed string rather than a binding, so CommandKeypad always
            // receives "PayCodeNavigation" from this control.
            PayCodeNavigation.CommandParameter = "PayCodeNavigation";

            // All three labels bind to ShortCut1 and therefore always show the same text.
            ShortCut11.SetBinding(Label.TextProperty, "ShortCut1");
            ShortCut12.SetBinding(Label.TextProperty, "ShortCut1");
            ShortCut13.SetBinding(Label.TextProperty, "ShortCut1");
        }
    }
}
