/*
 * Builds Xamarin.Forms bindings for the automobile check-in page, each a path into
 * AutomobileCheckInPageViewModel written with nameof, so renaming a view-model property breaks the
 * build instead of silently leaving a dead binding. The paths carry no source, so they resolve at
 * runtime against whatever BindingContext the target element inherits, normally the page's view
 * model. Every factory returns a new Binding on each call, so callers never share one instance
 * between targets.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPageTab : ContentPage
    {
        /// <summary>
        /// The dotted path walks through AnonymousProduct into its MeasuringUnit. If
        /// AnonymousProduct is null or is replaced, the binding follows the new object, and the
        /// target falls back to its default while the object is null.
        /// </summary>
        private static Binding CreateMeasuringUnitBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.AnonymousProduct) + "." + nameof(AnonymousProductViewModel.MeasuringUnit));
        }

        /// <summary>
        /// This follows the same nested path as the measuring-unit binding, so it is affected in
        /// the same way when AnonymousProduct is null.
        /// </summary>
        private static Binding CreateIsDetailsFilledBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.AnonymousProduct) + "." + nameof(AnonymousProductViewModel.IsDetailsFilled));
        }

        /// <summary>
        /// This binds the whole product object, unlike the two dotted paths above.
        /// </summary>
        private static Binding CreateAnonymousProductBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.AnonymousProduct));
        }

        /// <summary>
        /// Command bindings such as this one hand the target the view model's command object
        /// itself, not a value taken from it.
        /// </summary>
        private static Binding CreateToggleElementVisibilityBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.CommandToggleElementVisibility));
        }

        private static Binding CreateRemarksBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.Remarks));
        }

        private static Binding CreatePromisedDateTimeBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.PromisedDateTime));
        }

        private static Binding CreateJobCardDoneByBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.JobCardDoneBy));
        }

        private static Binding CreateTechnicianNameBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.TechnicianName));
        }

        /// <summary>
        /// Only a path is given, so the mode is the default for whichever property the caller binds
        /// it to.
        /// </summary>
        private static Binding CreateIsJobCompletedBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.IsJobCompleted));
        }

        /// <summary>
        /// The collection here is paired with the selected-advisor binding below. The selection
        /// only round-trips if the target property's default mode is two-way.
        /// </summary>
        private static Binding CreateServiceAdvisorsBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.ServiceAdvisors));
        }

        private static Binding CreateSelectedServiceAdvisorBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.SelectedServiceAdvisor));
        }

        private static Binding CreateJobInspectionByBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.JobInspectionBy));
        }

        private static Binding CreateTechniciansBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.Technicians));
        }

        private static Binding CreateDisplaySignatureBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.DisplaySignature));
        }

        private static Binding CreateToggleSignPadBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.CommandToggleSignPad));
        }

        private static Binding CreateCustomerSignatureUrlBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.CustomerSignatureUrl));
        }

        private static Binding CreateShowPopupBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.ShowPopup));
        }

        private static Binding CreateShowSignPadBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.ShowSignPad));
        }

        private static Binding CreateSaveSignatureBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.CommandSaveSignature));
        }

        private static Binding CreateShowEnlargedImageBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.ShowEnlargedImage));
        }

        private static Binding CreateSelectedImageBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.SelectedImage));
        }

        /// <summary>
        /// Like the other Command factories, this points at a command property and not at the state
        /// it changes.
        /// </summary>
        private static Binding CreateHidePictureBinding()
        {
            return new Binding(nameof(AutomobileCheckInPageViewModel.CommandHidePicture));
        }
    }
}
