/*
 * Builds the job card part of the automobile check-in page in code, as one vertical stack of
 * controls bound by property path to the page's binding context. Two tappable header labels pass a
 * child layout as the parameter of CommandToggleElementVisibility, so the bound command receives
 * the exact element to show or hide. IsJobCompleted locks editing: it makes one entry read-only
 * and, through an inverted converter, disables or hides other controls. The method returns the
 * stack and does not attach it to the page.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutomobileCheckInPage : ContentPage
    {
        private View CreateJobCardSection()
        {
            // A single converter instance is shared by every binding that needs the negated
            // boolean. For example, IsJobCompleted true gives false, so the service advisor picker
            // is disabled.
            var invertedBool = new InvertedBoolConverter();

            var measuringUnitEntry = new Entry();
            measuringUnitEntry.SetBinding(Entry.TextProperty, "AnonymousProduct.MeasuringUnit");

            var productDetails = new StackLayout { Children = { measuringUnitEntry } };
            // The details block is shown only while AnonymousProduct.IsDetailsFilled is true. It
            // can also be flipped by tapping the header above it.
            productDetails.SetBinding(VisualElement.IsVisibleProperty, "AnonymousProduct.IsDetailsFilled");

            // The parameter is the layout itself, not a name, so the shared toggle command knows
            // which element to flip. The photos header uses the same pattern with photosSection.
            var productHeaderTap = new TapGestureRecognizer { CommandParameter = productDetails };
            productHeaderTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandToggleElementVisibility");
            var productHeader = new Label();
            productHeader.GestureRecognizers.Add(productHeaderTap);

            var remarksEditor = new Editor();
            remarksEditor.SetBinding(Editor.TextProperty, "Remarks");

            var promisedDatePicker = new DatePicker();
            promisedDatePicker.SetBinding(DatePicker.DateProperty, "PromisedDateTime");

            var jobCardDoneByEntry = new Entry();
            jobCardDoneByEntry.SetBinding(Entry.TextProperty, "JobCardDoneBy");

            var technicianNameEntry = new Entry();
            technicianNameEntry.SetBinding(Entry.TextProperty, "TechnicianName");
            // Once the job is completed, the technician name can no longer be edited.
            technicianNameEntry.SetBinding(InputView.IsReadOnlyProperty, "IsJobCompleted");

            var serviceAdvisorPicker = new Picker();
            serviceAdvisorPicker.SetBinding(Picker.ItemsSourceProperty, "ServiceAdvisors");
            serviceAdvisorPicker.SetBinding(Picker.SelectedItemProperty, "SelectedServiceAdvisor");
            serviceAdvisorPicker.SetBinding(VisualElement.IsEnabledProperty, "IsJobCompleted", converter: invertedBool);

            var jobInspectionByEntry = new Entry();
            jobInspectionByEntry.SetBinding(Entry.TextProperty, "JobInspectionBy");

            // Technicians is a page member that is not created in this method, so only its
            // bindable items source is wired here.
            Technicians.SetBinding(BindableLayout.ItemsSourceProperty, "Technicians");

            var openSignPadButton = new Button();
            // The open and close buttons bind to DisplaySignature with opposite senses, so only
            // one of them is visible at a time, and both run the same toggle command.
            openSignPadButton.SetBinding(VisualElement.IsVisibleProperty, "DisplaySignature", converter: invertedBool);
            openSignPadButton.SetBinding(Button.CommandProperty, "CommandToggleSignPad");

            var closeSignPadButton = new Button();
            closeSignPadButton.SetBinding(VisualElement.IsVisibleProperty, "DisplaySignature");
            closeSignPadButton.SetBinding(Button.CommandProperty, "CommandToggleSignPad");

            var signatureImage = new Image();
            signatureImage.SetBinding(Image.SourceProperty, "CustomerSignatureUrl");

            // photosSection is created empty before its header so it can serve as the tap
            // parameter. Its children are added further down.
            var photosSection = new StackLayout();

            var photosHeaderTap = new TapGestureRecognizer { CommandParameter = photosSection };
            photosHeaderTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandToggleElementVisibility");
            var photosHeader = new Label();
            // The header text follows the number of items in Images.
            photosHeader.SetBinding(Label.TextProperty, "Images.Count");
            photosHeader.GestureRecognizers.Add(photosHeaderTap);

            var takePhotoButton = new Button();
            // Taking photos is hidden once the job is completed.
            takePhotoButton.SetBinding(VisualElement.IsVisibleProperty, "IsJobCompleted", converter: invertedBool);
            takePhotoButton.SetBinding(Button.CommandProperty, "CommandTakePhoto");

            var shareImagesButton = new Button();
            shareImagesButton.SetBinding(VisualElement.IsVisibleProperty, "ShowShareVehicleImages");
            shareImagesButton.SetBinding(Button.CommandProperty, "CommandShareVehicleImages");

            var imagesView = new CollectionView();
            imagesView.SetBinding(ItemsView.ItemsSourceProperty, "Images");

            photosSection.Children.Add(takePhotoButton);
            photosSection.Children.Add(shareImagesButton);
            photosSection.Children.Add(imagesView);

            // Children render top to bottom in this order, and each tappable header sits directly
            // above the section it toggles.
            return new StackLayout
            {
                Children =
                {
                    productHeader,
                    productDetails,
                    remarksEditor,
                    promisedDatePicker,
                    jobCardDoneByEntry,
                    technicianNameEntry,
                    serviceAdvisorPicker,
                    jobInspectionByEntry,
                    openSignPadButton,
                    closeSignPadButton,
                    signatureImage,
                    photosHeader,
                    photosSection
                }
            };
        }
    }
}
