using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// The row template of the tier list, built by the nested loader (OverviewPage.TierCell); the XAML
        /// takes it through x:Static.
        /// </summary>
        public static DataTemplate TierRowTemplate => new DataTemplate(() => new TierCellTemplate().LoadDataTemplate());
    }
}
