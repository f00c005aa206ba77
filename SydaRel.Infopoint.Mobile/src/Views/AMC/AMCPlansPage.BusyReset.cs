/*
 * Whenever the page gets a new binding context, it keeps it as the plans view model and clears
 * that view model's busy flag.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCPlansPage : ContentPage
    {
        #region Code_region() Constructor(s)
        /// <summary>
        /// Reassigned on each non-null binding context change.
        /// </summary>
        private AMCPlansPageViewModel ViewModel;
        #endregion

        #region Code_region() Events Handling
        #endregion

        #region Code_region() Event Invokers
        #endregion

        #region Code_region() Functions Handling
        #endregion

        #region Code_region() Data Binding
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Clearing the context also raises this event, and returning here leaves the previous
            // view model cached.
            if (BindingContext == null)
            {
                return;
            }

            this.ViewModel = (this.BindingContext as AMCPlansPageViewModel);

            // A newly attached view model starts out not busy, whatever state it arrived with.
            this.ViewModel.IsBusy = false;
        }
        #endregion
    }
}
