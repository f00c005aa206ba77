/*
 * Builds the product setup form in code as one vertical stack inside a scroll view, with every
 * control bound by property name to ProductSetupPageViewModel, so the page keeps no form state of
 * its own. Two local helpers cut repetition for text entries and switches. View-model flags decide
 * whether the image, the barcode controls and three of the sections are shown, and the buttons and
 * the barcode tap hand their work to view-model commands.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ProductSetupPage : ContentPage
    {
        /// <summary>
        /// Returns a new layout tree on each call. No BindingContext is set here, so the bindings
        /// resolve only against whatever context the elements inherit from the page. Using nameof
        /// means a renamed view-model property fails at compile time rather than as a silent
        /// binding miss.
        /// </summary>
        private View BuildProductSetupLayout()
        {
            // Entry.Text binds two-way by default, so what the user types flows straight back into
            // the named view-model property.
            Entry CreateEntry(string path)
            {
                var entry = new Entry();
                entry.SetBinding(Entry.TextProperty, path);
                return entry;
            }

            // Switch.IsToggled also binds two-way by default, so toggling writes the bool back to
            // the view model without extra handlers.
            Switch CreateSwitch(string path)
            {
                var toggle = new Switch();
                toggle.SetBinding(Switch.IsToggledProperty, path);
                return toggle;
            }

            var backButton = new Button { Text = "Back" };
            backButton.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandGoBack));

            var setupDescription = new Label();
            setupDescription.SetBinding(Label.TextProperty, nameof(ProductSetupPageViewModel.ProductsSetupDescription));

            var selectImageButton = new Button { Text = "Select image" };
            selectImageButton.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandSelectImage));

            var productImage = new Image();
            // The image stays hidden until IsImageSelected is true, which keeps an empty image
            // slot from taking space in the stack.
            productImage.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.IsImageSelected));
            productImage.SetBinding(Image.SourceProperty, nameof(ProductSetupPageViewModel.ProductImage));

            var shortDescEntry = CreateEntry(nameof(ProductSetupPageViewModel.ShortDesc));
            var skuEntry = CreateEntry(nameof(ProductSetupPageViewModel.SKU));
            var codeEntry = CreateEntry(nameof(ProductSetupPageViewModel.Code));

            var barcodeImage = new Image();
            // The barcode image and the Scan button share the ShowBarcode flag, so they appear and
            // disappear together.
            barcodeImage.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.ShowBarcode));
            barcodeImage.SetBinding(Image.SourceProperty, nameof(ProductSetupPageViewModel.BarcodeImage));

            // Images have no Command property, so a tap recognizer bound to CommandScan makes
            // tapping the barcode act the same as pressing Scan.
            var barcodeTap = new TapGestureRecognizer();
            barcodeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ProductSetupPageViewModel.CommandScan));
            barcodeImage.GestureRecognizers.Add(barcodeTap);

            var scanButton = new Button { Text = "Scan" };
            scanButton.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.ShowBarcode));
            scanButton.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandScan));

            var colorEntry = CreateEntry(nameof(ProductSetupPageViewModel.Color));
            var sizeEntry = CreateEntry(nameof(ProductSetupPageViewModel.Size));

            var descriptionEditor = new Editor();
            descriptionEditor.SetBinding(Editor.TextProperty, nameof(ProductSetupPageViewModel.Description));

            var trackInventorySwitch = CreateSwitch(nameof(ProductSetupPageViewModel.TrackInventory));
            var defaultSwitch = CreateSwitch(nameof(ProductSetupPageViewModel.Default));
            var activeSwitch = CreateSwitch(nameof(ProductSetupPageViewModel.Active));

            // The switch is created inline because only this section needs it, and it sits with
            // its caption so both hide as one unit.
            var externalSaleSection = new StackLayout
            {
                Children =
                {
                    new Label { Text = "Available for external sale" },
                    CreateSwitch(nameof(ProductSetupPageViewModel.IsAvailableForExternalSale))
                }
            };
            // This section, the measuring unit section and the tax section all follow
            // IsIndiaSelected, so changing that one flag shows or hides all three.
            externalSaleSection.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.IsIndiaSelected));

            var measuringUnitPicker = new Picker();
            // ItemsSource is bound before SelectedItem so the picker already has its list when it
            // tries to match the selected measuring unit.
            measuringUnitPicker.SetBinding(Picker.ItemsSourceProperty, nameof(ProductSetupPageViewModel.MeasuringUnitList));
            measuringUnitPicker.SetBinding(Picker.SelectedItemProperty, nameof(ProductSetupPageViewModel.MeasuringUnit));

            var showPopupButton = new Button { Text = "?" };
            showPopupButton.SetBinding(Button.CommandProperty, nameof(ProductSetupPageViewModel.CommandShowPopup));

            // The horizontal stack keeps the "?" help button beside the picker, and both are
            // hidden together by the binding below.
            var measuringUnitSection = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { measuringUnitPicker, showPopupButton }
            };
            measuringUnitSection.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.IsIndiaSelected));

            var costEntry = CreateEntry(nameof(ProductSetupPageViewModel.Cost));
            var priceEntry = CreateEntry(nameof(ProductSetupPageViewModel.Price));

            var taxSection = new StackLayout();
            taxSection.SetBinding(VisualElement.IsVisibleProperty, nameof(ProductSetupPageViewModel.IsIndiaSelected));

            // Children are added in the order given here, which sets the on-screen order, and the
            // ScrollView lets the long form scroll on small screens.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        backButton,
                        setupDescription,
                        selectImageButton,
                        productImage,
                        shortDescEntry,
                        skuEntry,
                        codeEntry,
                        barcodeImage,
                        scanButton,
                        colorEntry,
                        sizeEntry,
                        descriptionEditor,
                        trackInventorySwitch,
                        defaultSwitch,
                        activeSwitch,
                        externalSaleSection,
                        measuringUnitSection,
                        costEntry,
                        priceEntry,
                        taxSection
                    }
                }
            };
        }
    }
}
