/*
 * Loads this page's XAML markup at runtime, then binds named elements of that markup to same-named
 * fields, so the rest of the partial class can reach its grids, stack layouts and signature pad.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        private void __InitComponentRuntime() {
            // Must run before the lookups below, because FindByName only finds names that the
            // loaded markup has registered.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SydaRel.Infopoint.Mobile.Views.AutomobileCheckInPage));
            // A name absent from the markup leaves its field null.
            CustomerDetails = this.FindByName<global::Xamarin.Forms.Grid>("CustomerDetails");
            VehicleDetails = this.FindByName<global::Xamarin.Forms.Grid>("VehicleDetails");
            JobTypes = this.FindByName<global::Xamarin.Forms.StackLayout>("JobTypes");
            InventoryDetails = this.FindByName<global::Xamarin.Forms.Grid>("InventoryDetails");
            ServiceItems = this.FindByName<global::Xamarin.Forms.Grid>("ServiceItems");
            customerRequest = this.FindByName<global::Xamarin.Forms.Grid>("customerRequest");
            Technicians = this.FindByName<global::Xamarin.Forms.StackLayout>("Technicians");
            vehicleImages = this.FindByName<global::Xamarin.Forms.Grid>("vehicleImages");
            SignatureView = this.FindByName<global::SignaturePad.Forms.SignaturePadView>("SignatureView");
        }
    }
}
