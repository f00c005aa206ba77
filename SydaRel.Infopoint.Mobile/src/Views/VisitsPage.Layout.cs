using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage : ContentPage
    {
        /// <summary>
        /// Hands the code-built row templates to the lists the XAML names: the visit rows with
        /// their action menu, and the items of the refund popup.
        /// </summary>
        private void SetItemTemplates()
        {
            VisitsView.ItemTemplate = new DataTemplate(CreateVisitCell);
            RefundItemsView.ItemTemplate = new DataTemplate(LoadRefundItemCell);
        }

        /// <summary>
        /// The view model clears the calendar's picked days when the date selector opens.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is VisitsPageViewModel context)
            {
                context.ClearDateRange = () => Device.BeginInvokeOnMainThread(() => daterange.SelectedDates.Clear());
            }
        }
    }
}
