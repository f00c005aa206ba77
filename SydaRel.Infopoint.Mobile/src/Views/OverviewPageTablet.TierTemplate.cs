using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class OverviewPageTablet : ContentPage
    {
        /// <summary>
        /// The row template of the tier list (CreateBranchStatTierTemplate, OverviewPageTablet.TierCell);
        /// the XAML takes it through x:Static.
        /// </summary>
        public static DataTemplate TierRowTemplate => CreateBranchStatTierTemplate();
    }
}
