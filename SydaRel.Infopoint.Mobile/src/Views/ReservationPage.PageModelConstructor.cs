/*
 * Binds a reservation page's labels to its page model's appointment properties after computing the
 * appointment details, then overwrites the time and date labels whenever the model reports a
 * selected time. The hardware back button closes the topmost popup if one is open, and only
 * otherwise gets the default behavior.
 */
using SydaRel.Infopoint.Mobile.Configuration;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Popups;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Polly;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReservationPage : ContentPage
	{	
		public ReservationPage (ReservationPageModel ctx)
		{
			InitializeComponent ();
            BindingContext = ctx;

            // Details are filled in before the bindings are set, and from the appointment the
            // model already holds.
            ctx.AppointmentDetails = ctx.Appointment.ToAppointmentDetails(false, false);
            TitleLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentWeekday));
            DateLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentDate));
            TimeLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentTime));
            DurationLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentDuration));

            SubTitleLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentTitle));
            LocationLabel.SetBinding(Label.TextProperty, nameof(ReservationPageModel.AppointmentLocation));

            InterpretationContainer.SetBinding(IsVisibleProperty, nameof(ReservationPageModel.IsInterpretationAppointment));

            ctx.SubscribeToSelectedTime(this, (t) => {
                // The selected time is split on an en dash and its first part kept, so
                // "10:00–10:30" shows "10:00"; a string with no dash is used whole.
                TimeLabel.Text = t.Split('–')[0];
                // The full date is formatted from that same start-time part.
                DateLabel.Text = AppThemeResources.GetDateFull(t.Split('–')[0]);
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // With no popup open, the back press gets the default behavior.
            if (PopupNavigation.Instance.PopupStack.Count == 0)
                return base.OnBackButtonPressed();

            PopupNavigation.Instance.PopPopupAsync();

            // With a popup open, returning true marks the back press as handled, so the platform does not also
            // navigate back; only the popup is closed, and the pop is not awaited.
            return true;
        }
    }
}
