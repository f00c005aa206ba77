/*
 * Routes scheduler day-view gestures to the page's ReservationsPageViewModel, taken from
 * BindingContext: empty slots from now on start a new reservation, and tapped appointments open
 * blocked-time or reservation editing.
 */
using System;
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
  public partial class ReservationsPage : ContentPage
  {
    public ReservationsPage()
    {
      InitializeComponent();
    }

    private async void DayView_Tap(object sender, SchedulerGestureEventArgs e)
    {
      var viewModel = (ReservationsPageViewModel)BindingContext;
      if (e.AppointmentInfo?.Appointment == null)
      {
        // A missing interval makes this comparison false, so past or unknown slots are ignored.
        if (e.IntervalInfo?.Start >= DateTime.Now)
          await viewModel.NewReservation(e.IntervalInfo?.Start ?? default);
      }
      else
      {
        // The tapped appointment wraps the bound item in a SourceObjectContainer, whose
        // SourceObject is the reservation view model.
        var reservation = (ReservationViewModel)((SourceObjectContainer)e.AppointmentInfo.Appointment)?.SourceObject;
        if (reservation != null)
        {
          if (reservation.BlockedTime)
            viewModel.EditBlockedTime(reservation.BlockedTimeType, reservation.ReservationId);
          else
            await viewModel.EditReservation(reservation.ReservationId);
        }
      }     
    }

    private async void DayView_Longpress(object sender, SchedulerGestureEventArgs e)
    {
      var viewModel = (ReservationsPageViewModel)BindingContext;
      if (viewModel != null)
      {
        // A long press only creates, even over an existing appointment, and is ignored for past
        // times.
        if (e.IntervalInfo?.Start >= DateTime.Now)
          await viewModel.NewReservation(e.IntervalInfo?.Start ?? default);
      }
    }
  }
}
