/*
 * Builds two code-defined views for the checkout page: an entry form for a custom product or
 * service, and a web view that shows HTML. Each control binds by path to members named after
 * CheckOutPageViewModel, most of them under its AnonymousProduct property, so the bindings resolve
 * only when the binding context exposes those members. The form's values and its visibility rules
 * therefore live in the view model. Neither method attaches its view to the page; the caller
 * decides where each one goes.
 */
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckOutPage : ContentPage
    {
        /// <summary>
        /// Returns a vertical stack of radio rows, text entries, a picker and a Save/Cancel row.
        /// Each entry writes its text back through two-way Entry bindings to the matching
        /// AnonymousProduct property.
        /// </summary>
        private View BuildCustomProductEntry()
        {
            // Product and Service share the group "CustomProductType", so checking one unchecks
            // the other.
            var productOption = new RadioButton { Content = "Product", GroupName = "CustomProductType" };
            productOption.SetBinding(RadioButton.IsCheckedProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsProduct");

            var serviceOption = new RadioButton { Content = "Service", GroupName = "CustomProductType" };
            serviceOption.SetBinding(RadioButton.IsCheckedProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsService");

            // Labour and Material form a separate group, "CustomServiceType", so choosing one of
            // them leaves the Product/Service choice untouched.
            var labourOption = new RadioButton { Content = "Labour", GroupName = "CustomServiceType" };
            // Labour and Material are shown only while AnonymousProduct.IsService is true, so they
            // appear only after Service is chosen.
            labourOption.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsService");
            labourOption.SetBinding(RadioButton.IsCheckedProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsLabour");

            var materialOption = new RadioButton { Content = "Material", GroupName = "CustomServiceType" };
            materialOption.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsService");
            materialOption.SetBinding(RadioButton.IsCheckedProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsMaterial");

            var nameEntry = new Entry { Placeholder = "Name" };
            nameEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".Name");

            var quantityEntry = new Entry { Placeholder = "Quantity", Keyboard = Keyboard.Numeric };
            quantityEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".Quantity");

            var priceEntry = new Entry { Placeholder = "Price", Keyboard = Keyboard.Numeric };
            priceEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".Price");

            var costEntry = new Entry { Placeholder = "Cost", Keyboard = Keyboard.Numeric };
            // The cost field is visible only when AnonymousProduct.IsCostMandatory is true;
            // otherwise it stays hidden but keeps its binding.
            costEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsCostMandatory");
            costEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".Cost");

            var taxEntry = new Entry { Placeholder = "Tax %", Keyboard = Keyboard.Numeric };
            taxEntry.SetBinding(Entry.TextProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".TaxPercent");

            // The picker's choices come from AnonymousProduct.MeasuringUnitList, and the selected
            // item binds back to AnonymousProduct.MeasuringUnit.
            var measuringUnitPicker = new Picker { Title = "Measuring unit" };
            measuringUnitPicker.SetBinding(Picker.ItemsSourceProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".MeasuringUnitList");
            measuringUnitPicker.SetBinding(Picker.SelectedItemProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".MeasuringUnit");

            var saveButton = new Button { Text = "Save" };
            saveButton.SetBinding(Button.CommandProperty, nameof(CheckOutPageViewModel.CommandSaveCustomProduct));
            // Save stays disabled until AnonymousProduct.IsDetailsFilled is true, which gates
            // CommandSaveCustomProduct on the view model's own completeness check.
            saveButton.SetBinding(VisualElement.IsEnabledProperty, nameof(CheckOutPageViewModel.AnonymousProduct) + ".IsDetailsFilled");

            var cancelButton = new Button { Text = "Cancel" };
            // Cancel runs CommandToggleCustomProductEntry rather than a close command, leaving it
            // to the view model to hide the form.
            cancelButton.SetBinding(Button.CommandProperty, nameof(CheckOutPageViewModel.CommandToggleCustomProductEntry));

            return new StackLayout
            {
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { productOption, serviceOption } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { labourOption, materialOption } },
                    nameEntry,
                    quantityEntry,
                    priceEntry,
                    costEntry,
                    taxEntry,
                    measuringUnitPicker,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { saveButton, cancelButton } }
                }
            };
        }

        /// <summary>
        /// Returns a WebView whose HTML and visibility both come from view model bindings.
        /// </summary>
        private View BuildWebContentView()
        {
            // The Html binding sits on the HtmlWebViewSource, not the WebView, so WebContent feeds
            // the source's HTML.
            var webSource = new HtmlWebViewSource();
            webSource.SetBinding(HtmlWebViewSource.HtmlProperty, nameof(CheckOutPageViewModel.WebContent));

            var webView = new WebView { Source = webSource };
            // IsWebviewVisible controls whether the web view is shown.
            webView.SetBinding(VisualElement.IsVisibleProperty, nameof(CheckOutPageViewModel.IsWebviewVisible));
            return webView;
        }
    }
}
