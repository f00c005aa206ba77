/*
 * Runs a visit wizard of steps 0 to 6, with a forward button (btn) and a back button (btn2) over
 * the VisitsPageModel's VisitSwipper. Each click disables both buttons, runs the step's action and
 * then sets each button's enabled state and style from the step reached. The forward path awaits
 * HandleNextButton, which runs the current step's work (check-in, payment or checkout) before
 * moving on. The back path runs HandleBackButton without awaiting it.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base.Notification;
using SydaRel.Infopoint.Mobile.Constants;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Resources.String;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisitsPage : ContentPage
    {
        public VisitsPage()
        {
            // InitializeComponent must run first, because it creates the named XAML elements lbl
            // and btn2 used on the next line.
            InitializeComponent();
            SetupBindingsMultiplyValues(lbl, btn2);
        }

        /// <summary>
        /// Makes the setup in OnAppearing run only the first time the page appears, so later
        /// appearances keep the current button state.
        /// </summary>
        private bool _isLoaded;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_isLoaded) return;
            _isLoaded = true;
            // A null CurrentPageInAction is treated as step 0.
            var currentLocation = ((VisitsPageModel)BindingContext).VisitSwipper.CurrentPageInAction ?? Task.FromResult(0);
            // As after a step change: back is greyed out on step 0, forward on step 6, with
            // styles set to match.
            SetBackButtonEnabled(btn2, currentLocation.Result != 0);
            SetForwardButtonEnabled(btn, currentLocation.Result != 6);
            svLoading.IsVisible = false;
            svPage.IsVisible = true;
        }

        private void OnBackButtonClicked(object sender, System.EventArgs e)
        {
            // Disabling both buttons first stops another tap from starting a second step change
            // while this one runs.
            btn.IsEnabled = false;
            btn2.IsEnabled = false;
            HandleBackButton();
            var currentLocation = ((VisitsPageModel)BindingContext).VisitSwipper.CurrentPageInAction ?? Task.FromResult(0);
            // Forward is always re-enabled here, since moving back leaves a later step to go to.
            SetBackButtonEnabled(btn2, currentLocation.Result != 0);
            SetForwardButtonEnabled(btn, true);
        }

        /// <summary>
        /// Async void so it can serve as a click handler; it awaits HandleNextButton before reading
        /// the step reached.
        /// </summary>
        private async void OnForwardButtonClicked(object sender, System.EventArgs e)
        {
            btn.IsEnabled = false;
            btn2.IsEnabled = false;
            await HandleNextButton();
            var currentLocation = ((VisitsPageModel)BindingContext).VisitSwipper.CurrentPageInAction ?? Task.FromResult(0);
            SetForwardButtonEnabled(btn, currentLocation.Result != 6);
            SetBackButtonEnabled(btn2, true);
        }

        /// <summary>
        /// Looked up by key in the application's resources when the type is initialized, so those
        /// resources must already be loaded before the page is first used.
        /// </summary>
        private static readonly Style EnabledButtonStyle =
            (Style)Application.Current.Resources[nameof(EnabledButtonStyle)];

        private static readonly Style DisabledButtonStyle =
            (Style)Application.Current.Resources[nameof(DisabledButtonStyle)];

        /// <summary>
        /// Sets the style together with IsEnabled so the button's look always matches whether it
        /// can be tapped.
        /// </summary>
        public void SetBackButtonEnabled(Button btn, bool enabled)
        {
            btn.SetValue(Button.StyleProperty, enabled ? EnabledButtonStyle : DisabledButtonStyle);
            btn.IsEnabled = enabled;
        }

        public void SetForwardButtonEnabled(Button btn, bool enabled)
        {
            btn.SetValue(Button.StyleProperty, enabled ? EnabledButtonStyle : DisabledButtonStyle);
            btn.IsEnabled = enabled;
        }



        /// <summary>
        /// Returns a Task that the forward click handler awaits, so the caller sets the final
        /// button state only after the step change has finished.
        /// </summary>
        private async Task HandleNextButton()
        {
            // If the swiper can't advance, it returns at once; the caller then restores the button
            // states.
            if (!((VisitsPageModel)BindingContext).VisitSwipper.CanScrollNext) return;
           
            // The adapter is fetched before the step checks because steps 0 and 1 both use it.
            var adapter = await ((VisitsPageModel)BindingContext).ServicesAdapter;

            var visitSwipperPageInAction = ((VisitsPageModel)BindingContext).VisitSwipper.CurrentPageInAction ?? Task.FromResult(0);
            
            if (visitSwipperPageInAction.Result == 0)
            {
                // The reminder is scheduled only when the adapter allows notifications and the
                // visit has no CheckIn yet.
                if ((adapter.ShowNotification) && (((VisitsPageModel)BindingContext).Visit.CheckIn == null))
                {
                    // The array is passed as string.Format's params arguments, so its order
                    // decides which placeholder receives the visit id, end time and visit type.
                    var notificationParameter = new[]
                    {
                        ((VisitsPageModel) BindingContext).Visit.Id,
                        ((VisitsPageModel) BindingContext).Visit.EndTimeStr,
                        adapter.VisitTypeString
                    };

                    await adapter.ExecuteChangeLocalNotification(new ClockInLocalNotificationModel(
                        Messages.TitleApptEndTimeNotification
                        , string.Format(Messages.MessageApptEndTimeNotification, notificationParameter)
                        , ((VisitsPageModel) BindingContext).Visit.Id));
                }

                // Awaited, so the step advances only after check-in finishes.
                await ((VisitsPageModel) BindingContext).CheckIn();
            }

            if (visitSwipperPageInAction.Result == 1)
            {
                if (((VisitsPageModel)BindingContext).IsJobcard)
                {
                    // A job card with no TechnicianVisitId shows an alert and returns before
                    // advancing, so the wizard stays on step 1.
                    if (((VisitsPageModel)BindingContext).Visit.TechnicianVisitId == null)
                    {
                        await adapter.DisplayAlert(Messages.TitleNoTechnicianAssigned,
                            Messages.MessageNoTechnicianAssigned, 
                            Strings.ButtonCancel, Strings.ButtonOK);
                        btn.IsEnabled = true;
                        btn2.IsEnabled = true;
                        return;
                    }
                }
            }

            if (visitSwipperPageInAction.Result == 2)
                ((VisitsPageModel)BindingContext).InitializePayment();
            else if (visitSwipperPageInAction.Result == 3 && !((VisitsPageModel)BindingContext).HasSuccessfulPayment)
                await DisplayAlert(Messages.ErrorTitlePaymentStatus, Messages.ErrorMessageRegisterPayment, Strings.ButtonOK);
            else if (visitSwipperPageInAction.Result == 4)
                ((VisitsPageModel)BindingContext).SaveCheckingOutTask();

            ((VisitsPageModel) BindingContext).VisitSwipper.CurrentPage = (visitSwipperPageInAction.Result >= 6) ? 6 : ++((VisitsPageModel) BindingContext).VisitSwipper.CurrentPage;

            btn.IsEnabled = true;
            btn2.IsEnabled = true;
        }

        private async void HandleBackButton()
        {
            // If the swiper can't go back, it leaves the step unchanged; otherwise it sets the
            // current page to 1.
            if (!((VisitsPageModel)BindingContext).VisitSwipper.CanScrollPrevious) return;

            ((VisitsPageModel) BindingContext).VisitSwipper.CurrentPage = 1;
        }
    }
}
