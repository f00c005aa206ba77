/*
 * Master-detail payouts page whose menu pane Prism reads through these option interfaces.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PayoutsPageTablet : MasterDetailPage, IMasterDetailPageOptions, IFlyoutPageOptions
	{
		public PayoutsPageTablet ()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Constant true, so the menu pane stays presented after every navigation.
		/// </summary>
		public bool IsPresentedAfterNavigation { get { return true; } }
	}
}
