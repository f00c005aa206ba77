/*
 * Binds three named text entries on the reservations page two-way to a timeframe view model, so
 * that typing into each entry updates the matching Start, End or Description property.
 */
using global::Xamarin.Forms;
using global::Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views {
    public partial class ReservationsPage : global::Xamarin.Forms.ContentPage {
        /// <summary>
        /// Binding paths are plain property names resolved against the page's BindingContext at
        /// runtime, and nameof only keeps those strings in step with TimeframeViewModel.
        /// </summary>
        private void ApplyTimeframeBindings() {
            global::Xamarin.Forms.Entry StartTimeString = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "StartTimeString");
            // When no Entry with that name is found, the ?. skips the binding, so a missing
            // control is left unbound without any error.
            StartTimeString?.SetBinding(global::Xamarin.Forms.InputView.TextProperty, new global::Xamarin.Forms.Binding(nameof(TimeframeViewModel.Start), global::Xamarin.Forms.BindingMode.TwoWay));
            global::Xamarin.Forms.Entry EndTimeString = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "EndTimeString");
            EndTimeString?.SetBinding(global::Xamarin.Forms.InputView.TextProperty, new global::Xamarin.Forms.Binding(nameof(TimeframeViewModel.End), global::Xamarin.Forms.BindingMode.TwoWay));
            global::Xamarin.Forms.Entry Description = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "Description");
            Description?.SetBinding(global::Xamarin.Forms.InputView.TextProperty, new global::Xamarin.Forms.Binding(nameof(TimeframeViewModel.Description), global::Xamarin.Forms.BindingMode.TwoWay));
        }
    }
}
